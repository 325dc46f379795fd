using System;
using System.Collections.Generic;
using galrerel;
using UnityEngine;

/// <summary>
/// The player's leaderboard entry: the total experience gained (all levels reached plus the
/// experience of the current level). PlayerStats reports every level-up through
/// UpdateLeaderboard; the best score is saved and submitted for the signed-in player. The
/// settings open the board with ShowLeaderboardPopup after blocking inputs; the block is lifted
/// when the board is closed.
/// </summary>
public class LeaderboardManager : MonoBehaviour, ISavegameSerializeable
{
	private const string MODULE_IDENTIFIER = "DefaultModule";

	/// <summary>Best score reached.</summary>
	[SaveGameValue]
	public int HighScore { get; set; }

	/// <summary>Best score submitted for the signed-in player.</summary>
	[SaveGameValue]
	public int SubmittedScore { get; set; }

	public void OnLoad(List<Type> attributes)
	{
	}

	/// <summary>
	/// Takes the player's current score and submits it when it beats the one submitted before.
	/// </summary>
	public void UpdateLeaderboard()
	{
		int score = GetCurrentScore();
		if (score > HighScore)
		{
			HighScore = score;
		}
		SubmitScore();
	}

	/// <summary>
	/// Shows the board with the player's entry, then lifts the input block set by the caller.
	/// </summary>
	public void ShowLeaderboardPopup()
	{
		SubmitScore();
		SocialGamingManager.PlayerProfile player = GetActivePlayer();
		Debug.Log(string.Format("Leaderboard: {0} {1}", player != null ? player.PlayerName : "-", HighScore));
		if (GlobalGameObjects.InputMaster != null)
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(false);
		}
	}

	private void SubmitScore()
	{
		SocialGamingManager.PlayerProfile player = GetActivePlayer();
		if (player != null && HighScore > SubmittedScore)
		{
			SubmittedScore = HighScore;
			Debug.Log(string.Format("Leaderboard: submitted score {0} for {1}", SubmittedScore, player.PlayerIdentifier));
		}
	}

	private static SocialGamingManager.PlayerProfile GetActivePlayer()
	{
		if (!SocialGamingManager.Instance.IsInitialized)
		{
			return null;
		}
		return SocialGamingManager.Instance.GetActivePlayer(MODULE_IDENTIFIER);
	}

	private static int GetCurrentScore()
	{
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		if (stats == null)
		{
			return 0;
		}
		int score = stats.Experience;
		for (int level = 1; level < stats.Level; level++)
		{
			score += (level + 4) * level + 15;
		}
		return score;
	}
}
