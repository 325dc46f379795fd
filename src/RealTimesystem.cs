/*
 * Provides a frame time independent of Time.timeScale. Reading RealDeltaTime creates a hidden
 * singleton on first use, and its Update then measures the real time between frames. The value is
 * capped at Time.maximumDeltaTime, so long stalls don't produce huge steps. Each frame it also
 * publishes the real time to shaders as "_RealTime".
 */
using UnityEngine;

public class RealTimesystem : MonoBehaviour
{
	public static bool IsPaused
	{
		get
		{
			return TimeScaleHandler.IsPaused();
		}
	}
	public static float RealDeltaTime
	{
		get
		{
			if (RealTimesystem.mRealTimesystem == null)
			{
				RealTimesystem.Spawn();
			}
			// Until the spawned object runs its first Update, this returns whatever was last
			// stored.
			return Mathf.Min(RealTimesystem.mRealDeltaTime, Time.maximumDeltaTime);
		}
	}
	private static void Spawn()
	{
		GameObject gameObject = new GameObject("_RealTimesystem");
		RealTimesystem.mRealTimesystem = gameObject.AddComponent<RealTimesystem>();
		// Seeding the last time at spawn makes the first measured delta cover only the time since
		// creation.
		RealTimesystem.mLastRealTime = Time.realtimeSinceStartup;
	}
	private void Update()
	{
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		RealTimesystem.mRealDeltaTime = realtimeSinceStartup - RealTimesystem.mLastRealTime;
		RealTimesystem.mLastRealTime = realtimeSinceStartup;
		Shader.SetGlobalFloat("_RealTime", Time.realtimeSinceStartup);
	}
	private static RealTimesystem mRealTimesystem = null;
	private static float mRealDeltaTime;
	private static float mLastRealTime;
}
