/// <summary>
/// One entry of the resource bar that ResourceBarManager keeps sorted by GetOrder, so popups can
/// step through the bar with the gamepad.
/// </summary>
public interface IResourceBarElement
{
	/// <summary>
	/// Does what a tap on the element does.
	/// </summary>
	void ActivateElement();

	/// <summary>
	/// True when the popup currently open is the one this element opens.
	/// </summary>
	bool BelongsToCurrentPopup();

	bool IsActive();

	int GetOrder();

	InputHandler GetInputHandler();
}
