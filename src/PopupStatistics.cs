using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The statistics page of the settings: a headline with the statistics icon and one row per
/// statistic of StatisticsManager (name left, value right, rows alternately light and dark) in a
/// scroll area with a scrollbar. Closing (button, back, tap outside) runs CallbackClose and, like
/// the other pages of the settings, reopens the settings.
/// </summary>
public class PopupStatistics : Popup
{
	private const float ROW_HEIGHT = 0.16f;

	private Action mCloseCallback;
	private Vector3 mScreenPosition;
	private bool mIsMainMenu;

	public static Popup Create(PopupQueue.PopupStatisticsParameters param)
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

		GameObject container = new GameObject("Popup_Statistics");
		PopupStatistics popup = container.AddComponent<PopupStatistics>();
		popup.mPauseGame = param.ShouldPause;
		popup.mCloseCallback = param.CallbackClose;
		popup.mIsMainMenu = isMainMenu;
		popup.mScreenPosition = param.Target != null ? param.Target.transform.position : Vector3.zero;

		Vector2 headlineSize = PopupConfiguration.StatisticsHeadlineSize();
		GameObject headline = CreateHeadline(headlineSize, param.Headline, PopupConfiguration.StatisticsIcon(), new Vector4(0.8f, 0.7f, 1f, 1f), FONT_SIZE_TEXT);
		headline.transform.parent = container.transform;
		headline.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);

		StretchBox back = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		back.gameObject.transform.parent = container.transform;
		StretchBox front = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		front.gameObject.transform.parent = container.transform;
		front.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
		front.SetColor(new Color(0.94117647058f, 0.93333333333f, 0.74509803921f, 1f));
		popup.customInputPreventer = back.gameObject.GetComponent<Renderer>();

		float scrollbarWidth = 0.06f;
		Vector2 listSize = new Vector2(size.x - 2f * border - scrollbarWidth - 0.02f, size.y - headlineSize.y - 2f * border);

		GameObject scrollArea = new GameObject("ScrollArea");
		scrollArea.transform.parent = container.transform;
		scrollArea.transform.localPosition = new Vector3(border, border, -0.06f);
		BoxCollider scrollCollider = scrollArea.AddComponent<BoxCollider>();
		scrollCollider.size = new Vector3(listSize.x, listSize.y, 0.1f);
		scrollCollider.center = new Vector3(listSize.x * 0.5f, listSize.y * 0.5f, 0f);
		scrollArea.AddComponent<ModularInputHandler>();

		GameObject scrollRoot = new GameObject("ScrollRoot");
		scrollRoot.transform.parent = scrollArea.transform;
		scrollRoot.transform.localPosition = Vector3.zero;

		List<StatisticsManager.StatisticsToken> tokens = GlobalGameObjects.StatisticsManager != null
			? GlobalGameObjects.StatisticsManager.GetStatisticsTokens()
			: new List<StatisticsManager.StatisticsToken>();
		for (int i = 0; i < tokens.Count; i++)
		{
			GameObject row = CreateRow(listSize.x, GetTitle(tokens[i]), tokens[i].value, i % 2 == 0);
			row.transform.parent = scrollRoot.transform;
			row.transform.localPosition = new Vector3(0f, listSize.y - (i + 1) * ROW_HEIGHT, -0.01f);
		}

		float overflow = Mathf.Max(0f, tokens.Count * ROW_HEIGHT - listSize.y);
		if (overflow > 0f)
		{
			GameObject scrollbar = new GameObject("Scrollbar");
			scrollbar.transform.parent = container.transform;
			scrollbar.transform.localPosition = new Vector3(size.x - border - scrollbarWidth, border, -0.06f);
			Scrollbar bar = scrollbar.AddComponent<Scrollbar>();
			ScrollAreaModule scrollModule = scrollArea.AddComponent<ScrollAreaModule>();
			bar.Init(new Vector2(scrollbarWidth, listSize.y), overflow, 12000f, scrollbarWidth * 0.3f,
				PopupConfiguration.StatisticsScrollbarBack(), new Vector4(0.76862745098f, 0.76862745098f, 0.56078431372f, 1f),
				PopupConfiguration.StatisticsScollbarFront(), Vector4.one,
				PopupConfiguration.SettingsProgressbarMaterial(), scrollModule.ForcePosition);
			scrollModule.Init(scrollRoot.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, 0.5f, overflow, scrollbar, true);
		}

		GameObject closeButton = CreateCloseButton(PopupConfiguration.CloseButtonPurple(), popup.OnCloseButton, container.transform);
		closeButton.transform.localPosition = new Vector3(size.x - border * 0.25f, size.y - border * 0.25f, -0.1f);
		closeButton.transform.localScale = Vector3.one * (border / 0.4f) * 0.35f;
		popup.defaultInputHandler = closeButton.GetComponent<InputHandler>();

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
		GoogleAnalyticsHandler.LogView("STATISTICS_POPUP");
		return popup;
	}

	/// <summary>The statistic's name: its T_STATISTICS_ text.</summary>
	private static string GetTitle(StatisticsManager.StatisticsToken token)
	{
		switch (token.identifier.ToString())
		{
			case "DeathLightning": return galrerel.Language.Get("T_STATISTICS_DEATH_BY_LIGHTNING");
			case "DeathPoison": return galrerel.Language.Get("T_STATISTICS_DEATH_BY_POISON");
			case "DeathHunger": return galrerel.Language.Get("T_STATISTICS_STARVED_TO_DEATH");
			case "DeathThirst": return galrerel.Language.Get("T_STATISTICS_DIED_OF_THIRST");
			case "DeathFrozen": return galrerel.Language.Get("T_STATISTICS_FROZEN_TO_DEATH");
			case "SheepDeaths": return galrerel.Language.Get("T_STATISTICS_SHEEP_DEATHS");
			case "GameDays": return galrerel.Language.Get("T_STATISTICS_DAYS_PLAYED");
			case "SolvedBonusQuests": return galrerel.Language.Get("T_STATISTICS_SOLVED_BONUS_QUESTS");
			case "SolvedQuests": return galrerel.Language.Get("T_STATISTICS_SOLVED_QUESTS");
			default: return token.identifier.ToString();
		}
	}

	/// <summary>One row: name on the left, value on the right, on alternating light and dark text.</summary>
	private static GameObject CreateRow(float width, string title, string value, bool light)
	{
		GameObject row = new GameObject("Row");
		GameObject titleObject = new GameObject("Title");
		titleObject.transform.parent = row.transform;
		CCText titleText = Helper.CreateText(titleObject, light ? PopupConfiguration.StatisticsTextLight() : PopupConfiguration.StatisticsTextDark(), title);
		titleText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		titleText.Alignment = CCText.AlignmentMode.Left;
		FitTextBoxInSpace(titleText, width * 0.7f, ROW_HEIGHT * 0.7f, FONT_SIZE_TEXT);
		titleObject.transform.localPosition = new Vector3(0.02f, ROW_HEIGHT * 0.5f, 0f);

		GameObject valueObject = new GameObject("Value");
		valueObject.transform.parent = row.transform;
		CCText valueText = Helper.CreateText(valueObject, light ? PopupConfiguration.StatisticsNumbersLight() : PopupConfiguration.StatisticsNumbersDark(), value ?? string.Empty);
		valueText.Font = light ? PopupConfiguration.StatisticsNumbersFontLight() : PopupConfiguration.StatisticsNumbersFontDark();
		valueText.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		valueText.Alignment = CCText.AlignmentMode.Right;
		FitTextBoxInSpace(valueText, width * 0.25f, ROW_HEIGHT * 0.7f, FONT_SIZE_TEXT);
		valueObject.transform.localPosition = new Vector3(width - 0.02f, ROW_HEIGHT * 0.5f, 0f);
		return row;
	}

	/// <summary>Gamepad: the stick scrolls the list (StatisticsInputhandler).</summary>
	protected override PopupInputhandler AddPopupInputhandler()
	{
		PopupInputhandler input = GetComponent<PopupInputhandler>();
		if (input == null)
		{
			input = gameObject.AddComponent<StatisticsInputhandler>();
		}
		return input;
	}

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
		GlobalGameObjects.MainMenuController.OpenSettingsMenu(mIsMainMenu, true);
		RemovePopup(mRoot != null ? mRoot : gameObject);
	}
}
