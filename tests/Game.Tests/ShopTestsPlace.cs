using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Placing a prop in the running game: the campfire dragged out of the shop,
/// accepted or cancelled, and a placed prop moved again.</summary>
public partial class ShopTests
{
	/// <summary>The campfire unlocked (as its tutorial does), wood for it in store (as felled trees give), and
	/// dragged out of the open shop's deco tiles onto the pasture, its accept and cancel buttons up.</summary>
	internal static PlaceablePropInputHandler DragCampfireOutOfTheShop()
	{
		ShopItem campfire = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemCampFire);
		campfire.Unlock();
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, campfire.itemPrice.Single().amount, false);
		return DragOutOfTheShop(campfire, new Vector2(700f, 250f));
	}

	/// <summary>The item's tile dragged out of the shop onto a screen point as a user does (ShowInTheShop). The prop being
	/// placed, or null where none came out.</summary>
	internal static PlaceablePropInputHandler DragOutOfTheShop(ShopItem item, Vector2 to)
	{
		Drag(ShowInTheShop(item), to);
		return PlaceablePropInputHandler.currentlyPlaced == null ? null : PlaceablePropInputHandler.currentlyPlaced.GetComponent<PlaceablePropInputHandler>();
	}

	/// <summary>The item's tile shown as a user finds it: the shop opened, the item's tab (and subcategory) tapped, its tile scrolled into
	/// view. The screen point in the middle of the drawn tile.</summary>
	private static Vector2 ShowInTheShop(ShopItem item)
	{
		ShopHud shop = GlobalGameObjects.ShopHud;
		if (!shop.shopVisible) shop.OpenShop();
		StandIn.Run(1f);
		ShopItem.ShopItemCategory category = ShopItemCategoryRelations.GetParentCategoryFor(item.category);
		category = category == ShopItem.ShopItemCategory.kNone ? item.category : category;
		if (shop.GetCurrentlyShownCategory() != category)
		{
			CategoryTab tab = Object.FindObjectsOfType<CategoryTab>().First(t => t.category == category && t.gameObject.activeInHierarchy); // in a subcategory, its back tab
			Boot.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(tab.transform.position + new Vector3(0f, -0.01f, 0f)));
			StandIn.Run(1f);
		}
		if (category != item.category && shop.GetCurrentlyShownCategory() != item.category) // its subcategory's tile tapped
		{
			SubCategoryShopItem sub = Object.FindObjectsOfType<SubCategoryShopItem>().Single(t => t.gameObject.activeInHierarchy && t.category == item.category);
			Boot.Tap(Middle(sub));
			StandIn.Run(1f);
		}
		float y = TileY(item);
		return new Vector2(Middle(Tile(item)).x, y);
	}

	internal static ShopHudItem Tile(ShopItem item)
	{
		return Object.FindObjectsOfType<ShopHudItem>().Single(t => t.gameObject.activeInHierarchy && t.GetShopItem() == item);
	}

	/// <summary>The screen height of the middle of the item's drawn tile in the open list, which is dragged until the tile is in view.</summary>
	private static float TileY(ShopItem item)
	{
		Vector2 middle = Vector2.zero;
		for (int i = 0; i < 10; i++)
		{
			middle = Middle(Tile(item));
			if (middle.y > 150f && middle.y < 570f) break;
			float by = Mathf.Clamp(360f - middle.y, -500f, 500f);
			Drag(new Vector2(middle.x, 360f - by / 2f), new Vector2(middle.x, 360f + by / 2f));
		}
		return middle.y;
	}

	/// <summary>The world box around all the sprites drawn of a shop tile.</summary>
	internal static Bounds Drawn(Component tile)
	{
		SpriteRenderer[] sprites = tile.GetComponentsInChildren<SpriteRenderer>().Where(s => s.enabled).ToArray();
		Bounds drawn = sprites[0].bounds;
		foreach (SpriteRenderer sprite in sprites) drawn.Encapsulate(sprite.bounds);
		return drawn;
	}

	/// <summary>The screen point in the middle of all that is drawn of a shop tile.</summary>
	internal static Vector2 Middle(Component tile)
	{
		return GlobalGameObjects.UICamera.WorldToScreenPoint(Drawn(tile).center);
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

	internal static GameObject[] Campfires()
	{
		return ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropCampfire).ToArray();
	}

	[Fact]
	public void ACampfireDraggedOutOfTheShopStandsOnTheGroundAndAcceptPaysKeepsAndSavesIt()
	{
		Boot.Start();
		Boot.TapToGame();
		PlaceablePropInputHandler prop = DragCampfireOutOfTheShop();
		Vector3 spot = prop.transform.position;
		spot.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(spot);
		Assert.False(GlobalGameObjects.ShopHud.IsShopOnScreen());

		TapButton(prop, "Button_Accept");
		Assert.Equal(0, Amount(Resource.Wood)); // its price, paid on accept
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

	/// <summary>The item unlocked, its price in store, dragged out of its shop tile and accepted: the one placed on the pasture.</summary>
	internal static GameObject PlaceFromTheShop(ItemEnum item)
	{
		ShopItem shopItem = GlobalGameObjects.ShopItemHolder.GetItem(item);
		shopItem.Unlock();
		foreach (ShopItem.CurrencyPrices price in shopItem.itemPrice) GlobalGameObjects.ResourceManager.AddResource(price.resource, price.amount, false);
		TapButton(DragOutOfTheShop(shopItem, new Vector2(700f, 250f)), "Button_Accept");
		return ObjectPool.GetInstance().GetObjectsInPasture(shopItem.poolType).Single();
	}

	/// <summary>Water from the shop: the bucket or the well unlocked, its price in store, dragged out and
	/// accepted; a thirsty sheep goes to it and drinks.</summary>
	[Theory]
	[InlineData(ItemEnum.ItemWater, typeof(StateDrinkFromWaterbucket))]
	[InlineData(ItemEnum.ItemWell, typeof(StateDrinking))]
	public void WaterPlacedFromTheShopIsWaterAThirstySheepDrinks(ItemEnum item, System.Type drinking)
	{
		Boot.Start();
		Boot.TapToGame();
		Consumable drunk = PlaceFromTheShop(item).GetComponentInChildren<Consumable>();
		FlockSheep sheep = Object.FindObjectOfType<FlockSheep>();
		sheep.water.value = -40f;
		Assert.True(Boot.RunUntil(() => sheep.GetComponent<SheepStateMachine>().GetCurrentState().GetType() == drinking, 90f));
		StandIn.Run(2f);
		Assert.True(sheep.water.value > -40f);
		Assert.True(drunk.consumeValue < drunk.maxConsumeValue);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>Item names: a long press on an item's tile shows its name and text.</summary>
	[Fact]
	public void ALongPressOnAShopTileShowsTheItemsNameAndText()
	{
		Boot.Start();
		Boot.TapToGame();
		ShopItem campfire = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemCampFire);
		campfire.Unlock(); // as its tutorial does
		Vector2 tile = ShowInTheShop(campfire);
		StandIn.SetMousePosition(tile);
		StandIn.FeedTouch(0, tile, TouchPhase.Began);
		StandIn.PressMouse(0);
		StandIn.Run(1f); // held
		string[] texts = StandIn.AllGameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<CCText>()).Select(t => t.Text).ToArray();
		Assert.Contains(galrerel.Language.Get(Strings.T_ITEM_NAME_CAMPFIRE), texts);
		Assert.Contains(galrerel.Language.Get(Strings.T_ITEM_DESC_CAMPFIRE), texts);
	}

	[Fact]
	public void ACancelledCampfireGoesBackAndNothingIsPaid()
	{
		Boot.Start();
		Boot.TapToGame();
		PlaceablePropInputHandler prop = DragCampfireOutOfTheShop();
		int wood = Amount(Resource.Wood);

		TapButton(prop, "Button_Cancel");
		Assert.Empty(Campfires());
		Assert.Equal(wood, Amount(Resource.Wood));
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
		int gems = Amount(Resource.Gem);

		PlaceablePropInputHandler prop = MoveAgain(campfire);
		Assert.True(Vector3.Distance(start, campfire.transform.position) > 1f);
		TapButton(prop, "Button_Cancel");
		Near(start, campfire.transform.position);

		prop = MoveAgain(campfire);
		Vector3 moved = campfire.transform.position;
		TapButton(prop, "Button_Accept");
		Near(moved, Campfires().Single().transform.position);
		Near(moved, campfire.GetComponent<PlaceableObject>().Position); // saved there
		Assert.Equal(gems, Amount(Resource.Gem));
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
