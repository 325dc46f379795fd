// Tests of the goals area against the play-service stand-in (play-service quests, friends' gifts
// and wishes), and of the challenges' expiry.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class GoalTests
{
	/// <summary>The play services start once per process (LibraryDelegate) and sign the player in at the app's start:
	/// this test's player signs in again, as a new start of the app does.</summary>
	private static void SignIn()
	{
		galrerel.SocialGamingManager.Instance.Login();
		// A second of frames lets the sign-in finish before the caller checks for quests or taps
		// anything.
		StandIn.Run(1f);
	}

	[Fact]
	public void AnAcceptedQuestShowsItsBalloonAndSolvingAChallengeSendsItsEvent()
	{
		// The quest is offered before the game starts, so it is waiting when the player signs in;
		// the recorded events are cleared so the final Equal sees only what this test sends.
		string solveAQuest = new SocialQuestManager.SolveAQuestEvent().Identifier;
		AndroidSide.SocialGamingManager.QuestEvents.Clear();
		AndroidSide.SocialGamingManager.OfferQuest("quest-1", "Solve a challenge", solveAQuest, 1);
		StartGame(true);
		SignIn();
		// The balloon's name carries the quest id, so finding it by name shows that this quest got
		// a balloon.
		Assert.True(Boot.RunUntil(() => GameObject.Find("SocialQuestBalloon quest-1") != null, 10f));
		Assert.Contains(SocialQuestManager.AcceptedQuests, q => q.QuestIdentifier == "quest-1");

		SkipTutorialInTheTesterMenu();
		// Skipping the lessons first lets the countdown mark a sheep, whose tap offers the gem
		// quest confirmed next.
		TapMarkedSheep(); // a gem quest while its window is open
		Boot.TapButton("ButtonConfirm");
		// As in OfferAndTap, the newest challenge is the last Challenge component, and progress of
		// its full target solves it in one report.
		Challenge gem = GlobalGameObjects.ChallengeController.GetComponents<Challenge>().Last();
		GlobalGameObjects.ChallengeController.OnChallengeProgress(gem.GetType(), gem.targetAmount); // as its play reports it
		Assert.True(Boot.RunUntil(() => StandIn.AllGameObjects.Any(g => g.GetComponent<QuestSolvedMessage>() != null), 5f));
		Assert.True(Boot.RunUntil(() => AndroidSide.SocialGamingManager.IsQuestClaimed("quest-1"), 10f));
		// One entry only: the event id, a space and the count 1.
		Assert.Equal(new[] { solveAQuest + " 1" }, AndroidSide.SocialGamingManager.QuestEvents);
	}

	/// <summary>The open system dialog whose text holds these words; its id.</summary>
	private static int Dialog(string words)
	{
		// The dialog is found by its text because its id is only known once it is open.
		Assert.True(Boot.RunUntil(() => AndroidSide.Framework.OpenDialogs.Any(d => d.Value.Contains(words)), 10f));
		return AndroidSide.Framework.OpenDialogs.First(d => d.Value.Contains(words)).Key;
	}

	[Fact]
	public void AFriendsGiftAcceptedInItsDialogAddsItsResources()
	{
		StartGame();
		int wool = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];
		int petals = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Petal];
		// The asserts below check that this request carries 3 wool in its second field and 2
		// petals in its fourth; button 0 of the gift dialog accepts it.
		AndroidSide.SocialGamingManager.SendRequestFromFriend("friend-1", "Anna", 0, new Request(0, 3, 0, 2).Bytes);
		AndroidSide.Framework.PressDialogButton(Dialog("Anna sent you a gift"), 0);
		StandIn.Run(1f);
		Assert.Equal(wool + 3, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool]);
		Assert.Equal(petals + 2, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Petal]);
	}

	/// <summary>Taps the gift button and the accept button of the overview's first request.</summary>
	private static void AcceptInTheOverview()
	{
		GameObject giftButton = GameObject.Find("GiftButton");
		// The gift button's collider stays off until it can be pressed, so an earlier tap would
		// hit nothing.
		Assert.True(Boot.RunUntil(() => giftButton.GetComponent<Collider>().enabled, 5f));
		Boot.Tap(Boot.ScreenPoint(giftButton));
		Assert.True(Boot.RunUntil(() => PopupQueue.GetCurrentPopup() is PopupGoogleGiftOverview, 10f));
		// The accept button is picked by its label in the current language, since the name
		// "button" alone can match other objects.
		GameObject accept = StandIn.AllGameObjects.First(g => g.name == "button" && g.GetComponentsInChildren<CCText>().Any(t => t.Text == galrerel.Language.Get("T_GIFT_ACCEPT")));
		StandIn.Run(1f); // the popup settles
		Boot.Tap(Boot.ScreenPoint(accept));
		StandIn.Run(1f);
	}

	[Fact]
	public void TheGiftButtonCountsOpenRequestsAndAWishGrantedInTheOverviewTakesItsResources()
	{
		StartGame();
		GameObject counter = GameObject.Find("GiftButton").transform.Find("Counter").gameObject;
		// Adding 10 wood first lets the player grant a wish for 4.
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, 10, false);
		int wood = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood];
		// Two wishes are sent one by one so the counter can be checked at one open request and
		// then at two.
		AndroidSide.SocialGamingManager.SendRequestFromFriend("friend-1", "Anna", 1, new Request(0, 0, 4, 0).Bytes);
		StandIn.Run(1f);
		Assert.False(counter.activeSelf); // one open request: no count
		AndroidSide.SocialGamingManager.SendRequestFromFriend("friend-2", "Ben", 1, new Request(0, 0, 1, 0).Bytes);
		StandIn.Run(1f);
		Assert.True(counter.activeSelf);
		Assert.Equal("2", counter.GetComponentInChildren<CCText>().Text);

		AcceptInTheOverview();
		// Granting the first wish, 4 wood, takes it away and leaves one request open, so the
		// counter hides again.
		Assert.Equal(wood - 4, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
		Assert.False(counter.activeSelf); // one left
		// the stand-in sent Anna the wood as a gift
		Assert.Contains(Directory.GetFiles(Path.Combine(DataDir, "AndroidSide", "requests")).Select(File.ReadAllLines),
			lines => lines.Contains("type=0") && lines.Contains("recipient=friend-1"));
	}

	[Fact]
	public void AskingFriendsForResourcesSendsAWish()
	{
		StartGame();
		// Tapping the wool display opens the wool shop; its gift tile opens the request popup.
		Boot.Tap(Boot.ScreenPoint(UnityEngine.Object.FindObjectsOfType<ResourceDisplayInputHandler>().First(h => h.resource == Resource.Wool).gameObject));
		StandIn.Run(1f); // the wool shop
		Boot.Tap(Boot.ScreenPoint(StandIn.AllGameObjects.First(g => g.name == "GiftTile" && g.activeInHierarchy)));
		Assert.True(Boot.RunUntil(() => PopupQueue.GetCurrentPopup() is PopupSocialRequest, 10f));
		StandIn.Run(1f); // opened
		// Increase buttons are told apart by their grandparent, the Wool row; "ok" is matched by
		// name alone.
		Action<string> tap = name => Boot.Tap(Boot.ScreenPoint(StandIn.AllGameObjects.First(g => g.name == name && g.activeInHierarchy
			&& (g.transform.parent.parent.name == "Wool" || name == "ok"))));
		tap("increase");
		tap("increase");
		tap("ok");
		StandIn.Run(1f);
		// Two taps on increase ask for 2 wool, so the single request file holds type 1 and the
		// Base64 of Request(0, 2, 0, 0).
		string[] wish = File.ReadAllLines(Assert.Single(Directory.GetFiles(Path.Combine(DataDir, "AndroidSide", "requests"))));
		Assert.Contains("type=1", wish);
		Assert.Contains("data=" + Convert.ToBase64String(new Request(0, 2, 0, 0).Bytes), wish);
	}

	[Fact]
	public void AGemQuestMissedInItsWindowGoes()
	{
		SkipAllAndComeBack();
		Boot.TapButton("ButtonConfirm");
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		Type type = typeof(Challenge).Assembly.GetType(Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeGemBalloon>()).identifier);
		// Setting the first end time a second in the past closes the window; two seconds of frames
		// let the quest and its balloon go.
		challenges.gemQuestEndTimes = new[] { DateTime.Now.AddSeconds(-1), challenges.gemQuestEndTimes[1] };
		StandIn.Run(2f);
		Assert.Null(challenges.GetChallenge(type));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChallengeGemBalloon>());
	}
}
