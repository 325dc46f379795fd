using UnityEngine;

/// <summary>
/// Pairs the requests to stop and restart game time. Every RequestStop must be matched by one
/// RequestStart; game time stands still (Time.timeScale 0) while any stop request is open, and
/// the time scale from before the first open request comes back when the last one is closed.
/// </summary>
public static class TimeScaleHandler
{
	private static int mOpenStopRequests = 0;
	private static float mTimeScaleBeforeStop = 1f;

	public static void RequestStop()
	{
		if (mOpenStopRequests == 0)
		{
			mTimeScaleBeforeStop = Time.timeScale > 0f ? Time.timeScale : 1f;
		}
		mOpenStopRequests++;
		Time.timeScale = 0f;
	}

	/// <summary>
	/// A start without an open stop request is ignored (and logged), so an unpaired call cannot
	/// cancel a later stop.
	/// </summary>
	public static void RequestStart()
	{
		if (mOpenStopRequests == 0)
		{
			Debug.LogWarning("TimeScaleHandler.RequestStart without an open stop request.");
			return;
		}

		mOpenStopRequests--;
		if (mOpenStopRequests == 0)
		{
			Time.timeScale = mTimeScaleBeforeStop;
		}
	}

	public static bool IsPaused()
	{
		return mOpenStopRequests > 0;
	}

	/// <summary>
	/// Drops all open requests and lets time run again; used when the scene is reloaded, since the
	/// objects that made the requests are gone then.
	/// </summary>
	public static void Reset()
	{
		if (mOpenStopRequests > 0)
		{
			Time.timeScale = mTimeScaleBeforeStop;
		}
		mOpenStopRequests = 0;
	}
}
