using System;
using UnityEngine;

/// <summary>
/// The info page of the settings: a headline with the info icon, the info text in a scroll area
/// with a scrollbar when it is longer than the box, and a close button. Closing (button, back,
/// tap outside) runs CallbackClose once.
/// </summary>
public class PopupInfo : Popup
{
	private Action mCloseCallback;
	private Vector3 mScreenPosition;

	public static Popup Create(PopupQueue.PopupInfoParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 size = new Vector2(2f, 1.6f);
		float border = size.y * 0.09f;
		int layer = LayerMask.NameToLayer("UI");
		bool isMainMenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		float popupScale = isMainMenu ? ScreenData.densityScale : Config.GetAvailableScreenHeight(true) * ScreenData.densityScale;

		GameObject container = new GameObject("Popup_Info");
		PopupInfo popup = container.AddComponent<PopupInfo>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCloseCallback = param.CallbackClose;
		popup.mScreenPosition = param.Target != null ? param.Target.transform.position : Vector3.zero;

		Vector2 headlineSize = PopupConfiguration.InfoHeadlineSize();
		GameObject headline = CreateHeadline(headlineSize, param.Headline, PopupConfiguration.InfoIcon(), new Vector4(1f, 0.85f, 0.25f, 1f), FONT_SIZE_TEXT);
		headline.transform.parent = container.transform;
		headline.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);

		StretchBox back = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		back.gameObject.transform.parent = container.transform;
		StretchBox front = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		front.gameObject.transform.parent = container.transform;
		front.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		front.SetColor(new Color(0.94117647058f, 0.93333333333f, 0.74509803921f, 1f));
		popup.customInputPreventer = back.gameObject.GetComponent<Renderer>();

		// The text box fills the popup below the headline, leaving room for the scrollbar on the
		// right.
		float scrollbarWidth = 0.06f;
		StretchBox textBox = new StretchBox(size.x - 2f * border - scrollbarWidth, size.y - headlineSize.y - 2f * border, border * 0.5f, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		textBox.SetColor(new Color(0.99607843137f, 0.99607843137f, 0.85490196078f, 1f));
		textBox.gameObject.transform.parent = container.transform;
		textBox.gameObject.transform.localPosition = new Vector3(border, border, -0.04f);

		GameObject scrollArea = new GameObject("ScrollArea");
		scrollArea.transform.parent = container.transform;
		scrollArea.transform.localPosition = new Vector3(border, border, -0.06f);
		BoxCollider scrollCollider = scrollArea.AddComponent<BoxCollider>();
		scrollCollider.size = new Vector3(textBox.width, textBox.height, 0.1f);
		scrollCollider.center = new Vector3(textBox.width * 0.5f, textBox.height * 0.5f, 0f);
		ModularInputHandler scrollInputHandler = scrollArea.AddComponent<ModularInputHandler>();

		GameObject scrollRoot = new GameObject("ScrollRoot");
		scrollRoot.transform.parent = scrollArea.transform;
		scrollRoot.transform.localPosition = Vector3.zero;

		float textBorder = border * 0.5f;
		GameObject textCarrier = CreateScrollbarText(textBox, textBorder, param.Text, isMainMenu, scrollInputHandler, PopupConfiguration.InfoText());
		textCarrier.transform.parent = scrollRoot.transform;
		textCarrier.transform.localPosition = new Vector3(textBorder, textBox.height - textBorder, -0.01f);
		CCText text = textCarrier.GetComponentInChildren<CCText>();
		text.mesh.RecalculateBounds();
		float textHeight = text.GetComponent<Renderer>().bounds.size.y;
		float overflow = Mathf.Max(0f, textHeight - (textBox.height - 2f * textBorder));

		GameObject scrollbar = null;
		if (overflow > 0f)
		{
			scrollbar = new GameObject("Scrollbar");
			scrollbar.transform.parent = container.transform;
			scrollbar.transform.localPosition = new Vector3(size.x - border - scrollbarWidth, border, -0.06f);
			Scrollbar bar = scrollbar.AddComponent<Scrollbar>();
			ScrollAreaModule scrollModule = scrollArea.AddComponent<ScrollAreaModule>();
			bar.Init(new Vector2(scrollbarWidth, textBox.height), overflow, 12000f, scrollbarWidth * 0.3f,
				PopupConfiguration.StatisticsScrollbarBack(), new Vector4(0.76862745098f, 0.76862745098f, 0.56078431372f, 1f),
				PopupConfiguration.StatisticsScollbarFront(), Vector4.one,
				PopupConfiguration.SettingsProgressbarMaterial(), scrollModule.ForcePosition);
			scrollModule.Init(scrollRoot.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 0.5f, overflow, scrollbar, true);
		}

		GameObject closeButton = CreateCloseButton(PopupConfiguration.CloseButtonYellow(), popup.OnCloseButton, container.transform);
		closeButton.transform.localPosition = new Vector3(size.x - border * 0.25f, size.y - border * 0.25f, -0.1f);
		closeButton.transform.localScale = Vector3.one * (border / 0.4f) * 0.35f;

		Vector3 popupWorldPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f,
			(Screen.height - (isMainMenu ? 0f : Config.GetAdHeight(true))) * 0.5f, 1f));
		popupWorldPosition.x -= size.x * 0.5f * popupScale;
		popupWorldPosition.y -= size.y * 0.5f * popupScale;
		container.transform.position = popupWorldPosition;
		container.transform.localScale = Vector3.one * popupScale;

		foreach (Transform t in container.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = layer;
		}
		GoogleAnalyticsHandler.LogView("INFO_POPUP");
		return popup;
	}

	/// <summary>The root is placed at the target's position taken in Create.</summary>
	protected override Vector3 GetPositionForRootObject()
	{
		return mScreenPosition;
	}

	private void OnCloseButton()
	{
		if (CanProcessInputs())
		{
			ClosePopup();
		}
	}

	public override void ClosePopup()
	{
		if (mClosed)
		{
			return;
		}
		Action callback = mCloseCallback;
		mCloseCallback = null;
		if (callback != null)
		{
			callback();
		}
		RemovePopup(mRoot != null ? mRoot : gameObject);
	}
}
