/*
 * Scrolls a child Scrollbar with the gamepad's combined D-pad and left-stick vertical axis.
 * Vertical movement goes on to directional navigation only while the scrollbar sits at an end, so
 * the stick first scrolls the content and then moves the highlight. A presses go to the
 * highlighted handler.
 */
using UnityEngine;

public class InfoInputHandler : PopupInputhandler 
{
	private const float SCROLL_SPEED = 2f;
	private const float THRESHOLD = 0.5f;
	private Scrollbar mScrollbar;
	
	protected override void GamePadUpdate( GamePad gamePad, Vector3 movement)
	{
		if (mScrollbar == null)
			mScrollbar = transform.GetComponentInChildren<Scrollbar>();
		
		float value = mScrollbar.GetValue();
		
		float horizontal = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX), -1, 1);
		float vertical = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadY) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY), -1, 1);
		
		mTimeSinceLastMove += RealTimesystem.RealDeltaTime;
		
		// Because && binds tighter than ||, the move lock clears when the stick is centred or once
		// more than 0.3 seconds of held input have passed, so holding the stick repeats a move.
		if (horizontal == 0 && vertical == 0 || mTimeSinceLastMove > 0.3f)
		{
			mAlreadyMoved = false;
			mTimeSinceLastMove = 0;
		}
		
		if (Mathf.Abs(vertical) > THRESHOLD)
			mScrollbar.SetValue(value + vertical * RealTimesystem.RealDeltaTime * mScrollbar.GetThumbSize() * SCROLL_SPEED, false);
		
		if(Mathf.Abs(horizontal) <= THRESHOLD)
			horizontal = 0;
		
		// Vertical is zeroed inside the range, and at each end it is zeroed for one sign only, so
		// only the other sign reaches OnDirectionalInput.
		if (value > 0f && value < 1f)
			vertical = 0;
		else if(value == 0f && vertical > 0)
			vertical = 0;
		else if (value == 1f && vertical < 0)
			vertical = 0;

		OnDirectionalInput(horizontal, vertical);
		
		if (gamePad.GetButtonDown(GamePadButton.kButtonA))
		{
			if (mHighlightedInputHandler != null)
				mHighlightedInputHandler.HitControllerInput(gamePad.GetIndex());
		}
	}
}
