using System;
using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// The daily reward: once per calendar day the player gets gems through PopupDailyReward. A reward
/// taken on the day after the previous one continues the streak, a missed day starts it again at
/// day 1. The popup shows the day within a cycle of gemsPerDay.Length days; the gems of the day are
/// gemsPerDay[day - 1], and after the last day the cycle starts over while the streak goes on.
///
/// The manager opens the popup itself when a reward is due: when the player enters the pasture
/// from the main menu and when the game comes back from the background while playing. The reward
/// counts as taken when the popup calls UpdateConsecutiveDays. When the double-reward ad closes
/// while the popup is open, the popup is opened again with the gems doubled.
/// </summary>
public class DailyRewardManager : MonoBehaviour, ISavegameSerializeable, InterstitialManager.Delegate
{
	/// <summary>
	/// Gems for each day of the cycle; its length is the number of days the popup shows.
	/// </summary>
	public int[] gemsPerDay = new int[] { 1, 2, 3, 4, 5 };

	private DateTime mLastRewardTime = DateTime.MinValue;
	private int mConsecutiveDays;

	private bool mDoubledReward;
	private MainMenuController mMainMenuController;

	/// <summary>
	/// When the last reward was taken; DateTime.MinValue before the first.
	/// </summary>
	[SaveGameValue]
	public DateTime lastRewardTime
	{
		get { return mLastRewardTime; }
		set { mLastRewardTime = value; }
	}

	/// <summary>
	/// Length of the streak up to the last reward taken.
	/// </summary>
	[SaveGameValue]
	public int consecutiveDays
	{
		get { return mConsecutiveDays; }
		set { mConsecutiveDays = Mathf.Max(0, value); }
	}

	public int MaxDays
	{
		get { return gemsPerDay.Length; }
	}

	private void Start()
	{
		mMainMenuController = GlobalGameObjects.MainMenuController;
		if (mMainMenuController != null)
		{
			mMainMenuController.onCamerashotEnded += OnCamerashotEnded;
		}
		InterstitialManager.Instance.AddDelegate(this, InterstitialManager.DOUBLE_DAILY_MODULE_IDENTIFIER);
	}

	private void OnDestroy()
	{
		if (mMainMenuController != null)
		{
			mMainMenuController.onCamerashotEnded -= OnCamerashotEnded;
		}
	}

	public void OnLoad(List<Type> attributes)
	{
	}

	private void OnCamerashotEnded(bool intoMainmenu)
	{
		if (!intoMainmenu)
		{
			CheckDailyReward();
		}
	}

	private void OnApplicationPause(bool paused)
	{
		StateHandler stateHandler = GlobalGameObjects.StateHandler;
		if (!paused && stateHandler != null && stateHandler.GetState() == StateHandler.State.Game)
		{
			CheckDailyReward();
		}
	}

	/// <summary>
	/// True while today's reward has not been taken.
	/// </summary>
	public bool IsRewardAvailable()
	{
		return mLastRewardTime.Date < DateTime.Now.Date;
	}

	/// <summary>
	/// The streak the reward due now continues: one more than the last when that was taken
	/// yesterday (or today, once taken), else 1.
	/// </summary>
	public int GetCurrentStreak()
	{
		DateTime today = DateTime.Now.Date;
		if (!IsRewardAvailable())
		{
			return Mathf.Max(1, mConsecutiveDays);
		}
		if (mLastRewardTime != DateTime.MinValue && mLastRewardTime.Date == today.AddDays(-1))
		{
			return mConsecutiveDays + 1;
		}
		return 1;
	}

	/// <summary>
	/// The day of the cycle shown by the popup, 1 to MaxDays.
	/// </summary>
	public int GetCurrentDay()
	{
		return (GetCurrentStreak() - 1) % MaxDays + 1;
	}

	public int GetCurrentGemAmount()
	{
		return gemsPerDay[GetCurrentDay() - 1];
	}

	/// <summary>
	/// Opens the daily reward popup when a reward is due and the popup is neither open nor queued.
	/// Returns whether the reward is due.
	/// </summary>
	public bool CheckDailyReward()
	{
		if (!IsRewardAvailable())
		{
			return false;
		}
		if (!PopupQueue.PopupCurrentlyActive<PopupDailyReward>())
		{
			ShowPopup();
		}
		return true;
	}

	private void ShowPopup()
	{
		PopupQueue.PopupDailyRewardParameters parameters = new PopupQueue.PopupDailyRewardParameters();
		if (PopupQueue.PopupAlreadyInQueue(parameters))
		{
			return;
		}
		parameters.maxDays = MaxDays;
		parameters.consecutiveDay = GetCurrentDay();
		parameters.gemAmount = GetCurrentGemAmount() * (mDoubledReward ? 2 : 1);
		parameters.doubledReward = mDoubledReward;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kShow;
		parameters.ShopVisibility = PopupQueue.Visibility.kHide;
		PopupQueue.CreatePopup<PopupDailyReward>(parameters);
	}

	/// <summary>
	/// Records today's reward as taken and the streak it continues. A second call on the same day
	/// changes nothing.
	/// </summary>
	public void UpdateConsecutiveDays()
	{
		if (!IsRewardAvailable())
		{
			return;
		}
		mConsecutiveDays = GetCurrentStreak();
		mLastRewardTime = DateTime.Now;
		mDoubledReward = false;
	}

	#region InterstitialManager.Delegate

	public void OnInterstitialReceived(string moduleIdentifier)
	{
	}

	public void OnFailedToReceiveInterstitial(string moduleIdentifier)
	{
	}

	/// <summary>
	/// The double-reward ad was watched: the open popup is replaced by one with the gems doubled.
	/// The interstitial manager outlives the scene and keeps its delegates, so a manager of an
	/// unloaded scene ignores the call.
	/// </summary>
	public void OnInterstitialClosed(string moduleIdentifier)
	{
		if (GlobalGameObjects.DailyRewardManager != this)
		{
			return;
		}
		if (moduleIdentifier != InterstitialManager.DOUBLE_DAILY_MODULE_IDENTIFIER || !IsRewardAvailable())
		{
			return;
		}
		PopupDailyReward popup = PopupQueue.GetCurrentPopup() as PopupDailyReward;
		if (popup == null || mDoubledReward)
		{
			return;
		}
		mDoubledReward = true;
		popup.ClosePopupWithoutReward();
		ShowPopup();
	}

	#endregion
}
