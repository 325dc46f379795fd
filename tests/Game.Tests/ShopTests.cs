using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop and the economy: items used on sheep, props placed, prices, discounts and
/// storage limits, driven by frames as a player would.</summary>
public partial class ShopTests : GameTest
{
	private static ShopItem Item(ItemEnum id)
	{
		return GlobalGameObjects.ShopItemHolder.GetItem(id);
	}

	private static int Amount(Resource resource)
	{
		return GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
	}

	[Fact]
	public void ABoughtSheepDraggedFromTheShopJoinsTheFlockRaisesThePriceAndAFullPastureSaysSo()
	{
		Boot.Start();
		Boot.TapToGame();
		ItemBuySheep buySheep = (ItemBuySheep)Item(ItemEnum.ItemBuySheep);
		buySheep.Unlock(); // as the shop tutorial does
		ShopItem.CurrencyPrices coins = buySheep.itemPrice.Single(p => p.resource == Resource.Coin);
		Assert.Equal(1, coins.amount);
		int gems = Amount(Resource.Gem);

		TapButton(DragOutOfTheShop(buySheep, new Vector2(700f, 250f)), "Button_Accept");
		Boot.TapButton("ButtonYes"); // no coins yet: the shortfall is paid in gems
		StandIn.Run(1f);
		Assert.Equal(2, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.Equal(gems - 1, Amount(Resource.Gem));
		Assert.Equal(5, coins.amount);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);

		// The flock grown to what the largest pasture holds: the tile is grey, dragging it says the flock is full.
		for (int i = GlobalGameObjects.FlockManager.GetSheepCount(); i < GlobalGameObjects.PastureLimitter.GetNumberOfMaxSheepForMaxPasture(); i++)
			GlobalGameObjects.SheepSpawner.SpawnSheep(new Vector3(0f, 0f, 1f));
		StandIn.Run(1f);
		SpriteRenderer icon = Tile(buySheep).transform.Find("shopIconContainer/counterRotator/_iconSprite").GetComponent<SpriteRenderer>();
		Assert.Same(Tile(buySheep).GetComponentInParent<ItemSelectionInputHandler>().materialGrayscaled, icon.sharedMaterial);
		int flock = GlobalGameObjects.FlockManager.GetSheepCount();
		Assert.Null(DragOutOfTheShop(buySheep, new Vector2(700f, 250f)));
		Boot.TapButton("ButtonOK");
		Assert.Equal(flock, GlobalGameObjects.FlockManager.GetSheepCount());

		// A sale rolled on the full flock leaves the sheep out and says nothing of it (the sheep's price follows the flock).
		TutorialSystem.GetInstance().tutorialStates = "TutorialCampfire,kStateDone;\n"; // as a saved game holds it
		GlobalGameObjects.DiscountManager.nextDiscountTime = DateTime.Now;
		StandIn.Run(1f);
		Assert.NotNull(GlobalGameObjects.DiscountManager.currentDiscountItem);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
	}

	[Fact]
	public void FlowerSeedsDraggedFromTheShopArePlantedAroundTheDropForTheirPetals()
	{
		Boot.Start();
		Boot.TapToGame();
		ItemSeedling seeds = (ItemSeedling)Item(ItemEnum.ItemFlowerSeedling);
		seeds.Unlock(); // as its lesson does
		GlobalGameObjects.ResourceManager.AddResource(Resource.Petal, 10, false); // as picked flowers give

		PlaceablePropInputHandler bag = DragOutOfTheShop(seeds, new Vector2(700f, 250f));
		Vector3 spot = bag.transform.position;
		TapButton(bag, "Button_Accept");

		var planted = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling);
		Assert.Equal(3, planted.Count);
		Assert.All(planted, p => Assert.True(Vector2.Distance(new Vector2(p.transform.position.x, p.transform.position.z), new Vector2(spot.x, spot.z)) <= 1f));
		Assert.Equal(10 - 2, Amount(Resource.Petal));
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ADiscountCutsThePriceFor120SecondsThenRestoresItAndTheNextSaleIsAnotherItem()
	{
		Boot.Start();
		Boot.TapToGame();
		DiscountManager discounts = GlobalGameObjects.DiscountManager;
		TutorialSystem.GetInstance().tutorialStates = "TutorialCampfire,kStateDone;\n"; // as a saved game holds it
		var prices = GlobalGameObjects.ShopItemHolder.GetAllShopItems().ToDictionary(i => i, i => i.itemPrice.Select(p => p.amount).ToArray());
		bool? announced = null;
		discounts.OnDiscountChanged += on => announced = on;
		StandIn.Run(5f);
		Assert.Null(discounts.currentDiscountItem); // the first sale waits at least a minute

		discounts.nextDiscountTime = DateTime.Now; // as a saved game whose sale time has come
		StandIn.Run(1f);
		ShopItem sale = discounts.currentDiscountItem;
		Assert.NotNull(sale);
		Assert.True(announced);
		Assert.True(prices[sale].Sum() > 3 && sale.CanBeBought());
		Assert.Equal(prices[sale].Select(a => Mathf.CeilToInt(a * (prices[sale].Sum() < 15 ? 0.5f : 2f / 3f))), sale.itemPrice.Select(p => p.amount));

		StandIn.Run(120f); // the game autosaves every minute meanwhile
		Assert.Null(discounts.currentDiscountItem);
		Assert.False(announced);
		Assert.Equal(prices[sale], sale.itemPrice.Select(p => p.amount));
		Assert.Contains(sale.itemIdentifier, discounts.lastDiscountItems); // the saves left the recent items as they were

		discounts.nextDiscountTime = DateTime.Now; // the five minutes to the next sale passed
		StandIn.Run(1f);
		Assert.NotNull(discounts.currentDiscountItem);
		Assert.NotSame(sale, discounts.currentDiscountItem);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void AHatDiscountMarksItsTab()
	{
		Boot.Start();
		Boot.TapToGame();
		ShopItem hat = Item(ItemEnum.ItemHatBasecap);
		hat.Unlock(); // as reaching its level does
		// A saved game past the campfire lesson whose sale time has come, the three open gem items the last ones on sale: the roll falls on the hat.
		TutorialSystem.GetInstance().tutorialStates = "TutorialCampfire,kStateDone;\n";
		GlobalGameObjects.DiscountManager.lastDiscountItems = new System.Collections.Generic.Queue<ItemEnum>(new[] { ItemEnum.ItemAlpecin, ItemEnum.ItemPuberty, ItemEnum.ItemAddHappyStar });
		GlobalGameObjects.DiscountManager.nextDiscountTime = DateTime.Now;
		StandIn.Run(1f);
		Assert.Same(hat, GlobalGameObjects.DiscountManager.currentDiscountItem);

		ShopHud shop = GlobalGameObjects.ShopHud;
		shop.OpenShop(); // as the tutorials open it
		StandIn.Run(1f);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<SubCategoryShopItem>().Single(t => t.gameObject.activeInHierarchy && t.category == hat.category).GetComponentsInChildren<Transform>(), t => t.name == "_discount");
		CategoryTab deco = UnityEngine.Object.FindObjectsOfType<CategoryTab>().First(t => t.category == ShopItem.ShopItemCategory.kDecoObjects && !t.isBackButton);
		Boot.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(deco.transform.position + new Vector3(0f, -0.01f, 0f)));
		StandIn.Run(1f);
		Assert.Contains(shop.GetCategoryInputHandler().GetCategoryTabForCategory(ShopItem.ShopItemCategory.kSheepItem).GetComponentsInChildren<Transform>(), t => t.name == "_discount");
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void TheShopOpensWithItsItemTilesAndTheBackKeyClosesIt()
	{
		GoalTests.StartGame(true);
		GoalTests.SkipTutorialInTheTesterMenu(); // past the shop lesson, which shows the chest
		ShopHud shop = GlobalGameObjects.ShopHud;
		Assert.All(((ItemEnum[])Enum.GetValues(typeof(ItemEnum))).Skip(1), i => Assert.Equal(i, Item(i).itemIdentifier)); // the catalogue holds every item
		Assert.True(Item(ItemEnum.ItemAnchor).IsLockedByEnvironment() && Item(ItemEnum.ItemAnchor).ShowGreyscaledInShop()); // a pirate's item

		Item(ItemEnum.ItemApple).Unlock(); // as reaching its level does
		Boot.Tap(Boot.ScreenPoint(shop.GetChest())); // the chest opens it
		StandIn.Run(1f);
		Assert.True(shop.shopVisible);
		ShopHudItem apple = Tile(Item(ItemEnum.ItemApple));
		Assert.Equal("4", apple.GetComponentInChildren<CCText>().Text); // its price, the petal icon beside it
		Assert.InRange(apple.GetComponentsInChildren<Transform>().Single(t => t.name == "_Petal_icon").position.x, -2f, 0f);

		StandIn.PressKey(KeyCode.Escape);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.ReleaseKey(KeyCode.Escape);
		StandIn.Run(1f);
		Assert.False(shop.shopVisible);
	}

	[Fact]
	public void DroppedWoolFliesToTheBarUpToTheStorageLimit()
	{
		Boot.Start();
		Boot.TapToGame();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.ResourceAmounts = new System.Collections.Generic.Dictionary<Resource, int> { { Resource.Wool, 17 } };

		ResourceManager.SpawnResources(Resource.Wool, 5, new Vector3(0f, 0f, 1f), 0.5f);
		StandIn.Run(5f);

		Assert.Equal(20, resources.ResourceAmounts[Resource.Wool]);
		Assert.True(resources.IsAtResourceLimit(Resource.Wool));
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<ResourceInputHandler>().Count(r => r.WantsToClaim()));
		Assert.False(resources.UseResource(Resource.Wool, 21));
		Assert.Equal(20, resources.ResourceAmounts[Resource.Wool]);
	}
}
