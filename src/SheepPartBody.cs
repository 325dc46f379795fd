using UnityEngine;

/// <summary>
/// Empty marker component; other code can find the body by this type.
/// </summary>
public class SheepPartBody : MonoBehaviour
{
}
