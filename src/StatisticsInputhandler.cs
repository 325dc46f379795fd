/*
 * Scrolls a child Scrollbar with the gamepad's combined D-pad and left-stick vertical axis, with
 * no dead zone and speed scaled by thumb size and real frame time. A presses go to the highlighted
 * handler, and the base gamepad update is not called.
 */
using UnityEngine;

public class StatisticsInputhandler : PopupInputhandler 
{
	private Scrollbar mScrollbar;
	
	private const float SCROLL_SPEED = 2f;
	
	protected override void GamePadUpdate( GamePad gamePad, Vector3 movement)
	{
		if (mScrollbar == null)
			mScrollbar = transform.GetComponentInChildren<Scrollbar>();
		
		float vertical = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadY) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY), -1, 1);

		mScrollbar.SetValue(mScrollbar.GetValue() + vertical * RealTimesystem.RealDeltaTime * mScrollbar.GetThumbSize() * SCROLL_SPEED, false);		

		if (gamePad.GetButtonDown(GamePadButton.kButtonA))
		{
			if (mHighlightedInputHandler != null)
				mHighlightedInputHandler.HitControllerInput(gamePad.GetIndex());
		}
	}
}
