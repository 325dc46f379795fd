/*
 * Keeps the sheep in a tutorial-talk state while its speech bubble is shown and decides what a
 * finished press does. A pointer begin resets a timer, each update adds frame time, and the end
 * closes the popup for a short tap or restarts the talk state for a longer press.
 */
using UnityEngine;

public class SheepSpeechbubbleModule : IInputModule
{
	float mInputTime;

	public Popup popup;

	protected override void Start()
	{
		base.Start();

		priority = 800;

		SheepStateMachine states = GetComponent<SheepStateMachine>();
		StateTutorialTalk ts = states.GetCurrentState() as StateTutorialTalk;
		// Adds a talk state only if the sheep is not already in one, so an existing one is kept.
		if (ts == null)
		{
			ts = gameObject.AddComponent<StateTutorialTalk>();
			states.ForceState(ts);
		}
	}

	public override bool WantsToClaim()
	{
		// For claiming exclusivity
		return true;
	}

	private void InputBegin()
	{
		mInputTime = 0f;
	}

	private void InputUpdate(Vector3 movement)
	{
		mInputTime += Time.deltaTime;
	}

	private bool InputEnd(ActivateOnTap.ActivatedByInputMethod inputMethod)
	{

		// Presses shorter than Config.TapDuration count as taps; every end is reported as handled,
		// whichever branch runs.
		if (mInputTime < Config.TapDuration)
		{
			popup.ClosePopup();
		}
		else
		{
			GetComponent<SheepStateMachine>().ForceState(gameObject.AddComponent<StateTutorialTalk>());
		}
		return true;
	}

	#region Mouse Callbacks

	public override bool MouseBegin(int mouseBtn)
	{
		InputBegin();
		return false;
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		InputUpdate(movement);
		return true;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(ActivateOnTap.ActivatedByInputMethod.kMouse);
	}

	#endregion

	#region Touch Callbacks
	public override bool TouchBegin(int fingerId)
	{
		InputBegin();
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(movement);
		return true;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd(ActivateOnTap.ActivatedByInputMethod.kTouch);
	}
	#endregion

	#region GamePad Callbacks
	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{

		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			return InputEnd(ActivateOnTap.ActivatedByInputMethod.kGamePad);
		}
		return false;
	}
	#endregion
}
