/*
 * Shows a yes/no consent popup: a headline, fitted body text, and a row with cancel on the left,
 * accept on the right and a privacy policy button between them. Create stacks these parts downward
 * while counting the height, then sizes the background to match. GetButtons builds the button row
 * and makes accept the default gamepad target. CreateTextButton builds the privacy button from two
 * stretch boxes, a label and a collider, and opens the policy page on release.
 */
using System;
using galrerel;
using UnityEngine;

public class PopupGoogleAnalytics : PopupYesNoText
{
	/// <summary>
	/// Stacks headline, text, buttons and background downwards from y = 0, counting the used height
	/// in currentHeight, then shifts everything up by half of it so the popup is centred.
	/// </summary>
	public static Popup Create(PopupQueue.PopupGoogleAnalyticsParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 size = new Vector2(2f, 2f);
		int layer = LayerMask.NameToLayer("UI");
		// currentHeight starts at one gap of 0.06 as top padding.
		float currentHeight = DEFAULT_PADDING;
		GameObject root = new GameObject("PopupRoot");
		PopupGoogleAnalytics popup = root.AddComponent<PopupGoogleAnalytics>();
		popup.mPauseGame = param.ShouldPause;
		float height = 0f;
		Vector2 popupSize = new Vector2(size.x, FONT_SIZE_TEXT);
		GameObject headline = Popup.CreateHeadline(popupSize, param.Title, out height);
		headline.transform.parent = root.transform;
		// Each part is centred half its height below the running total. With a padding of 0.06 and
		// a headline 0.3 tall, its centre sits at -0.21 and currentHeight becomes 0.42.
		headline.transform.localPosition = new Vector3(0f, 0f - currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING;
		// The body text may use at most 0.7 units of height and 80% of the width.
		height = 0.7f;
		GameObject textCarrier = new GameObject("textCarrier");
		textCarrier.transform.parent = root.transform;
		GameObject text = new GameObject("text");
		text.transform.parent = textCarrier.transform;
		text.transform.localPosition = Vector3.zero;
		CCText cCText = Helper.CreateText(text, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		Popup.FitTextBoxInSpace(cCText, size.x * 0.8f, height, FONT_SIZE_TEXT);
		// The rendered bounds after fitting are used, so a short text takes less space than the
		// 0.7 limit.
		textCarrier.transform.localPosition = new Vector3(0f, 0f - currentHeight - cCText.GetComponent<Renderer>().bounds.size.y * 0.5f, -1f);
		currentHeight += cCText.GetComponent<Renderer>().bounds.size.y + DEFAULT_PADDING;
		GameObject buttons = popup.GetButtons(size, BUTTON_HEIGHT, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, BACKGROUND_BORDER);
		buttons.transform.parent = root.transform;
		height = BUTTON_HEIGHT;
		buttons.transform.localPosition = new Vector3(0f, 0f - currentHeight - height * 0.5f, -1.1f);
		currentHeight += height + DEFAULT_PADDING;
		// One more padding step leaves a bottom margin below the buttons.
		currentHeight += DEFAULT_PADDING;
		GameObject background = popup.CreateBackground(new Vector2(size.x, currentHeight), BACKGROUND_BORDER);
		background.transform.parent = root.transform;
		// The background's origin goes to the bottom-left corner of the stacked area, which spans
		// x from -1 to 1 and y from -currentHeight to 0.
		background.transform.localPosition = new Vector3((0f - size.x) * 0.5f, 0f - currentHeight);
		root.transform.localScale = Vector3.one;
		Popup.PlaceInMidOfScreen(root, considerAdHeight: false);
		// Shifting every part up by half the total centres the popup on the root. With a total of
		// 1.6, the content then spans +0.8 to -0.8.
		headline.transform.localPosition += new Vector3(0f, currentHeight * 0.5f, 0f);
		textCarrier.transform.localPosition += new Vector3(0f, currentHeight * 0.5f, 0f);
		buttons.transform.localPosition += new Vector3(0f, currentHeight * 0.5f, 0f);
		background.transform.localPosition += new Vector3(0f, currentHeight * 0.5f, 0f);
		// Each descendant, including buttons and text created in helpers, is moved to the UI
		// layer.
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = layer;
		}
		// The back action behaves like pressing the cancel button.
		popup.backbuttonCallback += param.CallbackCancel;
		return popup;
	}

	protected override GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positiveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject buttonRoot = new GameObject("ButtonRoot");
		float margin = 0.125f;
		GameObject buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttonRoot.transform, BasicButton.DEFAULT_PRIORITY, true);
		buttonNo.transform.parent = buttonRoot.transform;
		// Dividing by the rendered height makes the button exactly height tall. A sprite 0.6 tall
		// with height 0.3 gets scale 0.5.
		buttonNo.transform.localScale = Vector3.one * height / buttonNo.GetComponent<Renderer>().bounds.size.y;
		// Cancel sits with its left edge a margin of 0.125 in from the popup's left border.
		buttonNo.transform.localPosition = new Vector3((0f - popupSize.x) * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + margin, 0f, -1f);
		GameObject buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positiveCallback), buttonRoot.transform, BasicButton.DEFAULT_PRIORITY, true);
		buttonYes.transform.parent = buttonRoot.transform;
		buttonYes.transform.localScale = Vector3.one * height / buttonYes.GetComponent<Renderer>().bounds.size.y;
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonNo.GetComponent<Renderer>().bounds.extents.x - margin, 0f, -1f);
		// Accept becomes the default gamepad input handler.
		defaultInputHandler = buttonYes.GetComponent<InputHandler>();
		// The privacy button is 3.5 times the button height wide and 0.75 times as tall. For a
		// height of 0.4, that is 1.4 by 0.3, centred between the two round buttons.
		GameObject privacyButton = CreateTextButton(new Vector2(3.5f * height, height * 0.75f));
		privacyButton.transform.parent = buttonRoot.transform;
		privacyButton.transform.localPosition = new Vector3(0f, 0f, -1f);
		return buttonRoot;
	}

	private GameObject CreateTextButton(Vector2 buttonSize)
	{
		// A new material instance is shared by both stretch boxes of this button.
		Material material = new Material(PopupConfiguration.PopupBackgroundMaterial());
		GameObject button = new GameObject("Button");
		button.transform.parent = base.transform;
		button.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0f);
		StretchBox stretchBox = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonBack(), material, false);
		stretchBox.gameObject.transform.parent = button.transform;
		// The boxes are shifted by minus half the size. The label sits at plus half the size
		// inside the front box, so the label lands on the button's origin.
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f, (0f - buttonSize.y) * 0.5f, 0f);
		stretchBox = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonFront(), material, false);
		stretchBox.gameObject.transform.parent = button.transform;
		// The front box sits 0.05 in front of the back box, and the label goes a further 0.1 in
		// front of that.
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f, (0f - buttonSize.y) * 0.5f, -0.05f);
		stretchBox.SetColor(new Color(0.77254903f, 0.8235294f, 1f, 1f));
		GameObject label = new GameObject("Label");
		label.transform.parent = stretchBox.gameObject.transform;
		label.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, -0.1f);
		string text = Language.Get("T_INFO_PRIVACY_POLICY");
		CCText cCText = Helper.CreateText(label, PopupConfiguration.PrivacyPolicyTextMaterial(), text);
		Popup.FitTextBoxInSpace(cCText, buttonSize.x * 0.85f, buttonSize.y * 0.85f, 1f);
		Helper.CreateTextShadow(label, PopupConfiguration.TextShadowSmall(), new Vector2(0f, -0.01f), 0f, null);
		BoxCollider boxCollider = button.AddComponent<BoxCollider>();
		// The collider is centred on the button's origin and pushed toward the camera so it is hit
		// before the visuals.
		boxCollider.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
		boxCollider.center = new Vector3(0f, 0f, -0.2f);
		ModularInputHandler modularInputHandler = button.AddComponent<ModularInputHandler>();
		// The priority is set to 12000 for this button's input handler.
		modularInputHandler.SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = button.AddComponent<ButtonInputHandler>();
		// Opening the page happens on input end, not on press.
		buttonInputHandler.OnInputEnd += ShowPrivacyPolicy;
		return button;
	}

	private void ShowPrivacyPolicy()
	{
		Framework.OpenURL("http://play.example/privacy");
	}
}
