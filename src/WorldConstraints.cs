using UnityEngine;

/// <summary>
/// The extents of the playing world. All Vector2 values are (x, z) in world space: x is the
/// horizontal extent and y holds world z (depth).
/// worldMin/worldMax bound the pasture, where sheep and props may be; PastureLimitter moves their
/// x when the pasture grows. groundMin/groundMax bound the generated floor, which reaches past the
/// pasture. Clouds fly on a layer above the ground whose height grows with depth.
/// </summary>
public class WorldConstraints : MonoBehaviour
{
	public Vector2 worldMin = new Vector2(-10f, -4f);
	public Vector2 worldMax = new Vector2(10f, 4f);

	public Vector2 groundMin = new Vector2(-30f, -6f);
	public Vector2 groundMax = new Vector2(30f, 12f);

	/// <summary>
	/// Height of the world above the ground, the room the floor mesh and the sky take up.
	/// </summary>
	public float worldHeight = 20f;

	/// <summary>
	/// Height of the cloud layer at the front edge of the pasture (worldMin.y)...
	/// </summary>
	public float cloudLayerHeight = 5f;

	/// <summary>
	/// ...and how much it rises per unit of depth behind it, so far clouds stay above near ones
	/// on screen.
	/// </summary>
	public float cloudLayerRisePerDepth = 0.5f;

	/// <summary>
	/// Height of the cloud layer at depth z.
	/// </summary>
	public float GetCloudLayerHeight(float z)
	{
		return cloudLayerHeight + Mathf.Max(0f, z - worldMin.y) * cloudLayerRisePerDepth;
	}

	/// <summary>
	/// True when the position lies within the pasture (x and z, borders included).
	/// </summary>
	public bool IsInWorldBounds(Vector3 position)
	{
		return position.x >= worldMin.x && position.x <= worldMax.x
			&& position.z >= worldMin.y && position.z <= worldMax.y;
	}

	/// <summary>
	/// The position moved onto the pasture along x and z; its height is kept.
	/// </summary>
	public Vector3 ClampToBounds(Vector3 position)
	{
		position.x = Mathf.Clamp(position.x, worldMin.x, worldMax.x);
		position.z = Mathf.Clamp(position.z, worldMin.y, worldMax.y);
		return position;
	}
}
