// Tests of the tutorials in the running game: the onboarding chain, the tutorials started by game
// events, the stuck hint and the rate-me question.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	private static TutorialSystem Tutorials { get { return TutorialSystem.GetInstance(); } }

	private static FlockSheep Sheep { get { return GlobalGameObjects.FlockManager.mSheeps[0]; } }

	private static bool IsState<T>(Tutorial.TutorialState state) where T : Tutorial
	{
		return Tutorials.GetTutorialState<T>() == state;
	}

	/// <summary>A finger's tap (pressed in one frame, released in the next) on a world object where the game camera shows it.</summary>
	private static void TapWorld(GameObject target)
	{
		Boot.Tap(Camera.main.WorldToScreenPoint(target.GetComponentInChildren<Collider>().bounds.center));
	}

	/// <summary>
	/// Waits for the lesson to point at its target, then taps what a player taps: the target under
	/// the arrow and each speech bubble, until the lesson waits for the game event it teaches.
	/// </summary>
	private static void ReadLesson<T>(GameObject target) where T : Tutorial
	{
		Assert.True(Boot.RunUntil(() => IsState<T>(Tutorial.TutorialState.kStateHighlight), 30f), typeof(T) + " did not start");
		Assert.True(Tutorials.IsTutorialTarget(target));
		for (int i = 0; i < 10; i++)
		{
			PopupSpeechbubble bubble = UnityEngine.Object.FindObjectOfType<PopupSpeechbubble>();
			if (bubble != null)
				Boot.Tap(Boot.ScreenPoint(bubble.GetComponentInChildren<ButtonInputHandler>().gameObject));
			else if (IsState<T>(Tutorial.TutorialState.kStateHighlight))
				TapWorld(target);
			else
				break;
			StandIn.Run(1f);
		}
	}

	/// <summary>Drags with the mouse through the world points, a frame a step, then lets go.</summary>
	private static void Drag(Vector3 from, params Vector3[] path)
	{
		StandIn.SetMousePosition(Camera.main.WorldToScreenPoint(from));
		StandIn.PressMouse(0);
		StandIn.Step(0.05f);
		foreach (Vector3 point in path)
		{
			StandIn.SetMousePosition(Camera.main.WorldToScreenPoint(point));
			StandIn.Step(0.05f);
		}
		StandIn.ReleaseMouse(0);
	}

	/// <summary>Lifts the sheep and flings it towards the middle of the pasture.</summary>
	private static void Throw(FlockSheep sheep)
	{
		Vector3 from = sheep.transform.position;
		float toward = -Mathf.Sign(from.x);
		Drag(from, Enumerable.Range(1, 20).Select(i => from + (i <= 15 ? new Vector3(0f, 0.1f * i, 0f) : new Vector3(toward * 0.3f * (i - 15), 1.5f, 0f))).ToArray());
	}

	/// <summary>Carries the sheep slowly to a point on the ground and sets it down there.</summary>
	private static void Carry(FlockSheep sheep, Vector3 to)
	{
		Vector3 from = sheep.transform.position;
		Drag(from, Enumerable.Range(1, 50).Select(i => Vector3.Lerp(from, to, Mathf.Min(1f, i / 40f))).ToArray());
	}

	/// <summary>Carries the sheep to the ground under the middle of the screen, where it can be seen.</summary>
	private static void CarryIntoView(FlockSheep sheep)
	{
		Ray middle = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 3f, 0f));
		Carry(sheep, middle.GetPoint((sheep.transform.position.y - middle.origin.y) / middle.direction.y));
	}

	[Fact]
	public void TheOnboardingChainRunsLessonByLessonOnTheGameEventsTheyTeach()
	{
		Boot.Start();
		Boot.TapToGame();
		FlockSheep sheep = Sheep;

		// Feed: the sheep is carried next to the grass the lesson spawned; it walks to it and eats its fill.
		ReadLesson<TutorialFeedSheep>(sheep.gameObject);
		Assert.True(Tutorials.IsTutorialFinished<TutorialSpeechbubble>()); // started by its first speech bubble, finished by closing it
		TutorialDisplay display = Tutorials.GetTutorialDisplay();
		GameObject grass = Enumerable.Range(0, 4).Select(display.GetHighlight).First(h => h != null && h.target.GetComponent<Consumable>() != null).target;
		Carry(sheep, grass.transform.position + new Vector3(1.2f, 0f, 0f));
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialFeedSheep>(), 30f));
		Assert.Equal(Tutorial.TutorialState.kStateAvailable, Tutorials.GetTutorialState<TutorialTurnSheep>());

		// Turn: taps turn the sheep until its three turns are done.
		ReadLesson<TutorialTurnSheep>(sheep.gameObject);
		for (int i = 0; i < 3 && !Tutorials.IsTutorialFinished<TutorialTurnSheep>(); i++)
		{
			TapWorld(sheep.gameObject);
			StandIn.Run(2f);
		}
		Assert.True(Tutorials.IsTutorialFinished<TutorialTurnSheep>());

		// Throw: the sheep is lifted and flung.
		ReadLesson<TutorialThrowSheep>(sheep.gameObject);
		Throw(sheep);
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialThrowSheep>(), 30f));

		// Roll: its tail is pulled.
		ReadLesson<TutorialRollSheep>(sheep.gameObject);
		CarryIntoView(sheep);
		Assert.True(Boot.RunUntil(() => sheep.GetComponent<SheepStateMachine>().GetCurrentState() is StateIdle, 10f)); // it stands still
		Vector3 tail = sheep.GetComponentInChildren<SheepPartTailCollider>().transform.position;
		Vector3 back = new Vector3(Mathf.Sign(tail.x - sheep.transform.position.x) * 0.12f, 0f, 0f); // away from its head
		Drag(tail, Enumerable.Range(1, 10).Select(i => tail + back * i).ToArray());
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialRollSheep>(), 30f));

		// Disrupt: at its end the sheep gains a happy star, which finishes it; the next lesson points at the star.
		ReadLesson<TutorialDisrupt>(sheep.gameObject);
		CarryIntoView(sheep);
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialDisrupt>(), 30f));
		Assert.True(Boot.RunUntil(() => IsState<TutorialFirstHappyStar>(Tutorial.TutorialState.kStateHighlight), 10f));
		TapWorld(UnityEngine.Object.FindObjectOfType<HappyStarInputHandler>().gameObject); // the star under the arrow is collected
		Assert.True(Tutorials.IsTutorialFinished<TutorialFirstHappyStar>());

		// Play: its task is a challenge the player accepts; throws and rolls of the sheep solve it.
		ReadLesson<TutorialPlay>(sheep.gameObject);
		Boot.TapButton("ButtonConfirm");
		Challenge play = GlobalGameObjects.ChallengeController.GetChallenge(typeof(ChallengeCollectHappystarSingle));
		Assert.Equal(typeof(TutorialPlay), play.tutorialType);
		for (int i = 0; i < 10 && !Tutorials.IsTutorialFinished<TutorialPlay>(); i++)
		{
			Throw(sheep);
			Boot.RunUntil(() => sheep.GetComponent<SheepStateMachine>().GetCurrentState() is StateIdle, 10f);
		}
		Assert.True(Tutorials.IsTutorialFinished<TutorialPlay>());
		StandIn.Run(1f);
		Assert.True(Tutorials.IsTutorialFinished<TutorialReadBalloon>()); // its balloon, never tapped, went with the challenge
		Assert.DoesNotContain(Enumerable.Range(0, 8).Select(display.GetHighlight), h => h != null); // no lesson left pointing

		// Happy stars: the happy sheep's next star is pointed at; collected, it opens the shop lesson on the chest.
		CarryIntoView(sheep);
		Assert.True(Boot.RunUntil(() => IsState<TutorialHappyStars>(Tutorial.TutorialState.kStateHighlight), 60f));
		TapWorld(UnityEngine.Object.FindObjectsOfType<HappyStarInputHandler>().First(s => Tutorials.IsTutorialTarget(s.gameObject)).gameObject);
		Assert.True(Tutorials.IsTutorialFinished<TutorialHappyStars>());
		Assert.True(Boot.RunUntil(() => IsState<TutorialShop>(Tutorial.TutorialState.kStateHighlight), 30f));
		Assert.True(Tutorials.IsTutorialTarget(GlobalGameObjects.ShopHud.GetChest()));
	}

	/// <summary>A grown sheep out of the pool, standing at x.</summary>
	private static FlockSheep NewSheep(float x)
	{
		GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult, 0, false, true,
			new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, 0f), 0f));
		StandIn.Step(0.02f);
		return sheep.GetComponent<FlockSheep>();
	}

	[Fact]
	public void AFreezingOrAPoisonedSheepStartsItsLesson()
	{
		Boot.Start();
		Boot.TapToGame();
		Tutorials.tutorialStates = "TutorialSplitClouds,kStateDone;\nTutorialTree,kStateDone;\n"; // past the lessons that keep needs mild
		FlockSheep cold = NewSheep(-2f), sick = NewSheep(2f);
		cold.heat.value = -70f;
		sick.poison.value = -70f;
		StandIn.Run(1f);
		Assert.Equal(Tutorial.TutorialState.kStateHighlight, Tutorials.GetTutorialState<TutorialHeat>());
		Assert.True(Tutorials.IsTutorialTarget(cold.gameObject));
		Assert.Equal(Tutorial.TutorialState.kStateHighlight, Tutorials.GetTutorialState<TutorialPoison>());
		Assert.True(Tutorials.IsTutorialTarget(sick.gameObject));
	}

	[Fact]
	public void ALongPressOnAShopItemTwoMergedCloudsAndTheirRainFinishTheirLessons()
	{
		TutorialTestsLate.StartWith("TutorialLongpressItem", "TutorialMergeClouds", "TutorialPuddlesSmall", "TutorialPuddlesLarge", "TutorialSplitClouds"); // back after the level-up lesson
		GameObject chest = GlobalGameObjects.ShopHud.GetChest();
		Assert.True(Boot.RunUntil(() => IsState<TutorialLongpressItem>(Tutorial.TutorialState.kStateHighlight), 30f));
		Assert.True(Tutorials.IsTutorialTarget(chest));
		Boot.Tap(Boot.ScreenPoint(chest)); // its task opens the shop
		StandIn.Run(2f);
		ShopHudItem tile = UnityEngine.Object.FindObjectsOfType<ShopHudItem>().First(t => t.gameObject.activeInHierarchy);
		tile.GetComponentInParent<ItemSelectionInputHandler>().ShowItem(tile.GetShopItem().itemIdentifier, false); // scrolled into view
		StandIn.Run(0.5f);
		Vector2 point = new Vector2(40f, GlobalGameObjects.UICamera.WorldToScreenPoint(tile.GetComponentInChildren<SpriteRenderer>().bounds.center).y);
		StandIn.SetMousePosition(point);
		StandIn.FeedTouch(0, point, TouchPhase.Began);
		StandIn.PressMouse(0);
		StandIn.Run(1f);
		StandIn.FeedTouch(0, point, TouchPhase.Ended);
		StandIn.ReleaseMouse(0);
		Assert.True(Tutorials.IsTutorialFinished<TutorialLongpressItem>());

		ReadLesson<TutorialMergeClouds>(Sheep.gameObject);
		float x = Camera.main.transform.position.x, height = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(x);
		Vector3 from = GlobalGameObjects.CloudMaster.CreateCloud(new Vector3(x - 1f, height, 0f), 8).transform.position; // two clouds in view
		Vector3 to = GlobalGameObjects.CloudMaster.CreateCloud(new Vector3(x + 1f, height, 0f), 8).transform.position;
		Drag(from, Enumerable.Range(1, 20).Select(i => Vector3.Lerp(from, to, i / 20f)).ToArray());
		StandIn.Run(1f);
		Assert.True(Tutorials.IsTutorialFinished<TutorialMergeClouds>());

		// The rain cloud's puddles: a fresh one grows grass before the rain makes it big; then one grows big.
		ReadLesson<TutorialPuddlesSmall>(Sheep.gameObject);
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialPuddlesSmall>(), 60f));
		ReadLesson<TutorialPuddlesLarge>(Sheep.gameObject);
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialPuddlesLarge>(), 60f));
		ReadLesson<TutorialSplitClouds>(Sheep.gameObject);
		Assert.True(Tutorials.IsTutorialFinished<TutorialSplitClouds>());
	}

	[Fact]
	public void AStarTappedAtTheStorageLimitStartsItsLesson()
	{
		Boot.Start();
		Boot.TapToGame();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.ResourceAmounts[Resource.HappyStars] = resources.ResourceMax[Resource.HappyStars];
		Ray middle = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
		GameObject star = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar, 0, false, true, middle.GetPoint(6f));
		StandIn.Step(0.1f);
		TapWorld(star);
		Assert.Equal(Tutorial.TutorialState.kStateActive, Tutorials.GetTutorialState<TutorialIncreaseStorage>());
		Assert.True(Tutorials.IsTutorialTarget(GlobalGameObjects.ResourceDisplay.GetResourceDisplay(Resource.HappyStars)));
	}

	[Fact]
	public void ALessonLeftUnsolvedForItsTimeShowsAHintOnASheep()
	{
		TutorialTestsLate.StartWith("TutorialMergeClouds", "TutorialHint"); // a lesson only the player solves (a sheep eats by itself)
		FlockSheep other = NewSheep(0f);
		ReadLesson<TutorialMergeClouds>(Sheep.gameObject); // then left alone
		Assert.Equal(Tutorial.TutorialState.kStateAvailable, Tutorials.GetTutorialState<TutorialHint>());
		StandIn.Run(120f, 0.1f);
		Assert.Equal(Tutorial.TutorialState.kStateHighlight, Tutorials.GetTutorialState<TutorialHint>());
		Assert.True(Tutorials.IsTutorialTarget(other.gameObject));
		TutorialDisplay display = Tutorials.GetTutorialDisplay();
		Assert.Contains(Enumerable.Range(0, 8).Select(display.GetHighlight), h => h != null && h.target == other.gameObject);
		TapWorld(other.gameObject); // the dot gives way to the hint of the stuck lesson
		StandIn.Run(1f);
		PopupSpeechbubble bubble = UnityEngine.Object.FindObjectOfType<PopupSpeechbubble>();
		Assert.Contains(bubble.GetComponentsInChildren<CCText>(), t => t.Text == galrerel.Language.Get("T_HINT_MERGE_CLOUDS"));
	}

	[Fact]
	public void ALessonSavedWhereTheDecimalSeparatorIsACommaResumesWithItsHintTime()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			TutorialTestsLate.StartWith("TutorialMergeClouds");
			ReadLesson<TutorialMergeClouds>(Sheep.gameObject);
			StandIn.Run(2.5f);
			float hintTimer = Lesson<TutorialMergeClouds>().hintTimer;
			Application.Quit();

			NewPlayer();
			Boot.Start();
			Assert.Equal(hintTimer, Lesson<TutorialMergeClouds>().hintTimer, 3);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	private static Tutorial Lesson<T>() where T : Tutorial
	{
		return ((Dictionary<Type, Tutorial>)typeof(TutorialSystem).GetField("mAvailableTutorials",
			System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Tutorials))[typeof(T)];
	}

	/// <summary>A player back in the game after the flower lesson: the rate-me lesson, queued on
	/// load, asks on a sheep without a lesson, and its yes/no popup answers with the button.</summary>
	private static void AskToRate(string button)
	{
		Boot.Start();
		Boot.TapToGame();
		FlockSheep other = NewSheep(0f);
		Tutorials.tutorialStates = "TutorialPickFlowers,kStateDone;\n";
		Tutorials.OnLoad(null);
		ReadLesson<TutorialRateMe>(other.gameObject);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupYesNoText>());
		Boot.TapButton(button);
	}

	[Fact]
	public void RateMeAsksWhenTheDialogIsDueAndAYesFinishesIt()
	{
		AskToRate("ButtonYes");
		Assert.True(Tutorials.IsTutorialFinished<TutorialRateMe>());
		Assert.False(galrerel.DialogManager.Instance.CheckShowDialog(galrerel.DialogManager.RequestType.DIALOG_REQUEST_TYPE_DEFAULT, "RateMeDialog")); // taken up: never again
	}

	[Fact]
	public void RateMeDeclinedComesBackInTheQueue()
	{
		AskToRate("ButtonNo");
		Assert.Equal(Tutorial.TutorialState.kStateAvailable, Tutorials.GetTutorialState<TutorialRateMe>());
		Assert.Contains("TutorialRateMe,kStateAvailable,True", Tutorials.tutorialStates);
	}
}
