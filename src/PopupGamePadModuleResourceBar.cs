/*
 * Adds the resource bar's active elements to the popup's gamepad input handlers and lets the
 * shoulder buttons or triggers jump to the element before or after the current popup's own
 * element. FindInputHandler must run first: it filters out inactive elements, appends their
 * handlers, and stores the wrap-around neighbours that GamePadUpdate later activates.
 * GamePadUpdate also sends the Y button to the popup's back action. It keeps per-frame trigger
 * state so that a held trigger counts only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupGamePadModuleResourceBar : PopupGamePadModule
{
	private bool mLeftTriggerWasPressed;

	private bool mRightTriggerWasPressed;

	private IResourceBarElement mPreviousElement;

	private IResourceBarElement mNextElement;

	private float mTimeSinceLevelLoadAtStart = float.MaxValue;

	public PopupGamePadModuleResourceBar(Popup _popup) : base(_popup)
	{
	}

	public override void FindInputHandler(ref InputHandler[] currHandler)
	{
		List<IResourceBarElement> activeElements = new List<IResourceBarElement>(ResourceBarManager.GetList());
		List<InputHandler> handlers = new List<InputHandler>(currHandler);
		int currentIndex = -1;
		for (int i = 0; i < activeElements.Count; i++)
		{
			if (activeElements[i].IsActive())
			{
				handlers.Add(activeElements[i].GetInputHandler());
				if (activeElements[i].BelongsToCurrentPopup())
				{
					currentIndex = i;
					if (popup.GetDefaultInputHandler() != null)
					{
						popup.GetComponent<PopupInputhandler>().HighlightInputHandler(activeElements[i].GetInputHandler());
					}
				}
			}
			else
			{
				// Removing an inactive element and stepping i back keeps the loop on the next
				// element. It also makes currentIndex an index into the filtered list, which the
				// neighbour lookup below relies on.
				activeElements.RemoveAt(i);
				i--;
			}
		}
		// If several active elements belong to the current popup, the last one wins. If none does,
		// the neighbours from an earlier call stay as they were.
		if (currentIndex >= 0)
		{
			// Wrap around both ends: with 3 active elements and currentIndex 2, next is 0 and
			// previous is 1. With a single element, both neighbours are that element.
			int nextIndex = ((currentIndex != activeElements.Count - 1) ? (currentIndex + 1) : 0);
			int previousIndex = ((currentIndex != 0) ? (currentIndex - 1) : (activeElements.Count - 1));
			mNextElement = activeElements[nextIndex];
			mPreviousElement = activeElements[previousIndex];
		}
		currHandler = handlers.ToArray();
	}

	public override void GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		// Inputs are handled when there is no popup or when the popup accepts inputs.
		if (!(popup != null) || popup.CanProcessInputs())
		{
			// A trigger counts only when it crosses the threshold this frame, because its state
			// from the previous frame is stored at the end of this method. The shoulder button
			// counts on its down event.
			bool previousPressed = gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) || (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio);
			bool nextPressed = gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) || (!mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio);
			// When both directions are pressed in the same frame, only the previous element is
			// activated.
			if (previousPressed && mPreviousElement != null)
			{
				mPreviousElement.ActivateElement();
			}
			else if (nextPressed && mNextElement != null)
			{
				mNextElement.ActivateElement();
			}
			if (gamePad.GetButtonDown(GamePadButton.kButtonY) && mTimeSinceLevelLoadAtStart - 0.1f > Time.timeSinceLevelLoad)
			{
				popup.OnBackButtonPressed();
			}
			mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;
			mRightTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;
			mTimeSinceLevelLoadAtStart += RealTimesystem.RealDeltaTime;
		}
	}
}
