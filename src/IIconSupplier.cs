using UnityEngine;

/// <summary>
/// Something that can show itself as an icon, e.g. a newly unlocked shop item or environment in
/// the level-up message. SupplyIcon builds a new GameObject each call.
/// </summary>
public interface IIconSupplier
{
	GameObject SupplyIcon();
}
