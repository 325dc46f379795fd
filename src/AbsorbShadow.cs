using UnityEngine;

/// <summary>
/// Marks an object that takes up the shadows falling on it. PlaceablePropInputHandler keeps it
/// active while the prop is being placed; nothing else reads it.
/// </summary>
public class AbsorbShadow : MonoBehaviour
{
}
