/*
 * Lets a sheep on a swing be pushed by tap or gamepad, and releases input on the back button or
 * when the swing frees up. Start registers with ActivateOnTap and subscribes to OnToyFree, and
 * OnDestroy undoes both. Taps and controller input end in SwingController.OnTapped, whose flag
 * marks a fresh press.
 */
using UnityEngine;

public class SwingInputModule : IInputModule, Highlightable, IActivatableOnTap
{

    private SwingController mSwing;
	private ModularInputHandler mInputHandler;
	private LongPressable mLongPressable;
	/// <summary>
	/// True until the controller input turns non-zero; reset once all directions and A are
	/// released.
	/// </summary>
	private bool newControllerInput = true;

	protected override void Start()
	{
		base.Start();

		mInputHandler = GetComponent<ModularInputHandler>();
		mSwing = GetComponent<SwingController>();

		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();

		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}

		mSwing.OnToyFree +=  OnSwingBecameVacant;

		LongPressable longPressable = GetComponent<LongPressable>();
		if(longPressable != null)
		{
			mLongPressable = longPressable;
		}
    }

    private void OnDestroy()
    {
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();

		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}

		if (mSwing != null)
		{
			mSwing.OnToyFree -= OnSwingBecameVacant;
		}
    }

	#region IInputModule Interface
	public override bool WantsToClaim()
	{
		// For claiming exclusivity
		return true;
	}

	private void OnTapped(Vector3 screenPosition)
    {
		mSwing.OnTapped(true);
	}

    public int GetHighlightMask()
    {
        return HighlightProperties.HIGHLIGHT_PROPS;
    }

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);

		// While A is held and the swing cannot be used from this position, long press is switched
		// off; OnSwingBecameVacant turns it back on.
		if (gamePad.GetButton(GamePadButton.kButtonA) && !mSwing.CanBeUsed(transform.position) && mLongPressable != null)
		{
			mLongPressable.EnableLongpress(false);
		}

		// Adds the sign of D-pad plus stick X to 1 if A is held. Any non-zero total calls
		// OnTapped, with true only on the first such frame. For example, stick left (-1) with A
		// held (+1) gives 0 and counts as released.
		int buttonA = System.Math.Sign(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX)) + (gamePad.GetButton(GamePadButton.kButtonA) ? 1 : 0);
		if(buttonA != 0)
		{
			mSwing.OnTapped(newControllerInput);
			if(newControllerInput)
			{
				newControllerInput = false;
			}
		}
		else
		{
			newControllerInput = true;
		}

		return false;
	}

	public override void OnBackButtonPressed()
	{
		mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;

		int gamePadIndex = mInputHandler.GetClaimedGamepadIndex();
		// -1 means no gamepad is claimed; otherwise the gamepad cursor is put back on this handler
		// before inputs are released.
		if(gamePadIndex != -1)
		{
			GamePadController.GetGamePad(gamePadIndex).SetCursorOver(mInputHandler);
		}

		mInputHandler.ReleaseAllInputs(false);
	}
	#endregion

	private void OnSwingBecameVacant()
	{
		if(mLongPressable != null)
		{
			mLongPressable.EnableLongpress(true);
		}

		mInputHandler.ReleaseAllInputs(false);
	}
	#region IActivatableOnTap Interface

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// Clean-up calls do not push the swing.
		if (!justCleanUp)
		{
			OnTapped(screenPosition);
		}

		return false;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return false;
	}
	#endregion
}
