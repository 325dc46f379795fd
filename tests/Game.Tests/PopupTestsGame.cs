/*
 * More popup tests on HUD buttons, the main menu and the back key, all driven by taps through
 * BootTap and PressBack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>What popups, settings, menu and HUD do in the running game, started from the first scene (Boot).</summary>
public partial class PopupTests
{
	[Fact]
	public void PauseButtonOpensSettingsHidingTheHudAndTheirButtonsOpenInfoStatisticsNotificationsHelpAndHome()
	{
		StartGame();
		BootTap(GlobalGameObjects.PauseButtonController.gameObject);
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupSettings>());
		Assert.True(GlobalGameObjects.ShopHud.IsShopMovedOutOfScreen());
		// Pausing is accepted either as the pause handler's flag or as a time scale of zero.
		Assert.True(GlobalGameObjects.PauseHandler.IsPaused() || Time.timeScale == 0f);

		// Each settings button is paired with the popup type it should open; back must close that
		// popup and leave the settings open.
		foreach (KeyValuePair<string, Type> button in new Dictionary<string, Type> { { "button_info", typeof(PopupInfo) }, { "button_stats", typeof(PopupStatistics) },
			{ "button_notify", typeof(PopupNotifications) }, { "button_help", typeof(PopupHelpBoard) } })
		{
			BootTap(Find(button.Key));
			StandIn.Run(1f);
			Assert.True(UnityEngine.Object.FindObjectOfType(button.Value) != null, button.Key);
			if (button.Value == typeof(PopupHelpBoard))
			{
				// The help board counts its pages, and the right arrow turns to page 2 of 25.
				Assert.Contains("1/25", ActiveTexts());
				BootTap(Find("ButtonRightArrow"));
				StandIn.Run(1f);
				Assert.Contains("2/25", ActiveTexts());
			}
			PressBack();
			Assert.True(UnityEngine.Object.FindObjectOfType(button.Value) == null, button.Key);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupSettings>());
		}

		BootTap(Find("button_home"));
		// RunUntil returns false if the menu is not reached within ten seconds.
		Assert.True(Boot.RunUntil(() => Boot.State == StateHandler.State.Menu, 10f));
		AssertNoExceptions();
	}

	[Fact]
	public void MainMenuButtonsOpenSettingsEnvironmentsNewsAndBackAsksToQuit()
	{
		Boot.Start();
		// the first start's popups (consent, cloud storage, daily reward), confirmed
		for (int i = 0; i < 10 && (i < 3 || PopupQueue.GetCurrentPopup() != null); i++)
		{
			StandIn.Run(2f);
			GameObject yes = Find("ButtonYes") ?? Find("ok");
			if (yes != null) BootTap(yes);
		}
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Popup>());

		BootTap(Find("SettingsButton"));
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupSettings>());
		// Settings opened from the menu have no home button.
		Assert.Null(Find("button_home"));
		PressBack();
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopupSettings>());

		BootTap(Find("EnvironmentsButton"));
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupEnvironmentSelection>());
		PressBack();
		Assert.Null(UnityEngine.Object.FindObjectOfType<PopupEnvironmentSelection>());

		BootTap(Find("NewsButton"));
		StandIn.Run(1f);
		Assert.True(Logged(LogType.Log, "news page"));

		// Back with nothing open asks whether to quit.
		PressBack();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupYesNoText>());
		BootTap(Find("ButtonYes"));
		StandIn.Run(1f);
		Assert.True(Config.applicationHasQuit);
		AssertNoExceptions();
	}

	/// <summary>
	/// The key is held for exactly one frame, then one second passes for the closing to finish.
	/// </summary>
	private static void PressBack()
	{
		StandIn.PressKey(KeyCode.Escape);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.ReleaseKey(KeyCode.Escape);
		StandIn.Run(1f);
	}

	[Fact]
	public void HudXpBarFillsFlockCountFollowsTheFlockAndTheScreenshotButtonSavesAScreenshot()
	{
		StartGame();
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		stats.Experience = 0;
		StandIn.Run(0.5f);
		// Half the experience still needed; the progress bar then reads 0.3 to 0.7, depending on
		// the level's starting point.
		stats.Experience = stats.GetExperienceLeftForLevelUp() / 2;
		StandIn.Run(0.5f);
		Assert.Equal(stats.GetLevelProgress(), GlobalGameObjects.ExperienceDisplay.GetComponentInChildren<ProgressBar>().value);
		Assert.InRange(GlobalGameObjects.ExperienceDisplay.GetComponentInChildren<ProgressBar>().value, 0.3f, 0.7f);

		Assert.NotEqual(0, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.Equal(GlobalGameObjects.FlockManager.GetSheepCount().ToString(), Find("FlockSize_Text").GetComponent<CCText>().Text);

		BootTap(Find("ScreenshotButton"));
		StandIn.Run(0.5f);
		Assert.True(Logged(LogType.Log, "Saved screenshot"));
		// The screenshot must also exist on disk, not only be reported in the log.
		Assert.True(System.IO.File.Exists(GlobalGameObjects.ScreenshotManager.LastScreenshotPath));
		AssertNoExceptions();
	}

	/// <summary>A tap on an object of the running game (Boot's scene), where its collider is seen.</summary>
	private static void BootTap(GameObject target)
	{
		// Failing here names a missing object instead of failing inside ScreenPoint.
		Assert.NotNull(target);
		Boot.Tap(Boot.ScreenPoint(target));
	}
}
