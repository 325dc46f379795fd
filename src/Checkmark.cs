using UnityEngine;

/// <summary>
/// Offsets from an object's position to where the checkmark of a solved tutorial or challenge is
/// shown for it (CheckmarkController.ShowCheckmark): above a sheep's head, above a plant.
/// </summary>
public static class Checkmark
{
    public static readonly Vector3 OFFSET_SHEEP = new Vector3(0.0f, 1.2f, 0.0f);
    public static readonly Vector3 OFFSET_PLANT = new Vector3(0.0f, 0.6f, 0.0f);
}
