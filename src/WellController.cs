using UnityEngine;

/// <summary>
/// The well prop. PlaceablePropInputHandler keeps it active while the well is being placed;
/// nothing else reads it.
/// </summary>
public class WellController : MonoBehaviour
{
}
