/*
 * The page is built with CreatePage and then gets a scroll area sized to the space left inside the
 * border after the headline and scrollbar. The area holds one fixed-height row per token that
 * StatisticsManager returns. Rows stack downward from the top of the list area. The scrollbar is
 * given the overflow, meaning how far the rows reach beyond the visible height. A close button
 * becomes the default input handler, and FinishPage completes the page. Gamepad input goes to a
 * StatisticsInputhandler unless a PopupInputhandler is already attached.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The statistics page of the settings: a headline with the statistics icon and one row per
/// statistic of StatisticsManager (name left, value right, rows alternately light and dark) in a
/// scroll area with a scrollbar. Closing (button, back, tap outside) runs CallbackClose and, like
/// the other pages of the settings, reopens the settings.
/// </summary>
public class PopupStatistics : PopupSettingsPage
{
	/// <summary>
	/// This is the height of one row in popup units. Row placement and the scroll range are both
	/// multiples of it.
	/// </summary>
	private const float ROW_HEIGHT = 0.16f;

	public static Popup Create(PopupQueue.PopupStatisticsParameters param)
	{
		Vector2 size = new Vector2(2f, 1.6f);
		Vector2 headlineSize = PopupConfiguration.StatisticsHeadlineSize();
		float border;
		PopupStatistics popup = CreatePage<PopupStatistics>("Popup_Statistics", size, param.ShouldPause, param.CallbackClose, param.Target,
			param.Headline, headlineSize, PopupConfiguration.StatisticsIcon(), new Vector4(0.8f, 0.7f, 1f, 1f), out border);
		popup.mReopenSettings = true;

		// The width leaves room for both borders, the scrollbar and a 0.02 gap, and the height
		// drops the headline and both borders. Border 0.1 and a 0.3 headline give (1.8 -
		// SCROLLBAR_WIDTH - 0.02) × 1.1.
		Vector2 listSize = new Vector2(size.x - 2f * border - SCROLLBAR_WIDTH - 0.02f, size.y - headlineSize.y - 2f * border);
		ModularInputHandler scrollInputHandler;
		GameObject scrollRoot = popup.CreateScrollArea(listSize, border, out scrollInputHandler);

		// Without a StatisticsManager an empty list is used. The page still opens, with no rows
		// and no scroll range.
		List<StatisticsManager.StatisticsToken> tokens = GlobalGameObjects.StatisticsManager != null
			? GlobalGameObjects.StatisticsManager.GetStatisticsTokens()
			: new List<StatisticsManager.StatisticsToken>();
		for (int i = 0; i < tokens.Count; i++)
		{
			// Even indices get the light styling, so the first row is always light.
			GameObject row = CreateRow(listSize.x, GetTitle(tokens[i]), tokens[i].value, i % 2 == 0);
			row.transform.parent = scrollRoot.transform;
			// Row i sits (i + 1) row heights below the list top. With a list height of 1.1, the
			// first row spans 0.94 to 1.1.
			row.transform.localPosition = new Vector3(0f, listSize.y - (i + 1) * ROW_HEIGHT, -0.01f);
		}
		// The scroll range is the rows' total height beyond the visible area and never goes
		// negative. Ten rows are 1.6 tall, so a 1.1 list scrolls 0.5, while five rows give 0.
		popup.AddScrollbar(scrollRoot, size, border, listSize.y, Mathf.Max(0f, tokens.Count * ROW_HEIGHT - listSize.y));

		popup.defaultInputHandler = popup.CreatePageCloseButton(PopupConfiguration.CloseButtonPurple(), size, border).GetComponent<InputHandler>();
		popup.FinishPage(size, "STATISTICS_POPUP");
		return popup;
	}

	/// <summary>The statistic's name: its T_STATISTICS_ text.</summary>
	private static string GetTitle(StatisticsManager.StatisticsToken token)
	{
		// Matching is on the identifier's string form. An identifier with no case here is shown
		// under its raw name instead of a translated text.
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
		// A null value is shown as empty text.
		CCText valueText = Helper.CreateText(valueObject, light ? PopupConfiguration.StatisticsNumbersLight() : PopupConfiguration.StatisticsNumbersDark(), value ?? string.Empty);
		// Only the value text has its font replaced, with the light or dark numbers font to match
		// the row.
		valueText.Font = light ? PopupConfiguration.StatisticsNumbersFontLight() : PopupConfiguration.StatisticsNumbersFontDark();
		valueText.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		valueText.Alignment = CCText.AlignmentMode.Right;
		// The value gets 25% of the width and the title 70%, leaving a gap between them. Both are
		// vertically centred at half the row height and inset 0.02 from their edge.
		FitTextBoxInSpace(valueText, width * 0.25f, ROW_HEIGHT * 0.7f, FONT_SIZE_TEXT);
		valueObject.transform.localPosition = new Vector3(width - 0.02f, ROW_HEIGHT * 0.5f, 0f);
		return row;
	}

	/// <summary>Gamepad: the stick scrolls the list (StatisticsInputhandler).</summary>
	protected override PopupInputhandler AddPopupInputhandler()
	{
		// Any PopupInputhandler already on the object is reused, so handlers are never stacked.
		// The statistics handler is added only when none exists.
		PopupInputhandler input = GetComponent<PopupInputhandler>();
		if (input == null)
		{
			input = gameObject.AddComponent<StatisticsInputhandler>();
		}
		return input;
	}
}
