using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Keeps the player's statistics (deaths by cause, game days, solved quests, experience, the
/// oldest sheep) as a list of tokens that is saved with the game and listed by PopupStatistics.
/// Counters are updated by the game (TombstoneManager, DayController, Challenge); experience comes
/// from PlayerStats and sheep ages from FlockSheep and SheepSpawner. It sits on a manager object
/// under GlobalManager, with a SaveGameObjectManager.
/// </summary>
public class StatisticsManager : MonoBehaviour, ISavegameSerializeable
{
	public enum StatisticsTokenIdentifier
	{
		Experience,
		SheepDeaths,
		DeathLightning,
		DeathPoison,
		DeathHunger,
		DeathThirst,
		DeathFrozen,
		GameDays,
		SolvedQuests,
		SolvedBonusQuests,
		OldestSheep,
		OldestLivingSheep,
	}

	/// <summary>
	/// One statistic: its identifier, the name of what it refers to (the sheep of an age record;
	/// empty otherwise, not saved) and its value as shown to the player.
	/// </summary>
	public class StatisticsToken
	{
		public StatisticsTokenIdentifier identifier;
		public string name;
		public string value;

		public StatisticsToken(StatisticsTokenIdentifier identifier, string name, string value)
		{
			this.identifier = identifier;
			this.name = name;
			this.value = value;
		}
	}

	private List<StatisticsToken> mStatisticsTokens = new List<StatisticsToken>();

	[SaveGameValue]
	public List<StatisticsToken> StatisticsTokens
	{
		get { return mStatisticsTokens; }
		set { mStatisticsTokens = value ?? new List<StatisticsToken>(); }
	}

	public void OnLoad(List<Type> attributes)
	{
		// A save from an older version may lack some tokens: add them with their start value.
		foreach (StatisticsTokenIdentifier identifier in Enum.GetValues(typeof(StatisticsTokenIdentifier)))
		{
			GetToken(identifier);
		}
	}

	/// <summary>
	/// Adds value to the statistic (add) or sets it to value (!add).
	/// </summary>
	public void UpdateStatisticsToken(StatisticsTokenIdentifier identifier, float value = 1f, bool add = true)
	{
		StatisticsToken token = GetToken(identifier);
		float newValue = add ? GetValue(token) + value : value;
		token.value = FormatValue(newValue);
	}

	/// <summary>
	/// The experience statistic is the total experience gained: the experience needed for every
	/// level up to level, plus the experience collected in level.
	/// </summary>
	public void UpdateExperience(int level, int experience)
	{
		int total = experience;
		for (int l = 1; l < level; l++)
		{
			total += (l + 4) * l + 15;
		}
		GetToken(StatisticsTokenIdentifier.Experience).value = FormatValue(total);
	}

	/// <summary>
	/// Reports the age of a sheep, in seconds of running day time (FlockSheep.statisticsLifeTime);
	/// a dying sheep reports its age negated. The oldest age ever reported is kept, in game days,
	/// with the sheep's name.
	/// </summary>
	public void UpdateSheepAge(string sheepName, float age)
	{
		float days = Mathf.Abs(age) / GetDayDuration();
		StatisticsToken token = GetToken(StatisticsTokenIdentifier.OldestSheep);
		if (days > GetValue(token))
		{
			token.value = FormatValue(days);
			token.name = sheepName;
		}
	}

	/// <summary>
	/// All statistics, the age of the oldest sheep alive brought up to date.
	/// </summary>
	public List<StatisticsToken> GetStatisticsTokens()
	{
		foreach (StatisticsTokenIdentifier identifier in Enum.GetValues(typeof(StatisticsTokenIdentifier)))
		{
			GetToken(identifier);
		}

		StatisticsToken living = GetToken(StatisticsTokenIdentifier.OldestLivingSheep);
		living.value = FormatValue(0f);
		living.name = string.Empty;
		FlockManager flockManager = GlobalGameObjects.FlockManager;
		if (flockManager != null)
		{
			float oldest = 0f;
			for (int i = 0; i < flockManager.mSheeps.Count; i++)
			{
				FlockSheep sheep = flockManager.mSheeps[i];
				if (sheep != null && sheep.statisticsLifeTime > oldest)
				{
					oldest = sheep.statisticsLifeTime;
					living.name = sheep.Name;
				}
			}
			float days = oldest / GetDayDuration();
			living.value = FormatValue(days);
			UpdateSheepAge(living.name, oldest);
		}
		return new List<StatisticsToken>(mStatisticsTokens);
	}

	private StatisticsToken GetToken(StatisticsTokenIdentifier identifier)
	{
		for (int i = 0; i < mStatisticsTokens.Count; i++)
		{
			if (mStatisticsTokens[i].identifier == identifier)
			{
				return mStatisticsTokens[i];
			}
		}
		StatisticsToken token = new StatisticsToken(identifier, string.Empty, FormatValue(0f));
		mStatisticsTokens.Add(token);
		return token;
	}

	private static float GetValue(StatisticsToken token)
	{
		float value;
		if (float.TryParse(token.value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0f;
	}

	/// <summary>
	/// Whole numbers without decimals, others with one; invariant, because the value is saved.
	/// </summary>
	private static string FormatValue(float value)
	{
		if (Mathf.Approximately(value, Mathf.Round(value)))
		{
			return Mathf.RoundToInt(value).ToString(CultureInfo.InvariantCulture);
		}
		return value.ToString("0.0", CultureInfo.InvariantCulture);
	}

	private static float GetDayDuration()
	{
		DayController dayController = GlobalGameObjects.DayController;
		if (dayController != null && dayController.dayDuration > 0f)
		{
			return dayController.dayDuration;
		}
		return 300f;
	}
}
