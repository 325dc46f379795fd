/*
 * Connects a see-saw controller to the tap and input systems. Start caches components, registers
 * with ActivateOnTap and subscribes to the controller's free event; OnDestroy undoes both.
 * Successful taps go to the controller, while the back button or a vacated see-saw releases all
 * input held by the handler.
 */
using UnityEngine;

public class SeeSawInputModule : IInputModule, Highlightable, IActivatableOnTap
{
	private SeeSawController mSeeSaw;
	private ModularInputHandler mInputHandler;
	
	protected override void Start()
	{
		base.Start();
		
		mInputHandler = GetComponent<ModularInputHandler>();
		mSeeSaw = GetComponent<SeeSawController>();
		
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
		
		mSeeSaw.OnToyFree += OnSeeSawBecameVacant;
	}

	private void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	
		// Guards against Start never having assigned the controller.
		if (mSeeSaw != null)
		{
			mSeeSaw.OnToyFree -= OnSeeSawBecameVacant;
		}
	}

	public override bool WantsToClaim()
	{
		return true;
	}

	private void OnTapped(Vector3 screenPosition)
	{
		mSeeSaw.OnTapped(screenPosition, false);
	}

	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_PROPS;
	}
	
	public override void OnBackButtonPressed()
	{				
		mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;			
		
		int gamepadIndex = mInputHandler.GetClaimedGamepadIndex();
		// -1 means no gamepad is claimed; otherwise that pad's cursor highlight is cleared before
		// inputs are released.
		if (gamepadIndex != -1)
		{
			GamePadController.GetGamePad(gamepadIndex).SetCursorOver(null);
		}
		
		mInputHandler.ReleaseAllInputs(false);
	}

	private void OnSeeSawBecameVacant()
	{
		mInputHandler.ReleaseAllInputs(false);
	}

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// Cleanup calls end the tap without triggering the see-saw.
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
}
