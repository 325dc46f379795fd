using System;
using galrerel;
using UnityEngine;

public class PopupGoogleAnalytics : PopupYesNoText
{
	/// <summary>
	/// Stacks headline, text, buttons and background downwards from y = 0, counting the used height
	/// in num3, then shifts everything up by half of it so the popup is centred.
	/// </summary>
	public static Popup Create(PopupQueue.PopupGoogleAnalyticsParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 vector = new Vector2(2f, 2f);
		int num = LayerMask.NameToLayer("UI");
		float num2 = 0.06f;
		// num3 starts at one gap of 0.06 as top padding.
		float num3 = num2;
		float borderDistance = 0.4f;
		GameObject root = new GameObject("PopupRoot");
		PopupGoogleAnalytics popup = root.AddComponent<PopupGoogleAnalytics>();
		popup.mPauseGame = param.ShouldPause;
		float height = 0f;
		Vector2 popupSize = new Vector2(vector.x, FONT_SIZE_TEXT);
		GameObject gameObject = Popup.CreateHeadline(popupSize, param.Title, out height);
		gameObject.transform.parent = root.transform;
		// Children are placed by their centre, so each one moves down by the running total plus
		// half its own height.
		gameObject.transform.localPosition = new Vector3(0f, 0f - num3 - height * 0.5f, -1f);
		num3 += height + num2;
		height = 0.7f;
		GameObject gameObject2 = new GameObject("textCarrier");
		gameObject2.transform.parent = root.transform;
		GameObject gameObject3 = new GameObject("text");
		gameObject3.transform.parent = gameObject2.transform;
		gameObject3.transform.localPosition = Vector3.zero;
		CCText cCText = Helper.CreateText(gameObject3, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
		// Text is fitted into 80% of the popup width and 0.7 of height, but the space taken is
		// read from the renderer bounds afterwards.
		Popup.FitTextBoxInSpace(cCText, vector.x * 0.8f, height, FONT_SIZE_TEXT);
		gameObject2.transform.localPosition = new Vector3(0f, 0f - num3 - cCText.GetComponent<Renderer>().bounds.size.y * 0.5f, -1f);
		num3 += cCText.GetComponent<Renderer>().bounds.size.y + num2;
		GameObject buttons = popup.GetButtons(vector, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, borderDistance);
		buttons.transform.parent = root.transform;
		height = 0.25f;
		buttons.transform.localPosition = new Vector3(0f, 0f - num3 - height * 0.5f, -1.1f);
		num3 += height + num2;
		// A second gap adds bottom padding below the buttons.
		num3 += num2;
		GameObject gameObject4 = popup.CreateBackground(new Vector2(vector.x, num3), borderDistance);
		gameObject4.transform.parent = root.transform;
		// The background is placed from its corner, so x shifts by half the width and y by the
		// full height.
		gameObject4.transform.localPosition = new Vector3((0f - vector.x) * 0.5f, 0f - num3);
		root.transform.localScale = Vector3.one;
		Popup.PlaceInMidOfScreen(root, considerAdHeight: false);
		gameObject.transform.localPosition += new Vector3(0f, num3 * 0.5f, 0f);
		gameObject2.transform.localPosition += new Vector3(0f, num3 * 0.5f, 0f);
		buttons.transform.localPosition += new Vector3(0f, num3 * 0.5f, 0f);
		gameObject4.transform.localPosition += new Vector3(0f, num3 * 0.5f, 0f);
		// The layer is set after all children exist, so every created object, the background
		// included, ends up on the UI layer.
		Transform[] componentsInChildren = root.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			transform.gameObject.layer = num;
		}
		// The back button cancels.
		popup.backbuttonCallback += param.CallbackCancel;
		return popup;
	}

	/// <summary>
	/// No and Yes sit at the left and right edges with a 0.125 margin, and the privacy policy link
	/// sits between them.
	/// </summary>
	protected override GameObject GetButtons(Vector2 popupSize, float height, Action negativeCallback, Action positiveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject gameObject = new GameObject("ButtonRoot");
		float num = 0.125f;
		GameObject gameObject2 = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), gameObject.transform, 12000f, true);
		gameObject2.transform.parent = gameObject.transform;
		// Scaled so the rendered height equals the height argument.
		gameObject2.transform.localScale = Vector3.one * height / gameObject2.GetComponent<Renderer>().bounds.size.y;
		gameObject2.transform.localPosition = new Vector3((0f - popupSize.x) * 0.5f + gameObject2.GetComponent<Renderer>().bounds.extents.x + num, 0f, -1f);
		GameObject gameObject3 = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positiveCallback), gameObject.transform, 12000f, true);
		gameObject3.transform.parent = gameObject.transform;
		gameObject3.transform.localScale = Vector3.one * height / gameObject3.GetComponent<Renderer>().bounds.size.y;
		// Uses the No button's extents, so the Yes button's position relies on both buttons being
		// the same width.
		gameObject3.transform.localPosition = new Vector3(popupSize.x * 0.5f - gameObject2.GetComponent<Renderer>().bounds.extents.x - num, 0f, -1f);
		// Yes is the button the gamepad selects first.
		defaultInputHandler = gameObject3.GetComponent<InputHandler>();
		GameObject gameObject4 = CreateTextButton(new Vector2(3.5f * height, height * 0.75f));
		gameObject4.transform.parent = gameObject.transform;
		gameObject4.transform.localPosition = new Vector3(0f, 0f, -1f);
		return gameObject;
	}

	/// <summary>
	/// Builds a clickable box from a back and a front stretch box with a label; the collider and
	/// handler make it react to input.
	/// </summary>
	private GameObject CreateTextButton(Vector2 buttonSize)
	{
		Material material = new Material(PopupConfiguration.PopupBackgroundMaterial());
		GameObject gameObject = new GameObject("Button");
		gameObject.transform.parent = base.transform;
		// The root is centred on the button and the boxes are offset back by half their size,
		// because a stretch box grows from its corner.
		gameObject.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0f);
		StretchBox stretchBox = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonBack(), material, false);
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f, (0f - buttonSize.y) * 0.5f, 0f);
		stretchBox = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonFront(), material, false);
		stretchBox.gameObject.transform.parent = gameObject.transform;
		// The front box sits 0.05 in front of the back box, and the label sits in front of both.
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f, (0f - buttonSize.y) * 0.5f, -0.05f);
		stretchBox.SetColor(new Color(0.77254903f, 0.8235294f, 1f, 1f));
		GameObject gameObject2 = new GameObject("Label");
		gameObject2.transform.parent = stretchBox.gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, -0.1f);
		string text = Language.Get("T_INFO_PRIVACY_POLICY");
		CCText cCText = Helper.CreateText(gameObject2, PopupConfiguration.PrivacyPolicyTextMaterial(), text);
		Popup.FitTextBoxInSpace(cCText, buttonSize.x * 0.85f, buttonSize.y * 0.85f, 1f);
		Helper.CreateTextShadow(gameObject2, PopupConfiguration.TextShadowSmall(), new Vector2(0f, -0.01f), 0f, null);
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
		// The collider is pushed towards the camera so it is hit before the graphics behind it.
		boxCollider.center = new Vector3(0f, 0f, -0.2f);
		ModularInputHandler modularInputHandler = gameObject.AddComponent<ModularInputHandler>();
		modularInputHandler.SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = gameObject.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += ShowPrivacyPolicy;
		return gameObject;
	}

	private void ShowPrivacyPolicy()
	{
		Framework.OpenURL("http://play.example/privacy");
	}
}
