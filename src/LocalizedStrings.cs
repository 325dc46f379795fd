/// <summary>
/// Language keys named for the places that show them (the gamepad hints); the keys themselves are
/// those of Strings.
/// </summary>
public static class LocalizedStrings
{
	public const string Gamepad_Hint_SheepTailshot = Strings.T_GAMEPAD_HINT_SHEEP_TAILSHOT;
}
