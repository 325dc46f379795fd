using UnityEngine;

/// <summary>
/// One contact of a sheep with another collider in a frame: the other object, the centre and size
/// of its bounds, and whether the contact began this frame, goes on, or ended.
/// </summary>
public class CollisionInformation
{
	public enum CollisionState
	{
		kEnter,
		kUpdate,
		kExit
	}

	public GameObject gameObject;
	public Vector3 center;
	public Vector3 size;
	public CollisionState collisionState;

	public CollisionInformation(GameObject _gameObject, Bounds bounds, CollisionState state)
	{
		gameObject = _gameObject;
		center = bounds.center;
		size = bounds.size;
		collisionState = state;
	}
}
