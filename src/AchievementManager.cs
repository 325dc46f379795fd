using System;
using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// Counts the progress of the achievements, by identifier. The game reports each step with
/// AddProgress; the list is saved with the game. Steps not yet reported for the signed-in player
/// are reported as soon as a player is signed in. The settings open the overview with
/// ShowAchievementPopup after blocking inputs; the block is lifted when it is closed.
/// </summary>
public class AchievementManager : MonoBehaviour, ISavegameSerializeable
{
	private const string MODULE_IDENTIFIER = "DefaultModule";

	/// <summary>
	/// One achievement: progress counts the steps made, steps the part of them already reported
	/// for the signed-in player.
	/// </summary>
	public class Achievement
	{
		public string identifier;
		public int progress;
		public int steps;

		public Achievement(string identifier, int progress, int steps)
		{
			this.identifier = identifier;
			this.progress = progress;
			this.steps = steps;
		}
	}

	private List<Achievement> mAchievements = new List<Achievement>();

	[SaveGameValue]
	public List<Achievement> Achievements
	{
		get { return mAchievements; }
		set { mAchievements = value ?? new List<Achievement>(); }
	}

	public void OnLoad(List<Type> attributes)
	{
		ReportProgress();
	}

	public void AddProgress(GameCenterAchievements.Achievements achievement, int amount = 1)
	{
		AddProgress(GameCenterAchievements.GetIdentifier(achievement), amount);
	}

	public void AddProgress(string identifier, int amount = 1)
	{
		if (string.IsNullOrEmpty(identifier) || amount <= 0)
		{
			return;
		}
		GetAchievement(identifier).progress += amount;
		ReportProgress();
	}

	/// <summary>
	/// Shows the progress of every achievement, then lifts the input block set by the caller.
	/// </summary>
	public void ShowAchievementPopup()
	{
		ReportProgress();
		for (int i = 0; i < mAchievements.Count; i++)
		{
			Debug.Log(string.Format("Achievement {0}: {1}", mAchievements[i].identifier, mAchievements[i].progress));
		}
		if (GlobalGameObjects.InputMaster != null)
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(false);
		}
	}

	private Achievement GetAchievement(string identifier)
	{
		for (int i = 0; i < mAchievements.Count; i++)
		{
			if (mAchievements[i].identifier == identifier)
			{
				return mAchievements[i];
			}
		}
		Achievement achievement = new Achievement(identifier, 0, 0);
		mAchievements.Add(achievement);
		return achievement;
	}

	/// <summary>
	/// Reports the steps made since the last report, when a player is signed in.
	/// </summary>
	private void ReportProgress()
	{
		if (!SocialGamingManager.Instance.IsInitialized)
		{
			return;
		}
		SocialGamingManager.PlayerProfile player = SocialGamingManager.Instance.GetActivePlayer(MODULE_IDENTIFIER);
		if (player == null)
		{
			return;
		}
		for (int i = 0; i < mAchievements.Count; i++)
		{
			Achievement achievement = mAchievements[i];
			if (achievement.progress > achievement.steps)
			{
				Debug.Log(string.Format("Achievement {0}: reported {1} steps for {2}", achievement.identifier, achievement.progress - achievement.steps, player.PlayerIdentifier));
				achievement.steps = achievement.progress;
			}
		}
	}
}
