// Tests of the goals area: challenges, gem quests, tutorials, unlock rules.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public partial class GoalTests : GameTest
{
	private ChallengeController mChallenges;

	/// <summary>The managers the challenge and tutorial machinery works with, as the Pasture scene
	/// holds them (saved managers under GlobalManager), plus the balloon prefabs the pool loads.</summary>
	private void BuildPasture()
	{
		GlobalGameObjects.ResetAllGameObjects();
		galrerel.Language.Load("Localization");
		if (ObjectPool.isInitialized) ObjectPool.GetInstance().Reset();
		GameObject balloon = StandIn.CreatePrefab("Challenge_Balloon_01");
		balloon.AddComponent<SaveGameObjectPoolGlobal>();
		balloon.AddComponent<ChallengeBalloon>();
		StandIn.AddAsset("Prefabs/Balloons/Challenge_Balloon_01", balloon);
		GameObject shop = StandIn.CreatePrefab("prefabShopItemHolder");
		shop.AddComponent<ShopItemHolder>().categoryIcons = new System.Collections.Generic.List<ShopItemHolder.CategoryIcon>();
		StandIn.AddAsset("Prefabs/prefabShopItemHolder", shop);
		StandIn.Compose(() =>
		{
			GameObject game = new GameObject("Game");
			game.AddComponent<StateHandler>();
			game.AddComponent<MessageSystem>();
			game.AddComponent<FlockManager>();
			game.AddComponent<CheckmarkController>();
			game.AddComponent<EasterEggManager>();
			new GameObject("ExperienceDisplay").AddComponent<ExperienceDisplay>();
			game.AddComponent<MainMenuController>();
			Transform managers = new GameObject("GlobalManager").AddComponent<GlobalManager>().transform;
			Manager<PlayerStats>(managers).MaxLevel = 50;
			Manager<ResourceManager>(managers);
			EnvironmentsManager environments = Manager<EnvironmentsManager>(managers);
			environments.startEnvironment = Environments.kFarm;
			environments.environments = new[] { new EnvironmentData("kFarm") { environmentType = Environments.kFarm, unlockedFromStart = true,
				skyGradientTop = new Gradient(), skyGradientBottom = new Gradient() } };
			Manager<StatisticsManager>(managers);
			Manager<AchievementManager>(managers);
			Manager<NotificationController>(managers);
			Manager<LeaderboardManager>(managers);
			Manager<TutorialSystem>(managers).gameObject.AddComponent<TutorialDisplay>();
			mChallenges = Manager<ChallengeController>(managers);
			mChallenges.Rewards = new[] { new ChallengeController.ChallengeRewardType { typeName = "ChallengeCollectWool", resource = Resource.Wool } };
			mChallenges.ChallengeIcons = typeof(Challenge).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Challenge)))
				.Select(t => new ChallengeController.ChallengeIcon { TypeName = t.Name, Icon = Resources.Load<Sprite>("Art/" + t.Name) }).ToArray();
		});
		ObjectPool.GetInstance().Initialize(true);
		StandIn.Step(0.02f);
	}

	private static T Manager<T>(Transform parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent;
		go.AddComponent<SaveGameObjectManager>();
		return go.AddComponent<T>();
	}

	/// <summary>A challenge record as the save game holds it (Challenge.SaveToString's order).</summary>
	private static string Record(string type, int current, int target, int reward, int xp, DateTime? activated = null)
	{
		return string.Join("; ", type, current, 1, target, reward, xp, "null", SaveGameValueSerializer.ToSaveGameValue(Vector3.up),
			"PlaceHolder", 0, SaveGameValueSerializer.ToSaveGameValue(activated ?? DateTime.Now));
	}

	/// <summary>The whole game from its first scene into the Game state.</summary>
	private static void StartGame()
	{
		Boot.Start();
		Boot.TapToGame();
	}

	[Fact]
	public void AfterTheTesterMenusSkipTutorialTheCountdownMarksASheepWhoseTapOffersAChallenge()
	{
		StandIn.DebugBuild = true; // the tester menu
		try
		{
			StartGame();
			foreach (string button in new[] { "PauseButton", "button_cheats", "Button_Skip Tutorial", "Button_Close" })
			{
				Boot.Tap(Boot.ScreenPoint(StandIn.AllGameObjects.First(g => g.name == button && g.activeInHierarchy && g.GetComponent<Collider>() != null)));
				StandIn.Run(1f);
			}
		}
		finally { StandIn.DebugBuild = false; }
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps[0];
		SheepChallengeHandler marked = sheep.GetComponent<SheepChallengeHandler>();
		Assert.True(Boot.RunUntil(() => marked.hasChallenge, 10f));

		Boot.Tap(Camera.main.WorldToScreenPoint(sheep.GetComponentInChildren<Collider>().bounds.center));
		StandIn.Run(1f);
		Assert.False(marked.hasChallenge);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupChallengeBase>()); // a gem quest while its window is open
	}

	[Fact]
	public void TheOfferSkipsARecentTypeAndTakesItsTargetAndExperienceFromTheLevel()
	{
		BuildPasture();
		GlobalGameObjects.PlayerStats.Level = 3;
		// all types but two are running, and of the two collecting wool was offered last
		mChallenges.saveCurrentChallenges = string.Join("||", typeof(Challenge).Assembly.GetTypes()
			.Where(t => t.IsSubclassOf(typeof(Challenge)) && !t.IsAbstract && t != typeof(ChallengeSheepEat) && t != typeof(ChallengeCollectWool))
			.Select(t => Record(t.Name, 0, 1, 1, 3)));
		mChallenges.saveSortedChallenges = "ChallengeCollectWool";

		mChallenges.ActivateChallengeForSheep(new GameObject("Sheep"));
		Assert.Null(mChallenges.GetChallenge(typeof(ChallengeCollectWool)));
		Challenge eat = mChallenges.GetChallenge(typeof(ChallengeSheepEat));
		Assert.Equal(3, eat.targetAmount); // the level, up to 10
		Assert.Equal(3 * eat.rewardAmount, eat.experience);
	}

	[Fact]
	public void ProgressSolvesALoadedChallengeAndPaysItsReward()
	{
		BuildPasture();
		mChallenges.saveCurrentChallenges = Record("ChallengeSheepEat", 0, 2, 4, 12) + "||" + Record("ChallengeCollectWool", 0, 1, 3, 9);
		int stars = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars];
		int wool = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool];

		mChallenges.OnChallengeProgress<ChallengeSheepEat>();
		StandIn.Step(0.02f);
		Challenge eat = mChallenges.GetChallenge(typeof(ChallengeSheepEat));
		Assert.Equal(1, eat.currentAmount);
		mChallenges.OnChallengeProgress<ChallengeSheepEat>();
		mChallenges.OnChallengeProgress<ChallengeCollectWool>();
		StandIn.Step(0.02f);

		Assert.Null(mChallenges.GetChallenge(typeof(ChallengeSheepEat)));
		Assert.Null(mChallenges.GetChallenge(typeof(ChallengeCollectWool)));
		Assert.Equal(stars + 4, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
		Assert.Equal(wool + 3, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool]);
	}

	[Fact]
	public void RequirementRulesDecideTheLockAndItsMessage()
	{
		BuildPasture();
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
		StartGame();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		GameObject sheep = GlobalGameObjects.FlockManager.mSheeps[0].gameObject;
		Assert.True(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemHerbSeedling).isLocked);

		tutorials.SkipTutorial();
		StandIn.Run(1f);
		Assert.All(tutorials.tutorialStates.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries), t => Assert.EndsWith(",kStateDone", t));
		Assert.False(tutorials.IsTutorialTarget(sheep));
		Assert.False(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemHerbSeedling).isLocked);
		Assert.True(GlobalGameObjects.ChallengeController.allowGemQuests);
	}

	/// <summary>In the running game, offers a sheep a challenge and taps these popup buttons one after another.</summary>
	private static Challenge OfferAndTap(params string[] buttons)
	{
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps[0];
		Challenge challenge = GlobalGameObjects.ChallengeController.StartChallenge(typeof(ChallengeSheepEat), sheep.gameObject);
		foreach (string button in buttons)
		{
			Func<GameObject> find = () => StandIn.AllGameObjects.FirstOrDefault(g => g.name == button && g.activeInHierarchy && g.GetComponent<Collider>() != null);
			Assert.True(Boot.RunUntil(() => find() != null, 10f));
			StandIn.Run(1f);
			Boot.Tap(Boot.ScreenPoint(find()));
			StandIn.Run(1f);
		}
		return challenge;
	}

	[Fact]
	public void TheChallengePopupsConfirmStartsItWithABalloonAndItsSkipDropsIt()
	{
		StartGame();
		TutorialSystem.GetInstance().SkipTutorial(); // past the lessons, the countdown to the next "!" runs
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		Func<bool> marked = () => UnityEngine.Object.FindObjectsOfType<SheepChallengeHandler>().Any(s => s.hasChallenge);
		OfferAndTap("ButtonRemove", "ButtonYes");
		Assert.Null(challenges.GetChallenge(typeof(ChallengeSheepEat)));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChallengeBalloon>());
		Assert.False(marked()); // the next "!" comes after its countdown, not at once

		OfferAndTap("ButtonConfirm");
		Assert.NotNull(challenges.GetChallenge(typeof(ChallengeSheepEat)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeBalloon>());
		Assert.False(marked());
	}

	[Fact]
	public void ActiveChallengesTheirCountsAndTheCountdownComeBackAfterALoad()
	{
		StartGame();
		ChallengeController challenges = GlobalGameObjects.ChallengeController;
		GlobalGameObjects.PlayerStats.Level = 3; // a target of more than one
		Challenge eat = OfferAndTap("ButtonConfirm");
		challenges.OnChallengeProgress<ChallengeSheepEat>();
		challenges.timeToNextChallenge = 77f;
		int target = eat.targetAmount;
		Assert.Equal(1f / target, UnityEngine.Object.FindObjectOfType<ChallengeBalloon>().progress, 3); // the count on the balloon
		Vector3 place = UnityEngine.Object.FindObjectOfType<ChallengeBalloon>().transform.position;
		GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kTriggeredByUser, true);

		StandIn.Reset(); // a new start of the game, which loads the save
		Boot.Start();
		challenges = GlobalGameObjects.ChallengeController;
		Challenge back = challenges.GetChallenge(typeof(ChallengeSheepEat));
		Assert.Equal(1, back.currentAmount);
		Assert.Equal(target, back.targetAmount);
		Assert.InRange(challenges.timeToNextChallenge, 60f, 77f);
		Assert.True(Vector3.Distance(place, Assert.Single(UnityEngine.Object.FindObjectsOfType<ChallengeBalloon>()).transform.position) < 0.1f);
		Assert.StartsWith("ChallengeSheepEat; 1", challenges.saveCurrentChallenges); // the balloon registered again, so a next save keeps it
	}

	/// <summary>A player who skipped all tutorials (which allows gem quests) comes back to the game:
	/// a gem quest is offered in its window on the way into the Game state.</summary>
	private static void SkipAllAndComeBack()
	{
		StartGame();
		TutorialSystem.GetInstance().SkipTutorial();
		StandIn.Run(1f);
		GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kTriggeredByUser, true);
		StandIn.Reset(); // a new start of the game, which loads the save
		Boot.Start();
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
