using UnityEngine;

/// <summary>
/// One frame of a drag: the movement turned from screen pixels into world units, and the time the
/// frame took. Drags keep a list of these to get the speed of the last fraction of a second when
/// the finger is lifted.
/// </summary>
public struct TrackDelta
{
	public Vector3 worldDelta;
	public float deltaTime;

	/// <summary>
	/// Converts screenDelta with the UI camera for user interface drags, otherwise with the main
	/// camera at the depth of the pasture plane (z = 0). The delta carries no depth, so only x and
	/// y take part in the conversion. Without a camera the pixels are kept.
	/// </summary>
	public TrackDelta(Vector3 screenDelta, float deltaTime, bool isUserInterface)
	{
		this.deltaTime = deltaTime;
		worldDelta = screenDelta;

		Camera camera = isUserInterface ? GlobalGameObjects.UICamera : Camera.main;
		if (camera != null)
		{
			float depth = Mathf.Max(Mathf.Abs(camera.transform.position.z), camera.nearClipPlane);
			Vector3 origin = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, depth);
			Vector3 moved = origin + new Vector3(screenDelta.x, screenDelta.y, 0.0f);
			worldDelta = camera.ScreenToWorldPoint(moved) - camera.ScreenToWorldPoint(origin);
		}
	}
}
