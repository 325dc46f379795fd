/// <summary>
/// Registered with SaveGameManager.AddObserver; told before each save attempt, with the reason
/// of the save, so it can bring its values up to date.
/// </summary>
public interface ISaveGameObserver
{
	void PreSaveGame(SaveGameManager.SaveEventType saveType);
}
