/// <summary>
/// Registered with SaveGameManager.AddAuthorizer; a save is written only if every authorizer
/// allows it at that moment.
/// </summary>
public interface ISaveGameAuthorizer
{
	bool AllowSaveGame();
}
