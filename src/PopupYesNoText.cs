/*
 * Builds a yes/no popup entirely in code, stacking a title, a fitted text block and the button row
 * downward from the root. currentHeight holds the height used so far, and each element is centered
 * just below it before the height grows by the element's height plus padding. The background is
 * made last, sized to the finished sum, so any new element has to be added before the background
 * step.
 */
using UnityEngine;

/// <summary>
/// A yes/no question with a title, a text below it and the No and Yes buttons. Yes runs
/// CallbackConfirm, No, the back button and a tap outside run CallbackCancel.
/// </summary>
public class PopupYesNoText : PopupYesNo
{
	public static Popup Create(PopupQueue.PopupYesNoTextParameters param)
	{
		if (param.ShouldPause)
		{
			// Time is stopped before anything is built. The same flag is stored on the popup and
			// passed to GetButtons below.
			StopTimeScale();
		}
		Vector2 size = new Vector2(2f, 2f);
		int layer = LayerMask.NameToLayer("UI");
		float currentHeight = DEFAULT_PADDING;
		GameObject root = new GameObject("PopupRoot");
		PopupYesNoText popup = root.AddComponent<PopupYesNoText>();
		popup.mPauseGame = param.ShouldPause;

		float height;
		GameObject title = CreateHeadline(new Vector2(size.x, FONT_SIZE_TEXT), param.Title, out height);
		title.transform.parent = root.transform;
		// The title's center sits half its height below the used space. At z -1 it is in front of
		// the background, which sits at z 0.
		title.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING;

		GameObject textCarrier = new GameObject("textCarrier");
		textCarrier.transform.parent = root.transform;
		GameObject textObject = new GameObject("text");
		textObject.transform.parent = textCarrier.transform;
		textObject.transform.localPosition = Vector3.zero;
		CCText text = Helper.CreateText(textObject, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		// The text may use 80% of the width, which is 1.6 of the 2 units here. Its rendered height
		// afterwards decides how much room it takes.
		FitTextBoxInSpace(text, size.x * 0.8f, 0.7f, FONT_SIZE_TEXT);
		float textHeight = text.GetComponent<Renderer>().bounds.size.y;
		textCarrier.transform.localPosition = new Vector3(0f, -currentHeight - textHeight * 0.5f, -1f);
		currentHeight += textHeight + DEFAULT_PADDING;

		GameObject buttons = popup.GetButtons(size, BUTTON_HEIGHT, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, BACKGROUND_BORDER);
		buttons.transform.parent = root.transform;
		buttons.transform.localPosition = new Vector3(0f, -currentHeight - BUTTON_HEIGHT * 0.5f, -1.1f);
		currentHeight += BUTTON_HEIGHT + DEFAULT_PADDING;
		// A second padding leaves extra room under the buttons.
		currentHeight += DEFAULT_PADDING;

		GameObject background = popup.CreateBackground(new Vector2(size.x, currentHeight), BACKGROUND_BORDER);
		background.transform.parent = root.transform;
		// x = -size.x/2 and y = -currentHeight place the background at the left edge and at the
		// bottom of the stacked content.
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -currentHeight, 0f);
		popup.customInputPreventer = background.GetComponent<Renderer>();

		popup.FinishLayout(root, currentHeight, layer, title, textCarrier, buttons, background);
		// The back button runs the same callback as No.
		popup.backbuttonCallback += param.CallbackCancel;
		GoogleAnalyticsHandler.LogView("YES_NO_TEXT_POPUP");
		return popup;
	}
}
