/// <summary>
/// The level-up notice: "level up" with the new level, beside the icons of the items the level
/// unlocks (none when mIcons is null).
/// </summary>
public class LevelUpMessage : ItemUnlockMessage
{
	protected override string GetHeadline()
	{
		string level = GlobalGameObjects.PlayerStats != null ? GlobalGameObjects.PlayerStats.Level.ToString() : string.Empty;
		return galrerel.Language.GetStringWithParams("T_LEVELUP_TITLE", "number", level);
	}
}
