// Tests of the lessons that game events start: the long press on a shop item after the level-up,
// and the well, the lightning and the challenge balloon that start their own lessons.
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTestsEvents : GameTest
{
	private static TutorialSystem Tutorials { get { return TutorialSystem.GetInstance(); } }

	private static bool Highlighted<T>(GameObject target) where T : Tutorial
	{
		return Tutorials.GetTutorialState<T>() == Tutorial.TutorialState.kStateHighlight && Tutorials.IsTutorialTarget(target);
	}

	/// <summary>The finger (and mouse) down at a screen point, held there the seconds, moved by the offset in ten frames and lifted.</summary>
	private static void Press(Vector2 at, float seconds, Vector2 offset)
	{
		StandIn.PressMouse(0);
		for (int i = 0; i <= 11; i++)
		{
			Vector2 point = at + offset * Mathf.Clamp01((i - 1) / 10f);
			StandIn.SetMousePosition(point);
			StandIn.FeedTouch(0, point, i == 0 ? TouchPhase.Began : i < 11 ? TouchPhase.Moved : TouchPhase.Ended);
			if (i == 11) StandIn.ReleaseMouse(0);
			StandIn.Run(i == 0 ? StandIn.DefaultFrame + seconds : i < 11 ? StandIn.DefaultFrame : 1f);
		}
	}

	/// <summary>Taps each speech bubble and the sheep under the lesson's arrow (carried into view) until the lesson waits for its task or is done.</summary>
	private static void Read<T>() where T : Tutorial
	{
		Ray middle = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 3f, 0f));
		for (int i = 0; i < 30 && (Tutorials.GetTutorialState<T>() < Tutorial.TutorialState.kStateActive || Object.FindObjectOfType<PopupSpeechbubble>() != null); i++)
		{
			PopupSpeechbubble bubble = Object.FindObjectOfType<PopupSpeechbubble>();
			FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps.FirstOrDefault(s => Highlighted<T>(s.gameObject));
			if (bubble != null)
				Boot.Tap(Boot.ScreenPoint(bubble.GetComponentInChildren<ButtonInputHandler>().gameObject));
			else if (sheep != null)
			{
				sheep.transform.position = middle.GetPoint((sheep.transform.position.y - middle.origin.y) / middle.direction.y);
				Boot.Tap(Camera.main.WorldToScreenPoint(sheep.transform.position));
			}
			StandIn.Run(1f);
		}
	}

	[Fact]
	public void AfterTheShopAndLevelUpLessonsTheChestOpensTheShopAndALongPressOnItsFirstItemFinishesTheLesson()
	{
		TutorialTestsLate.StartWith("TutorialShop", "TutorialLevelUp", "TutorialLongpressItem", "TutorialMergeClouds");
		GameObject chest = GlobalGameObjects.ShopHud.GetChest();
		Assert.True(Boot.RunUntil(() => Highlighted<TutorialShop>(chest), 30f));
		Boot.Tap(Boot.ScreenPoint(chest)); // the shop lesson: the chest opens the shop, a sheep is bought in it
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemBuySheep), new Vector2(700f, 250f)), "Button_Accept");
		Boot.TapButton("ButtonYes"); // no coins yet: paid in gems
		Assert.True(Tutorials.IsTutorialFinished<TutorialShop>());

		Read<TutorialLevelUp>(); // its sheep and speech bubbles
		Assert.True(Tutorials.IsTutorialFinished<TutorialLevelUp>());
		Assert.True(Boot.RunUntil(() => Highlighted<TutorialLongpressItem>(chest), 60f));
		StandIn.Run(2f); // the arrow read
		Boot.Tap(Boot.ScreenPoint(chest)); // the tap under the arrow: the lesson's task opens the shop
		StandIn.Run(2f);
		Assert.True(GlobalGameObjects.ShopHud.IsShopOnScreen());

		// The list is pushed until its first item is in view, which is then held down.
		ShopHudItem first = Object.FindObjectsOfType<ShopHudItem>().Where(t => t.gameObject.activeInHierarchy).OrderByDescending(t => t.transform.position.y).First();
		float y = 0f;
		for (int i = 0; i < 10 && (y = GlobalGameObjects.UICamera.WorldToScreenPoint(first.GetComponentInChildren<SpriteRenderer>().bounds.center).y) < 150f || y > 570f; i++)
			Press(new Vector2(40f, 360f), 0f, new Vector2(0f, Mathf.Clamp(360f - y, -300f, 300f)));
		Press(new Vector2(40f, y), 1f, Vector2.zero);
		Assert.True(Tutorials.IsTutorialFinished<TutorialLongpressItem>());
	}

	[Fact]
	public void AWellPlacedFromTheShopStartsTheWellLessonOnItAndATapOnTheWellFinishesIt()
	{
		Boot.Start();
		Boot.TapToGame();
		ShopItem well = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemWell);
		well.Unlock();
		foreach (ShopItem.CurrencyPrices price in well.itemPrice) GlobalGameObjects.ResourceManager.AddResource(price.resource, price.amount, false);
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(well, new Vector2(700f, 250f)), "Button_Accept");
		StandIn.Run(1f);
		GameObject placed = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropWell).Single();
		Assert.True(Highlighted<TutorialWell>(placed));
		Boot.Tap(Camera.main.WorldToScreenPoint(placed.GetComponent<Collider>().bounds.center)); // the well under the arrow
		Assert.True(Tutorials.IsTutorialFinished<TutorialWell>());
	}

	[Fact]
	public void AThunderCloudsFirstStrikeStartsTheLightningLessonWhichEndsWithoutATap()
	{
		GameObject sheep = TutorialTestsLate.StartWith(null, "TutorialLightning");
		Vector3 above = sheep.transform.position;
		GlobalGameObjects.CloudMaster.CreateCloud(new Vector3(above.x, GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(above.z), above.z), Cloud.CloudSizeController.THUNDER_CLOUD_SIZE);
		Assert.True(Boot.RunUntil(() => Tutorials.IsTutorialFinished<TutorialLightning>(), 30f)); // its strike shows it under the cloud, and nothing is tapped
	}

	[Fact]
	public void TheBalloonOfTheFirstChallengeStartsTheBalloonLessonAndATapOnItFinishesIt()
	{
		TutorialTestsLate.StartWith("TutorialPlay", "TutorialReadBalloon");
		Read<TutorialPlay>();
		Boot.TapButton("ButtonConfirm"); // the challenge taken: its balloon goes up
		GameObject balloon = Object.FindObjectsOfType<ChallengeBalloon>().Single().gameObject;
		Assert.True(Highlighted<TutorialReadBalloon>(balloon));
		StandIn.Run(2f);
		Boot.Tap(Camera.main.WorldToScreenPoint(balloon.GetComponentInChildren<Collider>().bounds.center));
		Assert.True(Tutorials.IsTutorialFinished<TutorialReadBalloon>());
	}
}
