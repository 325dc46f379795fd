/// <summary>
/// Achievements that callers name by enum member instead of by identifier string.
/// </summary>
public static class GameCenterAchievements
{
	public enum Achievements
	{
		SnowmanSquad,
		Minisnowman,
	}

	/// <summary>
	/// The identifier an achievement is counted under: its member name in lower case.
	/// </summary>
	public static string GetIdentifier(Achievements achievement)
	{
		return achievement.ToString().ToLowerInvariant();
	}
}
