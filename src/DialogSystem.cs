using System;
using UnityEngine;

/// <summary>
/// Keeps the order of the dialogs the game shows by itself (daily reward, rate-me): the daily reward
/// popup reports its end through onDailyRewardEnded, so that the next dialog can follow it, and a
/// dialog that was shown records the time with UpdatePopupTime.
/// </summary>
public class DialogSystem : MonoBehaviour
{
	/// <summary>
	/// Called when the daily reward popup has closed.
	/// </summary>
	public Action onDailyRewardEnded;

	/// <summary>
	/// When a dialog was shown last (DateTime ticks), 0 before the first.
	/// </summary>
	public long LastPopupTime { get; private set; }

	public void UpdatePopupTime()
	{
		LastPopupTime = DateTime.Now.Ticks;
	}
}
