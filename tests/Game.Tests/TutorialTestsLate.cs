// Tests of the end of the onboarding chain: the lessons after splitting clouds, up to the night
// that waits for the campfire lesson and the lessons on planting flowers, heart, love, thunder cloud and mushroom after it.
using System;
using System.Linq;
using Cloud;
using UnityEngine;
using Xunit;

public class TutorialTestsLate : GameTest
{
	private static TutorialSystem Tutorials { get { return TutorialSystem.GetInstance(); } }

	/// <summary>Taps the sheep under the lesson's arrow and each speech bubble until the lesson waits for its event or is done.</summary>
	private static void Read<T>(GameObject sheep) where T : Tutorial
	{
		Assert.True(Boot.RunUntil(() => Tutorials.GetTutorialState<T>() == Tutorial.TutorialState.kStateHighlight, 30f), typeof(T) + " did not start");
		for (int i = 0; i < 10; i++)
		{
			PopupSpeechbubble bubble = UnityEngine.Object.FindObjectOfType<PopupSpeechbubble>();
			if (bubble != null)
				Boot.Tap(Boot.ScreenPoint(bubble.GetComponentInChildren<ButtonInputHandler>().gameObject));
			else if (Tutorials.GetTutorialState<T>() == Tutorial.TutorialState.kStateHighlight)
			{
				IntoView(sheep);
				TapWorld(sheep);
			}
			else
				break;
			StandIn.Run(1f);
		}
	}

	/// <summary>Puts the object on the ground in view, at that part of the screen's width.</summary>
	private static void IntoView(GameObject go, float across = 0.5f)
	{
		Ray middle = Camera.main.ScreenPointToRay(new Vector3(Screen.width * across, Screen.height / 3f, 0f));
		go.transform.position = middle.GetPoint((go.transform.position.y - middle.origin.y) / middle.direction.y);
	}

	private static void TapWorld(GameObject target)
	{
		Boot.Tap(Camera.main.WorldToScreenPoint(target.GetComponentInChildren<Collider>().bounds.center));
		StandIn.Run(0.5f);
	}

	private static bool Queued<T>() where T : Tutorial
	{
		return Tutorials.tutorialStates.Contains(typeof(T) + ",kStateAvailable,True");
	}

	/// <summary>A player back in the game with every lesson done but these: the first queued (none when null), the others still to come.</summary>
	internal static GameObject StartWith(params string[] late)
	{
		Boot.Start();
		Tutorials.tutorialStates = string.Concat(Tutorials.tutorialStates.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Split(',')[0])
			.Select(t => t + (t == late[0] ? ",kStateAvailable,True" : late.Contains(t) ? ",kStateAvailable,False" : ",kStateDone") + ";\n"));
		Boot.TapToGame();
		return GlobalGameObjects.FlockManager.mSheeps[0].gameObject;
	}

	[Fact]
	public void SplitCloudsLeadsToFlowersTreeCampfireNightAndTheLessonsOnPlantingHeartLoveThunderCloudAndMushroom()
	{
		GameObject sheep = StartWith("TutorialSplitClouds", "TutorialPickFlowers", "TutorialTree", "TutorialCampfire", "TutorialPlantFlowers", "TutorialHeart", "TutorialLove", "TutorialThunderCloud", "TutorialLightning", "TutorialMushroom"); // back after the puddle lessons
		DayController day = GlobalGameObjects.DayController;
		day.timeValue = day.maxTutorialDayTime;
		StandIn.Run(1f);
		Assert.Equal(day.maxTutorialDayTime, day.timeValue); // the day is held before the campfire lesson

		Read<TutorialSplitClouds>(sheep);
		Assert.True(Tutorials.IsTutorialFinished<TutorialSplitClouds>());
		Assert.True(Queued<TutorialPickFlowers>());

		// Flowers: the flower the lesson points at is tapped until its petals are collected.
		Read<TutorialPickFlowers>(sheep);
		ItemSpawner flower = Enumerable.Range(0, 4).Select(Tutorials.GetTutorialDisplay().GetHighlight).First(h => h != null && h.target.GetComponentInChildren<ItemSpawner>() != null).target.GetComponentInChildren<ItemSpawner>();
		IntoView(flower.gameObject, 0.25f);
		for (int i = 0; i < 5 && !Tutorials.IsTutorialFinished<TutorialPickFlowers>(); i++)
			TapWorld(flower.gameObject);
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialPickFlowers>(), 10f));
		Assert.True(Queued<TutorialTree>()); // rate-me, queued too, was answered before

		Read<TutorialTree>(sheep);
		Read<TutorialCampfire>(sheep);
		Assert.True(Tutorials.IsTutorialFinished<TutorialCampfire>());
		StandIn.Run(1f);
		Assert.True(day.timeValue > day.maxTutorialDayTime); // night comes

		// Planting: the lesson's seeds, bought with the picked petals, are dragged out of the shop and planted.
		FlockSheep adult = sheep.GetComponent<FlockSheep>();
		adult.love.value = -70f;
		Assert.Equal(-49f, adult.love.value); // held until then
		Read<TutorialPlantFlowers>(sheep);
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemFlowerSeedling), new Vector2(700f, 250f)), "Button_Accept");
		Assert.True(Tutorials.IsTutorialFinished<TutorialPlantFlowers>());
		GlobalGameObjects.ShopHud.CloseShop();
		int flowers = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower).Count;
		Read<TutorialHeart>(sheep);
		Read<TutorialLove>(sheep);
		Assert.True(Tutorials.IsTutorialFinished<TutorialLove>());
		Assert.True(Queued<TutorialThunderCloud>());

		// A rain cloud, dragged together from two clouds, rains while flowers grow by themselves; an adult's health and love fall freely.
		Vector3 middle = new Vector3(Camera.main.transform.position.x, GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(4f), 4f);
		Vector3 upwind = Vector3.left * 4f * Mathf.Sign(GlobalGameObjects.CloudMaster.windForce); // so that it drifts over the screen
		CloudSizeController cloud = GlobalGameObjects.CloudMaster.CreateCloud(middle + upwind, 8);
		WorldTests.Drag(GlobalGameObjects.CloudMaster.CreateCloud(middle, 8).transform.position, cloud.transform.position);
		Assert.True(cloud.IsRainCloud());
		Assert.True(Boot.RunUntil(() => ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower).Count > flowers, 90f));
		adult.health.value = adult.love.value = -70f;
		Assert.Equal(-70f, adult.health.value);
		Assert.Equal(-70f, adult.love.value);

		// The storm: the rain cloud, most of its 40 s rained by now, brought back; another rain cloud dragged onto it makes the
		// thunder cloud, which, dragged over the lesson's mushroom, strikes it.
		Read<TutorialThunderCloud>(sheep);
		WorldTests.Drag(cloud.transform.position, middle);
		WorldTests.Drag(GlobalGameObjects.CloudMaster.CreateCloud(middle + upwind, CloudSizeController.RAIN_CLOUD_SIZE).transform.position, middle);
		Assert.True(cloud.IsThunderCloud());
		Assert.True(Tutorials.IsTutorialFinished<TutorialThunderCloud>());
		Read<TutorialMushroom>(sheep); // the board's end spawns the mushroom
		GameObject mushroom = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableMushroom).Single();
		mushroom.transform.position = new Vector3(middle.x, GlobalGameObjects.WorldGenerator.GetGroundHeight(middle.x, middle.z), middle.z); // in view, as the player scrolls to it
		WorldTests.Drag(cloud.transform.position, middle);
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialMushroom>(), 15f));
	}

	[Fact]
	public void RainCloudsMergedIntoAThunderCloudFinishItsLessonAndQueueTheMushroom()
	{
		GameObject sheep = StartWith("TutorialThunderCloud", "TutorialMushroom"); // back after the campfire lesson
		Read<TutorialThunderCloud>(sheep);
		float x = Camera.main.transform.position.x, height = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(x);
		GlobalGameObjects.CloudMaster.CreateCloud(new Vector3(x, height, 0f), CloudSizeController.RAIN_CLOUD_SIZE);
		Assert.True(GlobalGameObjects.CloudMaster.CreateCloud(new Vector3(x, height, 0f), CloudSizeController.RAIN_CLOUD_SIZE).TryMerge().IsThunderCloud()); // dropped onto the other
		Assert.True(Tutorials.IsTutorialFinished<TutorialThunderCloud>());
		Assert.True(Queued<TutorialMushroom>());
	}

	[Fact]
	public void LightningStrikingTheLessonsMushroomFinishesItAndOpensGemQuests()
	{
		GameObject sheep = StartWith("TutorialMushroom");
		Read<TutorialMushroom>(sheep); // the board's end spawns the mushroom
		GameObject mushroom = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableMushroom).Single();
		Vector3 above = mushroom.transform.position;
		CloudSizeController cloud = GlobalGameObjects.CloudMaster.CreateCloud(new Vector3(above.x, GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(above.z), above.z), CloudSizeController.THUNDER_CLOUD_SIZE);
		sheep.transform.position = above + Vector3.right * 20f; // out from under the cloud
		Assert.Equal(mushroom, GlobalGameObjects.LightningController.Strike(cloud).gameObject);
		Assert.True(Tutorials.IsTutorialFinished<TutorialMushroom>());
		Assert.True(GlobalGameObjects.ChallengeController.allowGemQuests);
	}

	[Fact]
	public void AFullPastureTurningANewSheepAwayQueuesThePastureLessonWhoseSignsEnlargeItAndFinishIt()
	{
		GameObject sheep = StartWith(null, "TutorialIncreasePasture");
		FlockManager flock = GlobalGameObjects.FlockManager;
		flock.maxSheep = flock.GetSheepCount();
		ItemBuySheep buy = (ItemBuySheep)ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemBuySheep);
		buy.isLocked = false;
		Assert.False(buy.CanBeBought()); // the flock-full message
		Boot.TapButton("ButtonOK");
		Assert.True(Queued<TutorialIncreasePasture>());
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropIncreasePastureSign));

		Read<TutorialIncreasePasture>(sheep);
		StandIn.Run(1f);
		GameObject sign = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropIncreasePastureSign)
			.Single(s => s.GetComponent<PastureIncreaseHandler>().side == PastureLimitter.PastureSide.kSideRight);
		Boot.Tap(Camera.main.WorldToScreenPoint(sign.GetComponent<Collider>().bounds.center));
		Boot.TapButton("ButtonYes");
		StandIn.Run(2f);
		Assert.True(Tutorials.IsTutorialFinished<TutorialIncreasePasture>());
		Assert.True(flock.IsNewSheepAllowed());
	}

	[Fact]
	public void APropPlacedFromTheShopQueuesTheLessonOnMovingItAndMovingItFinishesIt()
	{
		GameObject sheep = StartWith(null, "TutorialMoveObjects");
		ShopTests.TapButton(ShopTests.DragCampfireOutOfTheShop(), "Button_Accept");
		Assert.True(Queued<TutorialMoveObjects>());
		GlobalGameObjects.ShopHud.CloseShop();
		Read<TutorialMoveObjects>(sheep);
		ShopTests.TapButton(ShopTests.MoveAgain(ShopTests.Campfires().Single()), "Button_Accept");
		Assert.True(Tutorials.IsTutorialFinished<TutorialMoveObjects>());
	}

	[Fact]
	public void AFlockThatDiedOutGetsTheLessonWhoseShopOpensWithTheBuySheepTileLit()
	{
		GameObject sheep = StartWith(null, "TutorialMoreSheep");
		FlockSheep only = sheep.GetComponent<FlockSheep>();
		only.ConstrainValues(); // its needs free, the lessons that hold them being done
		only.health.value = -85f; // the flock's only sheep dies
		StandIn.Run(10f);
		Assert.Equal(0, GlobalGameObjects.FlockManager.GetSheepCount());
		GameObject chest = GlobalGameObjects.ShopHud.GetChest();
		Assert.True(Boot.RunUntil(() => Tutorials.GetTutorialState<TutorialMoreSheep>() == Tutorial.TutorialState.kStateHighlight, 30f));
		Assert.True(Tutorials.IsTutorialTarget(chest));
		Boot.Tap(Boot.ScreenPoint(chest)); // the tap under the arrow; the board after it opens the shop on the lesson's item
		StandIn.Run(2f);
		Assert.True(GlobalGameObjects.ShopHud.IsShopOnScreen());
		ShopHudItem lit = Assert.Single(GlobalGameObjects.ShopHud.GetComponentsInChildren<ShopHudItem>(), t => t.IsHighlighted());
		Assert.Equal(ItemEnum.ItemBuySheep, lit.GetShopItem().itemIdentifier);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}
}
