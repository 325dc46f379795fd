using UnityEngine;

/// <summary>
/// Marks a prop's mesh that light and shadow zones tint. PlaceablePropInputHandler keeps it
/// active while the prop is being placed; nothing else reads it.
/// </summary>
public class ColorizableMesh : MonoBehaviour
{
}
