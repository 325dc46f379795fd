// Tests of the goals area: challenges, gem quests, tutorials, unlock rules.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class GoalTests : GameTest
{
	/// <summary>A challenge record as the save game holds it (Challenge.SaveToString's order).</summary>
	private static string Record(string type, int current, int target, int reward, int xp)
	{
		return string.Join("; ", type, current, 1, target, reward, xp, "null", SaveGameValueSerializer.ToSaveGameValue(Vector3.up),
			"PlaceHolder", 0, SaveGameValueSerializer.ToSaveGameValue(DateTime.Now));
	}

	/// <summary>The whole game from its first scene into the Game state; a debug build has the tester menu.</summary>
	internal static void StartGame(bool debugBuild = false)
	{
		StandIn.DebugBuild = debugBuild;
		Boot.Start();
		Boot.TapToGame();
	}

	/// <summary>From the running debug build, past every lesson as a tester does it: the tester menu's Skip Tutorial.</summary>
	internal static void SkipTutorialInTheTesterMenu()
	{
		foreach (string button in new[] { "PauseButton", "button_cheats", "Button_Skip Tutorial", "Button_Close" })
		{
			Boot.Tap(Boot.ScreenPoint(StandIn.AllGameObjects.First(g => g.name == button && g.activeInHierarchy && g.GetComponent<Collider>() != null)));
			StandIn.Run(1f);
		}
		StandIn.DebugBuild = false;
	}

	/// <summary>Waits for the countdown's "!" on a sheep (at most its longest countdown) and taps that sheep, as a user
	/// takes up the offer; answers its handler.</summary>
	private static SheepChallengeHandler TapMarkedSheep()
	{
		SheepChallengeHandler marked = null;
		Assert.True(Boot.RunUntil(() => (marked = UnityEngine.Object.FindObjectsOfType<SheepChallengeHandler>().FirstOrDefault(s => s.hasChallenge)) != null, 600f));
		Boot.Tap(Camera.main.WorldToScreenPoint(marked.GetComponentInChildren<Collider>().bounds.center));
		StandIn.Run(1f);
		return marked;
	}

	[Fact]
	public void AfterTheTesterMenusSkipTutorialTheCountdownMarksASheepWhoseTapOffersAChallenge()
	{
		StartGame(true);
		SkipTutorialInTheTesterMenu();
		SheepChallengeHandler marked = TapMarkedSheep();
		Assert.False(marked.hasChallenge);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupChallengeBase>()); // a gem quest while its window is open
	}

	[Fact]
	public void TheOfferSkipsARecentTypeAndTakesItsTargetAndExperienceFromTheLevel()
	{
		StartGame(true);
		SkipTutorialInTheTesterMenu();
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		Assert.True(Boot.RunUntil(() => UnityEngine.Object.FindObjectsOfType<SheepChallengeHandler>().Any(s => s.hasChallenge), 10f));
		// as a saved game holds it: level 3, the gem quest window past, all types but two running, and of the two collecting wool offered last
		GlobalGameObjects.PlayerStats.Level = 3;
		challenges.gemQuestEndTimes = new[] { DateTime.Now.AddSeconds(-1), challenges.gemQuestEndTimes[1] };
		challenges.saveCurrentChallenges = string.Join("||", typeof(Challenge).Assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(Challenge)) && !t.IsAbstract && t != typeof(ChallengeSheepEat) && t != typeof(ChallengeCollectWool))
			.Select(t => Record(t.Name, 0, 1, 1, 3)));
		challenges.saveSortedChallenges = "ChallengeCollectWool";

		TapMarkedSheep();
		Assert.Null(challenges.GetChallenge(typeof(ChallengeCollectWool)));
		Challenge eat = challenges.GetChallenge(typeof(ChallengeSheepEat));
		Assert.Equal(3, eat.targetAmount); // the level, up to 10
		Assert.Equal(3 * eat.rewardAmount, eat.experience);
	}

	[Fact]
	public void ProgressSolvesALoadedChallengeAndPaysItsReward()
	{
		StartGame();
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		challenges.saveCurrentChallenges = Record("ChallengeSheepEat", 0, 2, 4, 12) + "||" + Record("ChallengeCollectWool", 0, 1, 3, 9);
		int stars = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];
		int wool = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];

		challenges.OnChallengeProgress<ChallengeSheepEat>(); // as a sheep's meal and collected wool report it
		StandIn.Step(0.02f);
		Challenge eat = challenges.GetChallenge(typeof(ChallengeSheepEat));
		Assert.Equal(1, eat.currentAmount);
		challenges.OnChallengeProgress<ChallengeSheepEat>();
		challenges.OnChallengeProgress<ChallengeCollectWool>();
		StandIn.Step(0.02f);

		Assert.Null(challenges.GetChallenge(typeof(ChallengeSheepEat)));
		Assert.Null(challenges.GetChallenge(typeof(ChallengeCollectWool)));
		Assert.Equal(stars + 4, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
		Assert.Equal(wool + 3, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool]);
	}

	[Fact]
	public void RequirementRulesDecideTheLockAndItsMessage()
	{
		StartGame();
		Requirement[] campfire = Requirement.GetRequirements(ItemEnum.ItemCampFire);
		Assert.Contains(campfire, r => r is TutorialRequirement);
		Assert.False(campfire.First(r => r is TutorialRequirement).IsFulfilled());

		LevelRequirement water = (LevelRequirement)Requirement.GetRequirements(ItemEnum.ItemWater).Single(r => r is LevelRequirement);
		Assert.False(water.IsFulfilled());
		Assert.Equal(galrerel.Language.GetStringWithParams("T_ITEM_UNLOCK_BY_LEVEL", "number", "3"), water.GetUnlockMessage());
		GlobalGameObjects.PlayerStats.Level = 3;
		Assert.True(water.IsFulfilled());
		Assert.Empty(Requirement.GetRequirements(ItemEnum.PlaceHolder));
		Assert.Equal(galrerel.Language.GetStringWithParams("T_SCENARIO_LOCKED", "number", "4"), LevelRequirement.GetLevelRequirement(Environments.kWinter).GetEnvironmentUnlockMessage());
	}

	[Fact]
	public void TheSchedulerStartsTheFirstTutorialOnTheHungriestSheep()
	{
		StartGame();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		Assert.Equal(Tutorial.TutorialState.kStateHighlight, tutorials.GetTutorialState<TutorialFeedSheep>());
		Assert.True(tutorials.IsTutorialTarget(GlobalGameObjects.FlockManager.mSheeps[0].gameObject));
	}

	[Fact]
	public void SkippingAllTutorialsMarksEveryOneDoneAndUnlocksTheirItems()
	{
		StartGame(true);
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		GameObject sheep = GlobalGameObjects.FlockManager.mSheeps[0].gameObject;
		Assert.True(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemHerbSeedling).isLocked);

		SkipTutorialInTheTesterMenu();
		Assert.All(tutorials.tutorialStates.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries), t => Assert.EndsWith(",kStateDone", t));
		Assert.False(tutorials.IsTutorialTarget(sheep));
		Assert.False(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemHerbSeedling).isLocked);
		Assert.True(GlobalGameObjects.ChallengeController.allowGemQuests);
	}

	/// <summary>In the running game past the lessons, the gem quest window past (as a save holds it): taps the next
	/// marked sheep and these buttons of the challenge it offers; answers the challenge.</summary>
	private static Challenge OfferAndTap(params string[] buttons)
	{
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		challenges.gemQuestEndTimes = new[] { DateTime.Now.AddSeconds(-1), challenges.gemQuestEndTimes[1] };
		TapMarkedSheep();
		Challenge offered = challenges.GetComponents<Challenge>().Last();
		foreach (string button in buttons) Boot.TapButton(button);
		return offered;
	}

	[Fact]
	public void TheChallengePopupsConfirmStartsItWithABalloonAndItsSkipDropsIt()
	{
		StartGame(true);
		SkipTutorialInTheTesterMenu(); // past the lessons, the countdown to the next "!" runs
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		Func<bool> marked = () => UnityEngine.Object.FindObjectsOfType<SheepChallengeHandler>().Any(s => s.hasChallenge);
		Challenge offered = OfferAndTap("ButtonRemove", "ButtonYes");
		Assert.Null(challenges.GetChallenge(offered.GetType()));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChallengeBalloon>());
		Assert.False(marked()); // the next "!" comes after its countdown, not at once

		offered = OfferAndTap("ButtonConfirm");
		Assert.NotNull(challenges.GetChallenge(offered.GetType()));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeBalloon>());
		Assert.False(marked());
	}

	/// <summary>The player leaves the app, which saves it going to the background, and starts it again, which loads the save.</summary>
	internal static void LeaveAndStartAgain()
	{
		StandIn.Pause(true);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.Reset();
		Boot.Start();
	}

	[Fact]
	public void ActiveChallengesTheirCountsAndTheCountdownComeBackAfterALoad()
	{
		StartGame(true);
		SkipTutorialInTheTesterMenu();
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		GlobalGameObjects.PlayerStats.Level = 3; // most types then count to more than one
		Challenge offered = OfferAndTap("ButtonConfirm");
		Type type = offered.GetType();
		challenges.OnChallengeProgress(type, offered.targetAmount - 1); // one short of its target, as its play reports it
		challenges.timeToNextChallenge = 77f;
		int target = offered.targetAmount, count = offered.currentAmount;
		Assert.Equal((float)count / target, UnityEngine.Object.FindObjectOfType<ChallengeBalloon>().progress, 3); // the count on the balloon
		Vector3 place = UnityEngine.Object.FindObjectOfType<ChallengeBalloon>().transform.position;

		LeaveAndStartAgain();
		challenges = GlobalGameObjects.ChallengeController;
		Challenge back = challenges.GetChallenge(type);
		Assert.Equal(count, back.currentAmount);
		Assert.Equal(target, back.targetAmount);
		Assert.InRange(challenges.timeToNextChallenge, 60f, 77f);
		Assert.True(Vector3.Distance(place, Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeBalloon>()).transform.position) < 0.1f);
		Assert.StartsWith(type.Name + "; " + count, challenges.saveCurrentChallenges); // the balloon registered again, so a next save keeps it
	}

	/// <summary>A player who skipped all tutorials (which allows gem quests) comes back to the game:
	/// a gem quest is offered in its window on the way into the Game state.</summary>
	private static void SkipAllAndComeBack()
	{
		StartGame(true);
		SkipTutorialInTheTesterMenu();
		LeaveAndStartAgain();
		try { Boot.TapToGame(); } catch (TimeoutException) { } // the gem quest popup stays: Boot taps no ButtonConfirm
		Assert.Equal(StateHandler.State.Game, Boot.State);
	}

	[Fact]
	public void TutorialStatesComeBackAfterALoad()
	{
		SkipAllAndComeBack();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		Assert.True(tutorials.IsTutorialFinished<TutorialFeedSheep>());
		Assert.True(tutorials.IsTutorialFinished<TutorialCampfire>());
		Assert.False(tutorials.IsTutorialTarget(GlobalGameObjects.FlockManager.mSheeps[0].gameObject)); // a new player's first lesson is not offered again
	}

	[Fact]
	public void AnOfferedGemQuestStartsOnConfirmAndPaysGemsWhenSolved()
	{
		SkipAllAndComeBack();
		GameObject confirm = StandIn.AllGameObjects.FirstOrDefault(g => g.name == "ButtonConfirm" && g.activeInHierarchy);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupGemChallenge>());
		Boot.Tap(Boot.ScreenPoint(confirm));
		StandIn.Run(1f);
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		ChallengeGemBalloon balloon = Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeGemBalloon>());
		Type type = typeof(Challenge).Assembly.GetType(balloon.identifier);
		Challenge gem = challenges.GetChallenge(type);
		Assert.Equal(Challenge.ChallengeType.GemQuest, gem.GetChallengeType());

		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		challenges.OnChallengeProgress(gem.GetType(), gem.targetAmount);
		StandIn.Run(1f);
		Assert.Null(challenges.GetChallenge(type));
		Assert.Equal(gems + gem.rewardAmount, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
	}
}
