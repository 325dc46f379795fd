using UnityEngine;

/// <summary>
/// Lets the input handler beside a LongPressable decide where a long press may fire.
/// </summary>
public interface ILongPressFilter
{
	bool IsValidLongpressLocation(Vector3 screenPosition);
}
