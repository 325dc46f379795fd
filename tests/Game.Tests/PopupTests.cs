/*
 * Popup tests in the running game: each starts through Boot, opens popups through PopupQueue or by
 * tapping HUD objects, then advances time with StandIn.Run and asserts on the open popup, its
 * callbacks and resource amounts. Find, ActiveTexts and AssertNoExceptions read the shared StandIn
 * object list and log, so every test ends by checking that no error or exception was logged on the
 * way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Popups, HUD, messages, settings and levels, in the running game started from the first scene
/// as the host starts it (Boot), with the user's taps.
/// </summary>
public partial class PopupTests : GameTest
{
	/// <summary>The game started and played up to the Game state, no popup open.</summary>
	private static void StartGame()
	{
		Boot.Start();
		Boot.TapToGame();
	}

	// ---- tests ----

	[Fact]
	public void YesNoPopupOpensThroughTheQueueAndYesRunsConfirm()
	{
		StartGame();
		bool confirmed = false, cancelled = false;
		// Confirm and cancel each set their own flag, so the test can tell which one ran.
		PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SKIP_CHALLENGE", CallbackConfirm = () => confirmed = true, CallbackCancel = () => cancelled = true });
		StandIn.Run(1f);
		Assert.True(GlobalGameObjects.PopupManager.IsPopupOpen());
		BootTap(Find("ButtonYes"));
		StandIn.Run(1f);
		Assert.True(confirmed);
		Assert.False(cancelled);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		// The popup's root object must be gone, not merely hidden: Find skips inactive objects.
		Assert.Null(Find("PopupRoot"));
		AssertNoExceptions();
	}

	[Fact]
	public void QueueOpensOnlyInGameOrMenuAndHigherPriorityClosesTheOpenPopup()
	{
		StartGame();
		// In the Transition state the queue holds the popup back, so nothing opens yet.
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Transition);
		List<string> closed = new List<string>();
		// The closed list records each title whose cancel callback runs.
		PopupQueue.CreatePopup<PopupYesNo>(YesNo("A", closed, 0));
		StandIn.Run(0.5f);
		Assert.True(PopupQueue.GetCurrentPopup() == null);

		// Back in the Game state, the waiting popup A opens by itself.
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		StandIn.Run(0.5f);
		Assert.Equal("A", OpenTitle());
		// A popup of high priority displaces A; A's cancel does not run, since later the list
		// holds only C.
		PopupQueue.CreatePopup<PopupYesNo>(YesNo("C", closed, (int)PopupQueue.PopupPriorities.kHigh));
		StandIn.Run(1f);
		Assert.Equal("C", OpenTitle());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PopupYesNo>());
		// B has priority 0, so it waits behind C instead of replacing it.
		PopupQueue.CreatePopup<PopupYesNo>(YesNo("B", closed, 0));
		StandIn.Run(0.5f);
		Assert.Equal("C", OpenTitle());

		// the back key cancels the open popup; the waiting one opens after it
		PressBack();
		Assert.Equal(new[] { "C" }, closed);
		Assert.Equal("B", OpenTitle());
		AssertNoExceptions();
	}

	/// <summary>
	/// Casts the queue's current parameters; it throws if none are open or if they are not yes/no
	/// parameters.
	/// </summary>
	private static string OpenTitle() { return ((PopupQueue.PopupYesNoParameters)PopupQueue.currentlyOpenPopupParameters).Title; }

	private static PopupQueue.PopupYesNoParameters YesNo(string title, List<string> cancelled, int priority)
	{
		return new PopupQueue.PopupYesNoParameters { Title = title, PopupPriority = priority, CallbackCancel = () => cancelled.Add(title) };
	}

	[Fact]
	public void MissingResourcesShowsTheShortfallAndYesPaysWithGems()
	{
		StartGame();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		// 50 gems and 2 wool against a price of 7 wool: the shortfall is 5, the "5" asserted
		// below.
		resources.ResourceAmounts = new Dictionary<Resource, int> { { Resource.Gem, 50 }, { Resource.Wool, 2 } };
		ShopItem.CurrencyPrices[] price = { new ShopItem.CurrencyPrices(Resource.Wool, 7) };
		// The gem cost comes from the game's own formula, so the test stays right if that formula
		// changes.
		int gems = ResourceManager.GetGemCostForMissingResources(price);
		bool bought = false;
		ResourceManager.CreatePayWithGemsPopup(() => bought = true, null, gems, ResourceManager.GetMissingResources(price));
		StandIn.Run(1f);
		// Texts of the CCText components on active objects only, as shown to the player.
		List<string> texts = StandIn.AllGameObjects.SelectMany(g => g.GetComponents<CCText>()).Where(t => t.gameObject.activeInHierarchy).Select(t => t.Text).ToList();
		Assert.Contains("5", texts);
		Assert.Contains(gems.ToString(), texts);

		BootTap(Find("ButtonYes"));
		StandIn.Run(1f);
		Assert.True(bought);
		// The Yes button spent exactly the quoted gem cost.
		Assert.Equal(50 - gems, resources.ResourceAmounts[Resource.Gem]);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		AssertNoExceptions();
	}

	[Fact]
	public void MessagesShowOneAfterAnotherWhileNotPausedAndDropDuplicates()
	{
		StartGame();
		MessageSystem messages = GlobalGameObjects.MessageSystem;
		// Paused first, so both messages queue up instead of showing.
		messages.Pause();
		TextOnlyMessage first = MessageSystem.ShowMessage<TextOnlyMessage>("first");
		// The same text again while "first" is queued gives null: duplicates are dropped.
		Assert.Null(MessageSystem.ShowMessage<TextOnlyMessage>("first"));
		TextOnlyMessage second = MessageSystem.ShowMessage<TextOnlyMessage>("second");
		StandIn.Run(3f);
		// While paused, three seconds pass and nothing is shown.
		Assert.False(first.gameObject.activeSelf);

		messages.Unpause();
		StandIn.Run(0.5f);
		// After unpausing, the first message shows and the second waits behind it.
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);
		StandIn.Run(3f);
		// Unity's overloaded == is true for a destroyed object, so this checks that the first
		// message was destroyed.
		Assert.True(first == null);
		Assert.True(second != null && second.gameObject.activeSelf);
		AssertNoExceptions();
	}

	[Fact]
	public void ExperiencePastTheThresholdRaisesTheLevelAndShowsTheLevelUpMessage()
	{
		StartGame();
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		// 19 stays at level 1 and 25 gives level 2 with 5 left, so the asserts pin the first
		// threshold at 20 (25 - 20 = 5).
		stats.Experience = 19;
		StandIn.Run(0.5f);
		Assert.Equal(1, stats.Level);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<LevelUpMessage>());

		stats.Experience = 25;
		StandIn.Run(0.5f);
		Assert.Equal(2, stats.Level);
		Assert.Equal(5, stats.Experience);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelUpMessage>());
		AssertNoExceptions();
	}

	[Fact]
	public void SettingsSlidersSetTheVolumes()
	{
		StartGame();
		// what the pause button's OpenSettingsMenu(false, false) asks the queue for
		PopupQueue.CreatePopup<PopupSettings>(new PopupQueue.PopupSettingsParameters { Headline = "T_SETTINGS_TITLE", Target = Find("PauseButton"), ShouldPause = true, AddBackgroundPlane = true,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide, ShopVisibility = PopupQueue.Visibility.kHide });
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupSettings>());

		Renderer track = Find("MusicSlider").transform.Find("Track").GetComponent<Renderer>();
		// A point a quarter of the way along the music track, turned into screen space with the UI
		// camera.
		Vector3 at = GlobalGameObjects.UICamera.WorldToScreenPoint(new Vector3(Mathf.Lerp(track.bounds.min.x, track.bounds.max.x, 0.25f), track.bounds.center.y, track.bounds.center.z));
		Boot.Tap(new Vector2(at.x, at.y));
		// The tap at 25% should give a volume of about 0.25; the range allows for the slider's end
		// margins.
		Assert.InRange(Config.musicVolume, 0.2f, 0.3f);
		AssertNoExceptions();
	}

	[Fact]
	public void ResourceBarShowsAChangedAmountAndHidesAgain()
	{
		StartGame();
		ResourceDisplay display = GlobalGameObjects.ResourceDisplay;
		// Five seconds let the resource bar hide after the start.
		StandIn.Run(5f);
		Assert.False(display.IsVisible());
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wool, 3, true);
		StandIn.Run(1f);
		Assert.True(display.IsVisible());
		// With no further change, eight seconds are enough for the bar to hide again.
		StandIn.Run(8f);
		Assert.False(display.IsVisible());
		AssertNoExceptions();
	}

	[Fact]
	public void OpeningHidesTheHudPartsItsParametersSayAndATapOutsideClosesIt()
	{
		StartGame();
		StandIn.Run(5f);
		// Hiding moves the XP bar, so its position is what shows whether it is hidden.
		Vector3 xpBar = GlobalGameObjects.ExperienceDisplay.transform.position;
		Assert.False(GlobalGameObjects.ResourceDisplay.IsVisible());
		bool cancelled = false;
		PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SKIP_CHALLENGE", CallbackCancel = () => cancelled = true,
			XpBarVisibility = PopupQueue.Visibility.kHide, ShopVisibility = PopupQueue.Visibility.kHide, ResourceDisplayVisibility = PopupQueue.Visibility.kOpen });
		StandIn.Run(2f);
		Assert.NotEqual(xpBar, GlobalGameObjects.ExperienceDisplay.transform.position);
		Assert.True(GlobalGameObjects.ShopHud.IsShopMovedOutOfScreen());
		Assert.True(GlobalGameObjects.ResourceDisplay.IsVisible());

		// A tap near the bottom-left corner, 5% in from each edge, falls outside the popup.
		Boot.Tap(new Vector2(Screen.width * 0.05f, Screen.height * 0.05f));
		StandIn.Run(2f);
		Assert.True(cancelled);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		// The XP bar is back where it was once the popup has closed.
		Assert.Equal(xpBar, GlobalGameObjects.ExperienceDisplay.transform.position);
		AssertNoExceptions();
	}

	[Fact]
	public void PricePopupShowsThePriceAndYesRunsTheConfirmThatPays()
	{
		StartGame();
		// 8 wood against a price of 5 should leave 3.
		GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood] = 8;
		// as the stove asks for its rebuild: the confirm pays the price
		PopupQueue.CreatePopup<PopupYesNoPrice>(new PopupQueue.PopupYesNoPriceParameters { Title = "T_POPUP_PILE_UP_STOVE",
			Prices = new[] { new ShopItem.CurrencyPrices(Resource.Wood, 5) }, ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
			CallbackConfirm = () => GlobalGameObjects.ResourceManager.UseResource(Resource.Wood, 5, true) });
		StandIn.Run(1f);
		Assert.Equal("5", Find("Price_Wood").GetComponentInChildren<CCText>().Text);
		BootTap(Find("ButtonYes"));
		StandIn.Run(1f);
		Assert.Equal(3, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		AssertNoExceptions();
	}

	// ---- helpers ----

	private void AssertNoExceptions()
	{
		// Fails on any logged error or exception and lists their messages in the failure.
		Assert.Empty(Log.Where(l => l.Key == LogType.Exception || l.Key == LogType.Error).Select(l => l.Value));
	}

	/// <summary>
	/// Filters objects active in the hierarchy before taking their components, so hidden texts are
	/// left out.
	/// </summary>
	private static List<string> ActiveTexts()
	{
		return StandIn.AllGameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<CCText>()).Select(t => t.Text).ToList();
	}

	/// <summary>
	/// Inactive objects are skipped, so a hidden object gives null; with several of the same name,
	/// the first in AllGameObjects wins.
	/// </summary>
	private static GameObject Find(string name)
	{
		return StandIn.AllGameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

}
