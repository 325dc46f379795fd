using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Placing a prop in the running game (issue 7): the campfire dragged out of the shop,
/// accepted or cancelled, and a placed prop moved again.</summary>
public partial class ShopTests
{
	/// <summary>The campfire unlocked (as its tutorial does) and dragged out of the open shop's deco
	/// tiles onto the pasture, its accept and cancel buttons up.</summary>
	internal static PlaceablePropInputHandler DragCampfireOutOfTheShop()
	{
		GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemCampFire).Unlock();
		GlobalGameObjects.ShopHud.OpenShop();
		StandIn.Run(1f);
		CategoryTab deco = Object.FindObjectsOfType<CategoryTab>().First(t => t.category == ShopItem.ShopItemCategory.kDecoObjects && !t.isBackButton);
		Boot.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(deco.transform.position + new Vector3(0f, -0.01f, 0f)));
		StandIn.Run(1f);
		ShopHudItem tile = Object.FindObjectsOfType<ShopHudItem>().Single(t => t.gameObject.activeInHierarchy && t.GetShopItem().itemIdentifier == ItemEnum.ItemCampFire);
		float y = GlobalGameObjects.UICamera.WorldToScreenPoint(tile.GetComponentInChildren<SpriteRenderer>().bounds.center).y;

		Drag(new Vector2(40f, y), new Vector2(700f, 250f));
		return PlaceablePropInputHandler.currentlyPlaced.GetComponent<PlaceablePropInputHandler>();
	}

	internal static void TapButton(PlaceablePropInputHandler prop, string name)
	{
		Boot.Tap(Boot.ScreenPoint(prop.transform.Find(name).gameObject));
		StandIn.Run(1f);
	}

	private static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " expected, " + actual + " found");
	}

	private static int Gems { get { return GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]; } }

	internal static GameObject[] Campfires()
	{
		return ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropCampfire).ToArray();
	}

	[Fact]
	public void ACampfireDraggedOutOfTheShopStandsOnTheGroundAndAcceptPaysKeepsAndSavesIt()
	{
		Boot.Start();
		Boot.TapToGame();
		int gems = Gems;
		PlaceablePropInputHandler prop = DragCampfireOutOfTheShop();
		Vector3 spot = prop.transform.position;
		spot.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spot);
		Assert.Equal(gems, Gems); // nothing paid while it is placed
		Assert.False(GlobalGameObjects.ShopHud.IsShopOnScreen());

		TapButton(prop, "Button_Accept");
		Assert.Equal(gems - 1, Gems);
		GameObject campfire = Campfires().Single();
		Near(spot, campfire.transform.position); // on the ground where it was dropped
		Assert.Null(campfire.GetComponent<PlaceablePropInputHandler>());
		Assert.True(GlobalGameObjects.ShopHud.IsShopOnScreen());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);

		Application.Quit();
		NewPlayer();
		Boot.Start();
		Near(spot, Campfires().Single().transform.position);
	}

	[Fact]
	public void ACancelledCampfireGoesBackAndNothingIsPaid()
	{
		Boot.Start();
		Boot.TapToGame();
		int gems = Gems;
		PlaceablePropInputHandler prop = DragCampfireOutOfTheShop();

		TapButton(prop, "Button_Cancel");
		Assert.Empty(Campfires());
		Assert.Equal(gems, Gems);
		Assert.True(GlobalGameObjects.ShopHud.IsShopOnScreen());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void APlacedCampfireIsMovedAgainCancelReturnsItAndAcceptKeepsTheNewSpot()
	{
		Boot.Start();
		Boot.TapToGame();
		GameObject campfire = Place(ObjectPool.ObjectType.kPropCampfire);
		Vector3 start = campfire.transform.position;
		int gems = Gems;

		PlaceablePropInputHandler prop = MoveAgain(campfire);
		Assert.True(Vector3.Distance(start, campfire.transform.position) > 1f);
		TapButton(prop, "Button_Cancel");
		Near(start, campfire.transform.position);

		prop = MoveAgain(campfire);
		Vector3 moved = campfire.transform.position;
		TapButton(prop, "Button_Accept");
		Near(moved, Campfires().Single().transform.position);
		Near(moved, campfire.GetComponent<PlaceableObject>().Position); // saved there
		Assert.Equal(gems, Gems);
		Assert.Null(campfire.GetComponent<PlaceablePropInputHandler>());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ThePlacedCampfiresDustBinAsksAndYesRemovesItFromThePasture()
	{
		Boot.Start();
		Boot.TapToGame();
		GameObject campfire = Place(ObjectPool.ObjectType.kPropCampfire);

		TapButton(MoveAgain(campfire), "Button_DustBin");
		Assert.Single(Campfires()); // only asked so far
		Boot.TapButton("ButtonYes");
		Assert.Empty(Campfires());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>A placed prop taken up again by a long press on it (TutorialMoveObjects) and dragged on
	/// to another spot: no shop item, nothing to pay.</summary>
	internal static PlaceablePropInputHandler MoveAgain(GameObject placed)
	{
		Drag(Camera.main.WorldToScreenPoint(placed.GetComponent<Collider>().bounds.center), new Vector2(900f, 300f), 1f);
		return placed.GetComponent<PlaceablePropInputHandler>();
	}
}
