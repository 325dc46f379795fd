using UnityEngine;

/// <summary>
/// Base of the sheep part components that are found by their type (for example the poison effect).
/// </summary>
public class SheepPart : MonoBehaviour
{
}
