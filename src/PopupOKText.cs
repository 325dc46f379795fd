/*
 * The popup is laid out top-down with a running currentHeight: headline, text, then button, each
 * followed by padding. The background is sized from the final total. After the root is scaled and
 * centred, every part is shifted up by half that total, so the stack is centred on the root's
 * origin. All descendants are then moved to the UI layer. ClosePopup is the single exit, and it
 * runs the confirm callback at most once.
 */
using System;
using UnityEngine;

/// <summary>
/// A message with a title, a text and one OK button. OK, the back button and a tap outside all
/// close it and run CallbackConfirm once.
/// </summary>
public class PopupOKText : Popup
{
	private const float DEFAULT_PADDING = 0.06f;
	private const float BUTTON_HEIGHT = 0.25f;
	private const float BACKGROUND_BORDER = 0.4f;

	private Action mConfirmCallback;

	public static Popup Create(PopupQueue.PopupOKTextParameters param)
	{
		// Time is stopped before anything is built, and mPauseGame records that choice on the
		// popup.
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 size = param.size;
		int layer = LayerMask.NameToLayer("UI");
		// currentHeight is the distance from the top edge used so far. Each block is placed below
		// it and then adds its own height plus one padding.
		float currentHeight = DEFAULT_PADDING;
		GameObject root = new GameObject("PopupRoot");
		PopupOKText popup = root.AddComponent<PopupOKText>();
		popup.mPauseGame = param.ShouldPause;
		popup.mConfirmCallback = param.CallbackConfirm;

		float height;
		GameObject title = CreateHeadline(size, param.Title, out height);
		title.transform.parent = root.transform;
		title.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING;

		GameObject textCarrier = new GameObject("textCarrier");
		textCarrier.transform.parent = root.transform;
		GameObject textObject = new GameObject("text");
		textObject.transform.parent = textCarrier.transform;
		textObject.transform.localPosition = Vector3.zero;
		CCText text = Helper.CreateText(textObject, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		text.Alignment = param.align;
		text.HorizontalAnchor = param.anchorHorizontal;
		float textWidth = size.x * 0.8f;
		// TextBoxHeight only bounds the fit. The height actually rendered is measured afterwards
		// and used for layout.
		FitTextBoxInSpace(text, textWidth, param.TextBoxHeight, FONT_SIZE_TEXT);
		// A left or right anchored text starts at the left edge of the text area or ends at its
		// right edge; a centred one sits on the middle.
		float textX = 0f;
		if (param.anchorHorizontal == CCText.HorizontalAnchorMode.Left)
		{
			textX = -textWidth * 0.5f;
		}
		else if (param.anchorHorizontal == CCText.HorizontalAnchorMode.Right)
		{
			textX = textWidth * 0.5f;
		}
		textObject.transform.localPosition = new Vector3(textX, 0f, 0f);
		// This height is measured from the renderer after fitting, so a short text takes less room
		// than TextBoxHeight allows.
		float textHeight = text.GetComponent<Renderer>().bounds.size.y;
		textCarrier.transform.localPosition = new Vector3(0f, -currentHeight - textHeight * 0.5f, -1f);
		currentHeight += textHeight + DEFAULT_PADDING;

		GameObject button = BasicButton.CreateButton("ButtonOK", PopupConfiguration.ButtonAccept(), popup.OnConfirm, root.transform, BasicButton.DEFAULT_PRIORITY, true);
		button.transform.parent = root.transform;
		float buttonSize = button.GetComponent<Renderer>().bounds.size.y;
		// The button is scaled so its rendered height becomes BUTTON_HEIGHT, so a 0.5-tall button
		// gets scale 0.5. A zero-height renderer keeps scale 1, which avoids a division by zero.
		button.transform.localScale = Vector3.one * (buttonSize > Mathf.Epsilon ? BUTTON_HEIGHT / buttonSize : 1f);
		button.transform.localPosition = new Vector3(0f, -currentHeight - BUTTON_HEIGHT * 0.5f, -1.1f);
		popup.defaultInputHandler = button.GetComponent<InputHandler>();
		// Double padding under the button leaves a wider bottom margin.
		currentHeight += BUTTON_HEIGHT + DEFAULT_PADDING * 2f;

		// The background height is the accumulated total. A 0.2 title and 0.3 text give 0.06 + 0.2
		// + 0.06 + 0.3 + 0.06 + 0.25 + 0.12 = 1.05.
		GameObject background = popup.CreateBackground(new Vector2(size.x, currentHeight), BACKGROUND_BORDER);
		background.transform.parent = root.transform;
		// Placed at -size.x/2 and -currentHeight, the background spans the full width and reaches
		// from the top edge down to the bottom.
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -currentHeight, 0f);
		popup.customInputPreventer = background.GetComponent<Renderer>();

		// The root is scaled by screen density and by the available screen height before it is
		// centred.
		root.transform.localScale = Vector3.one * ScreenData.densityScale;
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);
		PlaceInMidOfScreen(root, true);
		// Until here the layout hangs down from y 0. Shifting each part up by half the total
		// centres the stack, so a 1.05-tall popup moves up 0.525.
		Vector3 shift = new Vector3(0f, currentHeight * 0.5f, 0f);
		title.transform.localPosition += shift;
		textCarrier.transform.localPosition += shift;
		button.transform.localPosition += shift;
		background.transform.localPosition += shift;

		// This runs last so every object made by the helpers ends on the UI layer, whatever layer
		// it started on.
		foreach (Transform child in root.GetComponentsInChildren<Transform>())
		{
			child.gameObject.layer = layer;
		}
		GoogleAnalyticsHandler.LogView("OK_TEXT_POPUP");
		return popup;
	}

	private void OnConfirm()
	{
		if (CanProcessInputs())
		{
			ClosePopup();
		}
	}

	/// <summary>
	/// Every way of closing confirms: the callback runs once, on the first close.
	/// </summary>
	public override void ClosePopup()
	{
		// A second close after the popup is marked closed does nothing.
		if (mClosed)
		{
			return;
		}
		// The callback is cleared before it runs. A close triggered from inside the callback, or
		// any later close, therefore cannot run it again.
		Action callback = mConfirmCallback;
		mConfirmCallback = null;
		if (callback != null)
		{
			callback();
		}
		// mRoot is removed when set; otherwise this component's own object is removed.
		RemovePopup(mRoot != null ? mRoot : gameObject);
	}
}
