using UnityEngine;

/// <summary>
/// Keeps its object standing on the ground of the pasture at heightOffset above it, wherever the
/// object is moved (e.g. while a prop is being placed), by following the ground height of the
/// WorldGenerator under it.
/// </summary>
public class MoveToGround : MonoBehaviour
{
	public float heightOffset = 0.0f;

	private Vector3 mLastPosition = new Vector3(float.NaN, float.NaN, float.NaN);

	void Start()
	{
		Snap();
	}

	void LateUpdate()
	{
		if (transform.position != mLastPosition)
		{
			Snap();
		}
	}

	/// <summary>
	/// Puts the object on the ground now.
	/// </summary>
	public void Snap()
	{
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if (worldGenerator == null)
		{
			return;
		}
		Vector3 position = transform.position;
		position.y = worldGenerator.GetGroundHeight(position) + heightOffset;
		transform.position = position;
		mLastPosition = position;
	}
}
