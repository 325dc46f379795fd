using System;
using UnityEngine;

/// <summary>
/// A question with a No and a Yes button. Yes runs CallbackConfirm, No runs CallbackCancel, and
/// both close the popup; the back button and a tap outside run CallbackCancel and close it too.
/// Base of the yes/no family: it builds the button row and the close-with-callback delegates the
/// variants share.
/// </summary>
public class PopupYesNo : Popup
{
	protected const float DEFAULT_PADDING = 0.06f;
	protected const float BUTTON_HEIGHT = 0.25f;
	protected const float BACKGROUND_BORDER = 0.4f;

	public static Popup Create(PopupQueue.PopupYesNoParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 size = DEFAULT_SIZE;
		int layer = LayerMask.NameToLayer("UI");
		float currentHeight = DEFAULT_PADDING;
		GameObject root = new GameObject("PopupRoot");
		PopupYesNo popup = root.AddComponent<PopupYesNo>();
		popup.mPauseGame = param.ShouldPause;

		float height;
		GameObject title = CreateHeadline(size, param.Title, out height);
		title.transform.parent = root.transform;
		title.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON;

		GameObject buttons = popup.GetButtons(size, BUTTON_HEIGHT, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, BACKGROUND_BORDER);
		buttons.transform.parent = root.transform;
		buttons.transform.localPosition = new Vector3(0f, -currentHeight - BUTTON_HEIGHT * 0.5f, -1.1f);
		currentHeight += BUTTON_HEIGHT + DEFAULT_PADDING;
		currentHeight += DEFAULT_PADDING;

		GameObject background = popup.CreateBackground(new Vector2(size.x, currentHeight), BACKGROUND_BORDER);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -currentHeight, 0f);
		popup.customInputPreventer = background.GetComponent<Renderer>();

		popup.FinishLayout(root, currentHeight, layer, title, buttons, background);
		popup.backbuttonCallback += param.CallbackCancel;
		GoogleAnalyticsHandler.LogView("YES_NO_POPUP");
		return popup;
	}

	/// <summary>
	/// Scales the popup for the screen, centres it and moves the stacked parts (laid out downwards
	/// from y = 0) up by half the total height, then puts every child on the UI layer.
	/// </summary>
	protected void FinishLayout(GameObject root, float totalHeight, int layer, params GameObject[] parts)
	{
		root.transform.localScale = Vector3.one * ScreenData.densityScale;
		root.transform.localScale *= Config.GetAvailableScreenHeight(true);
		PlaceInMidOfScreen(root, true);
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i] != null)
			{
				parts[i].transform.localPosition += new Vector3(0f, totalHeight * 0.5f, 0f);
			}
		}
		foreach (Transform child in root.GetComponentsInChildren<Transform>())
		{
			child.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// No sits at the left edge and Yes at the right edge, each with a margin of half a button; Yes
	/// is the button the gamepad selects first. The No button is created first, so callers that
	/// read the ButtonInputHandlers of the row get [No, Yes].
	/// </summary>
	protected virtual GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positiveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject buttonRoot = new GameObject("ButtonRoot");
		float margin = 0.125f;

		GameObject buttonNo = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttonRoot.transform, BasicButton.DEFAULT_PRIORITY, true);
		buttonNo.transform.parent = buttonRoot.transform;
		buttonNo.transform.localScale = Vector3.one * GetButtonScale(buttonNo, height);
		buttonNo.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonNo.GetComponent<Renderer>().bounds.extents.x + margin, 0f, -1f);

		GameObject buttonYes = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positiveCallback), buttonRoot.transform, BasicButton.DEFAULT_PRIORITY, true);
		buttonYes.transform.parent = buttonRoot.transform;
		buttonYes.transform.localScale = Vector3.one * GetButtonScale(buttonYes, height);
		buttonYes.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonYes.GetComponent<Renderer>().bounds.extents.x - margin, 0f, -1f);

		defaultInputHandler = buttonYes.GetComponent<InputHandler>();
		return buttonRoot;
	}

	/// <summary>The scale that makes the button's rendered height equal height.</summary>
	protected static float GetButtonScale(GameObject button, float height)
	{
		float current = button.GetComponent<Renderer>().bounds.size.y;
		return current > Mathf.Epsilon ? height / current : 1f;
	}

	/// <summary>
	/// A button delegate that runs the callback and closes the popup, only while the popup is open
	/// and not yet closing, so a second tap cannot run the callback twice.
	/// </summary>
	protected ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(Action callback)
	{
		return () =>
		{
			if (CanProcessInputs())
			{
				if (callback != null)
				{
					callback();
				}
				ClosePopup();
			}
		};
	}

	public override void ClosePopup()
	{
		if (!mClosed)
		{
			RemovePopup(mRoot != null ? mRoot : gameObject);
		}
	}
}
