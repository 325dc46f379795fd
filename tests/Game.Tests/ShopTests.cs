using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop and the economy: items used on sheep, props placed, prices, discounts and
/// storage limits, driven by frames as a player would.</summary>
public partial class ShopTests : GameTest
{
	private ResourceManager mResources;

	/// <summary>The pasture's managers the shop reads, as the scene holds them.</summary>
	private void BuildPasture()
	{
		GlobalGameObjects.ResetAllGameObjects();
		if (ObjectPool.isInitialized) ObjectPool.GetInstance().Reset();
		SheepPrefab();
		Drain(AssetBundleManager.instance.LoadBundle("prefabs"));
		Drain(AssetBundleManager.instance.LoadBundle("particles.hd_default"));
		StandIn.Compose(() =>
		{
			GameObject game = new GameObject("Game");
			game.AddComponent<Config>();
			game.AddComponent<StateHandler>();
			game.AddComponent<FlockManager>();
			GameObject managers = new GameObject("GlobalManager");
			foreach (Type t in new[] { typeof(PlayerStats), typeof(TutorialSystem), typeof(StatisticsManager), typeof(NotificationController),
				typeof(ChallengeController), typeof(AchievementManager), typeof(EnvironmentsManager) })
				Filled(managers.AddComponent(t));
			managers.GetComponent<PlayerStats>().MaxLevel = 50;
			new GameObject("LibraryDelegate").AddComponent<LibraryDelegate>();
			mResources = new GameObject("ResourceManager").AddComponent<ResourceManager>();
			game.AddComponent<SheepSpawner>().numSheepOnStart = 1;
			WorldGenerator world = new GameObject("World").AddComponent<WorldConstraints>().gameObject.AddComponent<WorldGenerator>();
			world.maxHeight = 1f;
			world.GenerateFloor();
		});
		ObjectPool.GetInstance().Initialize(true);
		StandIn.Step(0.02f);
		Log.Clear(); // the scene lacks the main menu the challenges hook into
	}

	private static void Drain(System.Collections.IEnumerator steps)
	{
		while (steps.MoveNext())
			if (steps.Current is System.Collections.IEnumerator) Drain((System.Collections.IEnumerator)steps.Current);
	}

	/// <summary>The sheep prefab the pool makes sheep from, with the components it holds.</summary>
	private static void SheepPrefab()
	{
		GameObject sheep = StandIn.CreatePrefab("prefab_sheep_man");
		foreach (Type t in new[] { typeof(SheepEventController), typeof(FlockSheep), typeof(SheepInputHandler), typeof(ModularInputHandler),
			typeof(SheepStateMachine), typeof(SheepAnimationController), typeof(SheepMover), typeof(ItemEffectController), typeof(WoolSizeController), typeof(SheepNameDisplay), typeof(SheepSoundController) })
			Filled(sheep.AddComponent(t));
		GameObject head = StandIn.CreatePrefab("Head");
		head.transform.parent = sheep.transform;
		head.AddComponent<SheepPartHead>();
		StandIn.AddAsset("Prefabs/Sheep/prefab_sheep_man", sheep);
	}

	/// <summary>The sheep the game spawned on the new pasture.</summary>
	private GameObject Sheep()
	{
		return GlobalGameObjects.FlockManager.mSheeps.Single().gameObject;
	}

	/// <summary>A component's serializable values made, as Unity reads them from a prefab.</summary>
	private static Component Filled(Component c)
	{
		foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			if (f.GetValue(c) == null && f.FieldType.IsSerializable && f.FieldType.IsClass && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
				f.SetValue(c, Activator.CreateInstance(f.FieldType));
		return c;
	}

	/// <summary>A shop item prefab under Prefabs/Shop/ShopItems, with its values.</summary>
	private static void ItemPrefab<T>(ItemEnum id, Action<T> values, params ShopItem.CurrencyPrices[] prices) where T : ShopItem
	{
		T item = StandIn.CreatePrefab(id.ToString()).AddComponent<T>();
		item.itemIdentifier = id;
		item.itemPrice.AddRange(prices);
		if (values != null) values(item);
		StandIn.AddAsset("Prefabs/Shop/ShopItems/" + id, item.gameObject);
	}

	/// <summary>The item as the shop's catalogue made it from its prefab (the catalogue is made
	/// from the prefabs on first use).</summary>
	private static T Shop<T>(ItemEnum id) where T : ShopItem
	{
		GameObject existing = Resources.Load("Prefabs/prefabShopItemHolder") as GameObject;
		if (existing == null || existing.GetComponent<ShopItemHolder>() == null)
		{
			GameObject holder = StandIn.CreatePrefab("prefabShopItemHolder");
			Filled(holder.AddComponent<ShopItemHolder>());
			StandIn.AddAsset("Prefabs/prefabShopItemHolder", holder);
		}
		T item = (T)GlobalGameObjects.ShopItemHolder.GetItem(id);
		StandIn.Step(0.02f);
		return item;
	}

	private static T Item<T>(ItemEnum id, params ShopItem.CurrencyPrices[] prices) where T : ShopItem
	{
		ItemPrefab<T>(id, null, prices);
		return Shop<T>(id);
	}

	[Fact]
	public void FoodFedToASheepRaisesItsFoodAndTakesThePrice()
	{
		BuildPasture();
		GameObject sheep = Sheep();
		ItemFood apple = Item<ItemFood>(ItemEnum.ItemApple, new ShopItem.CurrencyPrices(Resource.Gem, 3));
		apple.foodValue = 0.5f;
		float before = sheep.GetComponent<FlockSheep>().food.value;

		apple.ActivateItem(sheep.GetComponent<ModularInputHandler>());
		StandIn.Run(0.5f);

		Assert.Equal(before + 0.5f, sheep.GetComponent<FlockSheep>().food.value, 3);
		Assert.Equal(7, mResources.ResourceAmounts[Resource.Gem]);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void AShortfallIsOfferedForGemsAndYesPaysItAndFeeds()
	{
		BuildPasture();
		GameObject sheep = Sheep();
		ItemFood apple = Item<ItemFood>(ItemEnum.ItemBanana, new ShopItem.CurrencyPrices(Resource.Wool, 4), new ShopItem.CurrencyPrices(Resource.Gem, 2));
		apple.foodValue = 0.5f;
		mResources.AddResource(Resource.Wool, 1, false);
		float before = sheep.GetComponent<FlockSheep>().food.value;

		apple.ActivateItem(sheep.GetComponent<ModularInputHandler>());
		StandIn.Run(0.5f);

		PopupQueue.PopupMissingResourcesParameters offer = PopupQueue.GetNextPopupParameters() as PopupQueue.PopupMissingResourcesParameters;
		Assert.NotNull(offer);
		Assert.Equal(before, sheep.GetComponent<FlockSheep>().food.value);
		Assert.Equal("Wool 3, price Gem 3", offer.MissingResources.Single().resource + " " + offer.MissingResources.Single().amount
			+ ", price " + offer.Prices.Single().resource + " " + offer.Prices.Single().amount);
		offer.CallbackConfirm();
		StandIn.Run(0.5f);

		Assert.Equal(before + 0.5f, sheep.GetComponent<FlockSheep>().food.value, 3);
		Assert.Equal(10 - 3 - 2, mResources.ResourceAmounts[Resource.Gem]);
		Assert.Equal(0, mResources.ResourceAmounts[Resource.Wool]);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void AHatIsPutOnAndScissorsShearTheWool()
	{
		BuildPasture();
		GameObject sheep = Sheep();
		InputHandler target = sheep.GetComponent<ModularInputHandler>();
		ItemPrefab<ItemSetHat>(ItemEnum.ItemHatBasecap, h => h.hat = HatSpriteProvider.Hat.kHatBasecap, new ShopItem.CurrencyPrices(Resource.Gem, 1));
		ItemScissor scissors = Item<ItemScissor>(ItemEnum.ItemScissors, new ShopItem.CurrencyPrices(Resource.Gem, 1));
		ItemSetHat hat = Shop<ItemSetHat>(ItemEnum.ItemHatBasecap);
		sheep.GetComponent<WoolSizeController>().woolSize = WoolSizeController.WoolSize.kSize3;

		hat.ActivateItem(target);
		StandIn.Run(3f);
		scissors.ActivateItem(target);
		StandIn.Run(5f);

		Assert.Equal(HatSpriteProvider.Hat.kHatBasecap, sheep.GetComponent<BaseAnimationController>().GetHatSprite());
		Assert.Equal(WoolSizeController.WoolSize.kSizeNone, sheep.GetComponent<WoolSizeController>().GetWoolSize());
		Assert.Equal(8, mResources.ResourceAmounts[Resource.Gem]);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ABoughtSheepJoinsTheFlockRaisesThePriceAndTheFullPastureSaysSo()
	{
		BuildPasture();
		ItemBuySheep buySheep = Item<ItemBuySheep>(ItemEnum.ItemBuySheep, new ShopItem.CurrencyPrices(Resource.Coin, 1));
		buySheep.itemType = ShopItem.ShopItemType.kTypePlaceableItem;
		buySheep.Unlock(); // as the shop tutorial does
		mResources.AddResource(Resource.Coin, 100, false);
		InputHandler spot = Spot(-2f, 1f);
		StandIn.Step(0.02f);

		buySheep.ActivateItem(spot, null, null);
		StandIn.Run(1f);
		Assert.Equal(2, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.Equal(99, mResources.ResourceAmounts[Resource.Coin]);
		Assert.Equal(5, buySheep.itemPrice[0].amount);

		GlobalGameObjects.FlockManager.maxSheep = 2;
		buySheep.ActivateItem(spot, null, null);
		StandIn.Run(1f);
		Assert.Equal(2, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.IsType<PopupQueue.PopupOKTextParameters>(PopupQueue.GetNextPopupParameters());
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>The spot on the pasture a placeable item is dropped on.</summary>
	private static InputHandler Spot(float x, float z)
	{
		InputHandler spot = new GameObject("Spot").AddComponent<InputHandler>();
		spot.transform.position = new Vector3(x, 0f, z);
		return spot;
	}

	[Fact]
	public void SeedlingsArePlantedAroundTheTap()
	{
		BuildPasture();
		ItemSeedling seedling = Item<ItemSeedling>(ItemEnum.ItemFlowerSeedling, new ShopItem.CurrencyPrices(Resource.Gem, 2));
		seedling.itemType = ShopItem.ShopItemType.kTypePlaceableItem;
		seedling.targetType = ObjectPool.ObjectType.kConsumableFlowerSeedling;
		seedling.amount = 3;

		seedling.ActivateItem(Spot(-1f, 1f));
		StandIn.Run(1f);

		var planted = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling);
		Assert.Equal(3, planted.Count);
		Assert.All(planted, p => Assert.True(Vector3.Distance(p.transform.position, new Vector3(-1f, p.transform.position.y, 1f)) <= 1f));
		Assert.Equal(8, mResources.ResourceAmounts[Resource.Gem]);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ADiscountCutsThePriceFor120SecondsThenRestoresIt()
	{
		Boot.Start();
		Boot.TapToGame();
		DiscountManager discounts = GlobalGameObjects.DiscountManager;
		ShopItem campfire = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemCampFire);
		campfire.itemPrice[0].amount = 10; // prices worth a sale
		campfire.itemPrice.Add(new ShopItem.CurrencyPrices(Resource.Wool, 3));
		campfire.cooldownDuration = 30f;
		campfire.Unlock(); // as its tutorial does
		TutorialSystem.GetInstance().tutorialStates = "TutorialCampfire,kStateDone;\n"; // as a saved game holds it
		bool? announced = null;
		discounts.OnDiscountChanged += on => announced = on;
		StandIn.Run(5f);
		Assert.Null(discounts.currentDiscountItem); // the first sale waits at least a minute

		discounts.nextDiscountTime = DateTime.Now; // as a saved game whose sale time has come
		StandIn.Run(1f);
		Assert.Same(campfire, discounts.currentDiscountItem);
		Assert.True(announced);
		Assert.Equal(new[] { 5, 2 }, campfire.itemPrice.Select(p => p.amount));
		Assert.Equal(3f, campfire.cooldownDuration);

		StandIn.Run(120f);
		Assert.Null(discounts.currentDiscountItem);
		Assert.False(announced);
		Assert.Equal(new[] { 10, 3 }, campfire.itemPrice.Select(p => p.amount));
		Assert.Equal(30f, campfire.cooldownDuration);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ItemsUnlockWhenTheirLevelIsReached()
	{
		BuildPasture();
		ItemPrefab<ItemInjection>(ItemEnum.ItemInjection, i => i.category = ShopItem.ShopItemCategory.kSheepItem, new ShopItem.CurrencyPrices(Resource.Gem, 2));
		ItemInjection injection = Shop<ItemInjection>(ItemEnum.ItemInjection);
		Assert.True(injection.IsLocked() && injection.ShowGreyscaledInShop() && !injection.CanBeBought());
		Assert.Empty(GlobalGameObjects.ShopItemHolder.CheckUnlocks());

		GlobalGameObjects.PlayerStats.Level = 2;
		Assert.Equal(new IIconSupplier[] { injection }, GlobalGameObjects.ShopItemHolder.CheckUnlocks());
		Assert.True(!injection.IsLocked() && injection.hasUnseenUnlock && injection.CanBeBought());
		Assert.Contains(injection, GlobalGameObjects.ShopItemHolder.GetAvailableItemsForCategory(injection.category));
		Assert.Empty(GlobalGameObjects.ShopItemHolder.CheckUnlocks());
	}

	[Fact]
	public void TheShopOpensWithItsItemTilesAndTheBackKeyClosesIt()
	{
		Boot.Start();
		Boot.TapToGame();
		ShopHud shop = GlobalGameObjects.ShopHud;

		GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemApple).Unlock(); // as reaching its level does
		shop.OpenShop(); // as the tutorials open it
		StandIn.Run(1f);
		Assert.True(shop.shopVisible);
		ShopHudItem[] tiles = UnityEngine.Object.FindObjectsOfType<ShopHudItem>();
		Assert.NotEmpty(tiles);
		ShopHudItem apple = tiles.Single(t => t.GetShopItem().itemIdentifier == ItemEnum.ItemApple);
		Assert.Equal("1", apple.GetComponentInChildren<CCText>().Text); // its price, the gem icon beside it
		Assert.InRange(apple.GetComponentsInChildren<Transform>().Single(t => t.name == "_Gem_icon").position.x, -2f, 0f);

		StandIn.PressKey(KeyCode.Escape);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.ReleaseKey(KeyCode.Escape);
		StandIn.Run(1f);
		Assert.False(shop.shopVisible);
	}

	[Fact]
	public void DroppedWoolFliesToTheBarUpToTheStorageLimit()
	{
		GameObject wool = StandIn.CreatePrefab("WoolResource");
		wool.AddComponent<ResourceInputHandler>().resourceType = Resource.Wool;
		wool.AddComponent<SphereCollider>();
		StandIn.AddAsset("Prefabs/InGameResources/WoolResource", wool);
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
