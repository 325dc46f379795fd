using System;
using UnityEngine;

/// <summary>
/// Base of the pages the settings open (info, statistics, notifications): a box with a headline
/// and its icon, in the middle of the screen, on the UI layer. Closing (button, back, tap outside)
/// runs CallbackClose once and, where the page says so, reopens the settings.
/// </summary>
public abstract class PopupSettingsPage : Popup
{
	protected const float SCROLLBAR_WIDTH = 0.06f;

	private Action mCloseCallback;
	private Vector3 mScreenPosition;
	protected bool mIsMainMenu;
	/// <summary>Closing reopens the settings (the info page leaves that to its CallbackClose).</summary>
	protected bool mReopenSettings;

	/// <summary>
	/// The page object named name with its popup component T: the headline (icon, color) at its top
	/// and the background of size, whose border it answers. The root is placed at target.
	/// </summary>
	protected static T CreatePage<T>(string name, Vector2 size, bool shouldPause, Action callbackClose, GameObject target,
		string headline, Vector2 headlineSize, Sprite icon, Vector4 headlineColor, out float border) where T : PopupSettingsPage
	{
		if (shouldPause)
		{
			StopTimeScale();
		}
		border = size.y * 0.09f;
		GameObject container = new GameObject(name);
		T popup = container.AddComponent<T>();
		popup.mPauseGame = shouldPause;
		popup.mCloseCallback = callbackClose;
		popup.mIsMainMenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		popup.mScreenPosition = target != null ? target.transform.position : Vector3.zero;

		GameObject headlineObject = CreateHeadline(headlineSize, headline, icon, headlineColor, FONT_SIZE_TEXT);
		headlineObject.transform.parent = container.transform;
		headlineObject.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);

		StretchBox back = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		back.gameObject.transform.parent = container.transform;
		StretchBox front = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		front.gameObject.transform.parent = container.transform;
		front.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		front.SetColor(new Color(0.94117647058f, 0.93333333333f, 0.74509803921f, 1f));
		popup.customInputPreventer = back.gameObject.GetComponent<Renderer>();
		return popup;
	}

	/// <summary>
	/// The scroll area of areaSize at (border, border) of the page; its content goes under the
	/// returned root.
	/// </summary>
	protected GameObject CreateScrollArea(Vector2 areaSize, float border, out ModularInputHandler inputHandler)
	{
		GameObject scrollArea = new GameObject("ScrollArea");
		scrollArea.transform.parent = transform;
		scrollArea.transform.localPosition = new Vector3(border, border, -0.06f);
		BoxCollider scrollCollider = scrollArea.AddComponent<BoxCollider>();
		scrollCollider.size = new Vector3(areaSize.x, areaSize.y, 0.1f);
		scrollCollider.center = new Vector3(areaSize.x * 0.5f, areaSize.y * 0.5f, 0f);
		inputHandler = scrollArea.AddComponent<ModularInputHandler>();

		GameObject scrollRoot = new GameObject("ScrollRoot");
		scrollRoot.transform.parent = scrollArea.transform;
		scrollRoot.transform.localPosition = Vector3.zero;
		return scrollRoot;
	}

	/// <summary>
	/// When the content is overflow longer than the area (scrollRoot's parent, areaHeight high),
	/// the scrollbar at the page's right edge, which scrolls the area and follows it.
	/// </summary>
	protected void AddScrollbar(GameObject scrollRoot, Vector2 size, float border, float areaHeight, float overflow)
	{
		if (overflow <= 0f)
		{
			return;
		}
		GameObject scrollbar = new GameObject("Scrollbar");
		scrollbar.transform.parent = transform;
		scrollbar.transform.localPosition = new Vector3(size.x - border - SCROLLBAR_WIDTH, border, -0.06f);
		Scrollbar bar = scrollbar.AddComponent<Scrollbar>();
		ScrollAreaModule scrollModule = scrollRoot.transform.parent.gameObject.AddComponent<ScrollAreaModule>();
		bar.Init(new Vector2(SCROLLBAR_WIDTH, areaHeight), overflow, 12000f, SCROLLBAR_WIDTH * 0.3f,
			PopupConfiguration.StatisticsScrollbarBack(), new Vector4(0.76862745098f, 0.76862745098f, 0.56078431372f, 1f),
			PopupConfiguration.StatisticsScollbarFront(), Vector4.one,
			PopupConfiguration.SettingsProgressbarMaterial(), scrollModule.ForcePosition);
		scrollModule.Init(scrollRoot.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 0.5f, overflow, scrollbar, true);
	}

	/// <summary>The close button at the page's upper right corner.</summary>
	protected GameObject CreatePageCloseButton(Sprite icon, Vector2 size, float border)
	{
		GameObject closeButton = CreateCloseButton(icon, OnCloseButton, transform);
		closeButton.transform.localPosition = new Vector3(size.x - border * 0.25f, size.y - border * 0.25f, -0.1f);
		closeButton.transform.localScale = Vector3.one * (border / 0.4f) * 0.35f;
		return closeButton;
	}

	/// <summary>
	/// Scales the page for the screen (the main menu has no ad strip), centres it and puts every
	/// part on the UI layer.
	/// </summary>
	protected void FinishPage(Vector2 size, string view)
	{
		float popupScale = mIsMainMenu ? ScreenData.densityScale : Config.GetAvailableScreenHeight(true) * ScreenData.densityScale;
		Vector3 popupWorldPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f,
			(Screen.height - (mIsMainMenu ? 0f : Config.GetAdHeight(true))) * 0.5f, 1f));
		popupWorldPosition.x -= size.x * 0.5f * popupScale;
		popupWorldPosition.y -= size.y * 0.5f * popupScale;
		transform.position = popupWorldPosition;
		transform.localScale = Vector3.one * popupScale;

		int layer = LayerMask.NameToLayer("UI");
		foreach (Transform t in GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = layer;
		}
		GoogleAnalyticsHandler.LogView(view);
	}

	/// <summary>The root is placed at the target's position taken in Create.</summary>
	protected override Vector3 GetPositionForRootObject()
	{
		return mScreenPosition;
	}

	protected void OnCloseButton()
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
		if (mReopenSettings)
		{
			GlobalGameObjects.MainMenuController.OpenSettingsMenu(mIsMainMenu, true);
		}
		RemovePopup(mRoot != null ? mRoot : gameObject);
	}
}
