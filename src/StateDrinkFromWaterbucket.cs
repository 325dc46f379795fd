using UnityEngine;

/// <summary>
/// Drinking from the water bucket; the bucket is refilled by the player, so the sheep only
/// drinks until it is no longer thirsty.
/// </summary>
public class StateDrinkFromWaterbucket : StateDrinking
{
}
