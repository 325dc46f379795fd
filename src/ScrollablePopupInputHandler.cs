/*
 * Replaces popup directional navigation so that moving the highlight onto a ScrollableButton also
 * asks the child ScrollAreaModule to bring that button inside the padded area. A move is made at
 * most once while mAlreadyMoved is set.
 */
using UnityEngine;

/****************************************
 * Turns a normal gamepad canvas popup into a scrollable popup
 * *************************************/
public class ScrollablePopupInputHandler : PopupInputhandler 
{
	//===================================================================================
	//GENERAL
	//===================================================================================
	private ScrollAreaModule mScrollModule;
	
	/// <summary>
	/// These four paddings are passed to ScrollAreaModule.MoveOnScreen as the margins to keep
	/// around the button.
	/// </summary>
	public float paddingTop = 0.1f;
	public float paddingBottom = 0.1f;
	public float paddingLeft = 0.1f;
	public float paddingRight = 0.1f;
	
	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected override void Start()
	{
		base.Start();
		mScrollModule = GetComponentInChildren<ScrollAreaModule>();
	}
	
	protected override  void OnDirectionalInput(float x, float y)
	{
		// Nothing happens for centred input, a move already made, or an empty handler set.
		if ((x == 0 && y == 0) || mAlreadyMoved || mInputHandlers.Length == 0)
			return;
		
		InputHandler nextInputHandler = GetInputHandlerWithGamepadInput(x, y);
		
		if (nextInputHandler != null)
		{
			HighlightInputHandler(nextInputHandler);
			mAlreadyMoved = true;

			if (nextInputHandler.GetComponent<ScrollableButton>() != null)
			{
				mScrollModule.MoveOnScreen(nextInputHandler, paddingTop, paddingBottom, paddingLeft, paddingRight);		
				// Highlighting again after the scroll lets the highlight be recomputed once the
				// button has moved.
				HighlightInputHandler(mHighlightedInputHandler);
			}
			
		}
	}
	
}
