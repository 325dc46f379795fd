/*
 * Base gamepad module bound to one popup; both hooks are empty until a subclass overrides them.
 */
using UnityEngine;

public class PopupGamePadModule
{
	protected Popup popup;

	public PopupGamePadModule(Popup _popup)
	{
		this.popup = _popup;
	}

	public virtual void FindInputHandler(ref InputHandler[] inputHandler)
	{
	}

	public virtual void GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
	}
}
