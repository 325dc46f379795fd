using UnityEngine;

/// <summary>
/// Narrows the part of an input handler's colliders where a press counts: InputMaster asks the
/// area of a handler (InputHandler.GetInputArea) whether the point where the ray hit a collider
/// lies in it, and passes over the handler if not. Colliders tagged IgnoreInputArea are not
/// checked. The area is a rectangle in the object's local x/y plane, so it moves, scales and
/// mirrors with the object.
/// </summary>
public class InputArea : MonoBehaviour
{
	/// <summary>
	/// Middle of the area, in local coordinates of the object.
	/// </summary>
	public Vector2 center = Vector2.zero;

	/// <summary>
	/// Width and height of the area, in local coordinates of the object.
	/// </summary>
	public Vector2 size = Vector2.one;

	/// <summary>
	/// True if the world point lies inside the area (depth is not looked at).
	/// </summary>
	public bool IsAreaHit(Vector3 worldPoint)
	{
		Vector3 local = transform.InverseTransformPoint(worldPoint);
		return Mathf.Abs(local.x - center.x) <= Mathf.Abs(size.x) * 0.5f
			&& Mathf.Abs(local.y - center.y) <= Mathf.Abs(size.y) * 0.5f;
	}
}
