/// <summary>
/// An object of the main menu's background scenery (sheep, grass, clouds). The main menu calls
/// CreatedBackgroundObject once after creating it, ActivateBackgroundObject when the menu shows and
/// DeactivateBackgroundObject when the game takes over.
/// </summary>
public interface IMenuBackgroundObject
{
	void CreatedBackgroundObject();
	void ActivateBackgroundObject();
	void DeactivateBackgroundObject();
}
