// The Pasture scene's contents (see Scenes.cs): cameras, world, managers, HUD and the main menu.
// Loaded additively under the loading scene. Managers that are saved sit under GlobalManager with a
// SaveGameObjectManager; the save files name them by object name.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	private static void BuildPasture()
	{
		int ui = LayerMask.NameToLayer("UI");

		// ---- cameras ----
		Camera uiCamera = NewCamera("UICamera", GlobalGameObjects.UI_CAMERA_TAG, 1f);
		uiCamera.gameObject.layer = ui;
		uiCamera.transform.position = new Vector3(0f, 100f, -10f);
		uiCamera.nearClipPlane = -10f;
		uiCamera.farClipPlane = 20f;
		uiCamera.depth = 1f;
		uiCamera.cullingMask = 1 << ui;
		uiCamera.clearFlags = CameraClearFlags.Depth;
		Add<ScreenSizeController>(uiCamera.gameObject);
		Add<CameraEffect>(uiCamera.gameObject);

		Camera gameCamera = NewCamera("GameCamera", "MainCamera", 1f);
		gameCamera.orthographic = false;
		gameCamera.transform.position = new Vector3(0f, 3.5f, -10f);
		gameCamera.cullingMask = ~(1 << ui);
		Add<ModularInputHandler>(gameCamera.gameObject);
		Add<CameraController>(gameCamera.gameObject);
		Add<SelectedShopItemHandler>(gameCamera.gameObject); // a press lets go of a shop item selected by a tap on its tile
		Add<ScreenSizeController>(gameCamera.gameObject);

		// ---- settings, input, state ----
		GameObject game = new GameObject("Game");
		Add<Config>(game);
		Add<StateHandler>(game).OnStateChanged += (from, to) => Debug.Log("Host: state " + from + " -> " + to);
		Add<InputMaster>(game).defaultGameObject = gameCamera.gameObject;
		Add<PopupConfigurationSpeed>(game); // the scene's provider: the quest popups read it as PopupConfigurationSpeed
		PopupConfiguration popups = Add<PopupConfiguration>(game);
		Set(popups, "highlightFrames", Array.ConvertAll(new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" }, c => Art<UnityEngine.Sprite>("Art/HighlightFrame" + c)));
		Add<MessageSystem>(game);
		Add<AmbientMusicController>(game);
		Add<FlockManager>(game);
		Add<InAppPurchaseManager>(game);
		Add<ScreenshotManager>(game);
		Add<Cheats>(game);
		Add<GamePadHints>(game);
		Add<OnScreenWindowManager>(game);
		Add<CheckmarkController>(game);
		Add<DecayManager>(game);
		Add<DialogSystem>(game);
		Add<EasterEggManager>(game);
		Add<LightningController>(game);
		Add<ObjectHighlightHandler>(game);
		Add<SheepSpawner>(game);
		Add<TombstoneManager>(game);
		Add<WoolSpriteProvider>(game);
		ConsumablesSpawnManager consumables = Add<ConsumablesSpawnManager>(game);
		consumables.grass.objectType = ObjectPool.ObjectType.kConsumableGrass;
		consumables.flowers.objectType = ObjectPool.ObjectType.kConsumableFlower;
		consumables.mushrooms.objectType = ObjectPool.ObjectType.kConsumableMushroom;
		consumables.herbs.objectType = ObjectPool.ObjectType.kConsumableHerb;
		consumables.clovers.objectType = ObjectPool.ObjectType.kConsumableClover;
		Add<Cloud.CloudMaster>(game);
		Add<Cloud.CloudDensityController>(game);
		Add<Cloud.CloudSpriteProvider>(game);

		// ---- saved managers ----
		Transform managers = new GameObject("GlobalManager").AddComponent<GlobalManager>().transform;
		Manager<PlayerStats>(managers, "PlayerStats").MaxLevel = 50;
		Manager<ResourceManager>(managers, "ResourceManager");
		ResourceDisplay resources = Add<ResourceDisplay>(managers.Find("ResourceManager").gameObject);
		resources.resourceGraphics = Array.ConvertAll((Resource[])Enum.GetValues(typeof(Resource)), r =>
		{
			ResourceDisplay.ResourceGraphics g = Data<ResourceDisplay.ResourceGraphics>();
			g.type = r;
			g.resourceDisplayPrefab = PrefabObject(r + "Display", typeof(Animator), typeof(SpriteRenderer));
			g.resourceObjectPrefab = PrefabObject(r + "Object", typeof(SpriteRenderer));
			return g;
		});
		EnvironmentsManager environments = Manager<EnvironmentsManager>(managers, "EnvironmentsManager");
		environments.startEnvironment = Environments.kFarm;
		// Each environment's sky (DayController): its top and bottom colour by day, then by night.
		environments.environments = new[] {
			Environment(Environments.kFarm, true, new Color(0.35f, 0.65f, 1f), new Color(0.8f, 0.92f, 1f), new Color(0.03f, 0.05f, 0.2f), new Color(0.12f, 0.16f, 0.35f)),
			Environment(Environments.kWinter, false, new Color(0.6f, 0.75f, 0.9f), new Color(0.93f, 0.96f, 1f), new Color(0.06f, 0.08f, 0.25f), new Color(0.25f, 0.3f, 0.45f)),
			Environment(Environments.kPirate, false, new Color(0.15f, 0.55f, 0.95f), new Color(0.7f, 0.9f, 0.95f), new Color(0.02f, 0.05f, 0.18f), new Color(0.08f, 0.2f, 0.35f)),
			Environment(Environments.kWildWest, false, new Color(0.45f, 0.65f, 0.9f), new Color(1f, 0.85f, 0.6f), new Color(0.1f, 0.05f, 0.2f), new Color(0.35f, 0.2f, 0.3f)) };
		Manager<CloudStorageManager>(managers, "CloudStorageManager");
		Manager<DailyRewardManager>(managers, "DailyRewardManager");
		Manager<AchievementManager>(managers, "AchievementManager");
		Manager<StatisticsManager>(managers, "StatisticsManager");
		Manager<ChallengeController>(managers, "ChallengeController");
		Manager<NotificationController>(managers, "NotificationController");
		Manager<LeaderboardManager>(managers, "LeaderboardManager");
		Manager<DiscountManager>(managers, "DiscountManager");
		Manager<DayController>(managers, "DayController").sunPosition = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		Manager<TutorialSystem>(managers, "TutorialSystem");

		// ---- world: constraints, then the floor chunks the editor generated into the scene ----
		WorldConstraints constraints = Manager<WorldConstraints>(managers, "World");
		PastureLimitter limitter = Add<PastureLimitter>(constraints.gameObject);
		limitter.maxFlockSizeOnStart = 5;
		limitter.limitsLeft = new[] { PastureLimit(2f, 2, 10), PastureLimit(2f, 3, 20) };
		// Right steps up to size 6, the largest PastureSizeRightRequirement unlocks an item at (the farm starts at none, -1).
		limitter.limitsRight = new[] { PastureLimit(2f, 2, 10), PastureLimit(2f, 3, 20), PastureLimit(2f, 4, 30), PastureLimit(2f, 5, 40), PastureLimit(2f, 6, 50), PastureLimit(2f, 7, 60), PastureLimit(2f, 8, 70) };
		WorldGenerator generator = Add<WorldGenerator>(constraints.gameObject);
		generator.maxHeight = 1f;
		generator.floorNoise = new Vector2(3f, 3f);
		generator.GenerateFloor();
		Child("SunAndMoon", null, new Vector3(0f, 10f, 10f));

		// ---- HUD (UI layer, in front of the UI camera) ----
		Transform hud = Child("HUD", null, uiCamera.transform.position + new Vector3(0f, 0f, 10f)).transform;
		hud.gameObject.layer = ui;
		ShopHud shop = Add<ShopHud>(Child("ShopHud", hud, Vector3.zero));
		// The subcategory tile's background has its pivot at its bottom centre: ItemSelectionInputHandler anchors each tile at its slot's lower edge.
		shop.subcategoryBackground = UnityEngine.Sprite.Create(shop.subcategoryBackground.texture, shop.subcategoryBackground.rect, new Vector2(0.5f, 0f));
		shop.chestPrefab = PrefabObject("Chest", typeof(Animator), typeof(SpriteRenderer));
		PrefabChild("BandBack", shop.chestPrefab, typeof(ShopPartBandBack), typeof(SpriteRenderer));
		PrefabChild("band_front_sprite", PrefabChild("band_front", PrefabChild("chest_big", shop.chestPrefab)), typeof(SpriteRenderer));
		ExperienceDisplay experience = Add<ExperienceDisplay>(Child("ExperienceDisplay", hud, Vector3.zero));
		experience.bubblePrefab = PrefabObject("ExpBubble", typeof(Animator), typeof(ExperienceDisplayAnimation));
		// The bubble's front, 0.15 of the UI camera's two units high (the environment popup steps down by its height).
		PrefabChild("ExpBubbleFront", experience.bubblePrefab, typeof(SpriteRenderer)).transform.localScale = Vector3.one * 0.15f;
		PrefabChild("LevelText", experience.bubblePrefab, typeof(CCText));
		Add<FlockSizeDisplay>(Child("FlockSizeDisplay", hud, Vector3.zero));
		GameObject pause = Child("PauseButton", hud, Vector3.zero);
		pause.AddComponent<BoxCollider>();
		Add<ModularInputHandler>(pause);
		Add<PauseButtonController>(pause);
		Add<PauseHandler>(Child("PauseHandler", hud, Vector3.zero));
		Add<ScreenshotDisplay>(Child("ScreenshotDisplay", hud, Vector3.zero));

		BuildMainMenu(hud);
		BuildShopPrefabs();
		BuildPoolPrefabs();
		BuildSheep();
		BuildItemPrefabs();
	}

	private static PastureLimitter.PastureLimit PastureLimit(float pastureIncrease, int flockIncrease, int gems)
	{
		return new PastureLimitter.PastureLimit { pastureIncrease = pastureIncrease, flockIncrease = flockIncrease,
			price = new[] { new ShopItem.CurrencyPrices(Resource.Gem, gems) } };
	}

	// ---- pooled objects whose components the scripts read: the pasture's limit posts and its increase sign ----
	private static void BuildPoolPrefabs()
	{
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefStoneLimitter", PrefabObject("prefStoneLimitter", typeof(ModularInputHandler)));
		GameObject sign = PrefabObject("IncreasePastureSign", typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(BounceOnTap), typeof(PastureIncreaseHandler));
		sign.layer = LayerMask.NameToLayer("RaycastOnly"); // tapped through its collider
		sign.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.8f, 0.2f);
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/IncreasePastureSign", sign);
	}

	// ---- the shop catalogue: the holder prefab and one prefab per ItemEnum member under Prefabs/Shop/ShopItems,
	// listed in the shop in the order below (sortingOrder). Prices: food, perfume and seedlings in petals, drinks
	// and colours in wool (ItemSetColor counts the wool paid), warmth and props in wood and happy stars, hats,
	// scissors and the injection in happy stars, the other changes of a sheep in gems; a sheep in coins and the
	// goblet in gems, whose amounts ItemBuySheep and ItemGoblet set from the flock ----
	private static int sSortingOrder;

	/// <summary>The catalogue; public, as the tests that build a pasture of their own take it from here.</summary>
	public static void BuildShopPrefabs()
	{
		GameObject holder = PrefabObject("prefabShopItemHolder", typeof(ShopItemHolder));
		foreach (ShopItem.ShopItemCategory category in Enum.GetValues(typeof(ShopItem.ShopItemCategory)))
			holder.GetComponent<ShopItemHolder>().categoryIcons.Add(new ShopItemHolder.CategoryIcon(category, Art<UnityEngine.Sprite>("Art/Category" + category),
				Art<UnityEngine.Sprite>("Art/CategoryBack" + category), "T_SHOP_CATEGORY", "T_SHOP_CATEGORY", Environments.kUndefined));
		StandIn.AddAsset("Prefabs/prefabShopItemHolder", holder);
		const ShopItem.ShopItemCategory sheep = ShopItem.ShopItemCategory.kSheepItem, deco = ShopItem.ShopItemCategory.kDecoObjects;
		sSortingOrder = 0;

		// Used on a sheep: food with its food value, then the care and change items with the values their classes read.
		foreach (var (item, food, petals) in new[] { (ItemEnum.ItemApple, 30f, 4), (ItemEnum.ItemBanana, 40f, 5), (ItemEnum.ItemBlackberry, 25f, 4) })
			ShopItemPrefab<ItemFood>(item, sheep, Resource.Petal, petals).foodValue = food;
		ShopItemPrefab<ItemMilkBottle>(ItemEnum.ItemMilkBottle, sheep, Resource.Wool, 4).waterValue = 40f;
		ItemCoffee coffee = ShopItemPrefab<ItemCoffee>(ItemEnum.ItemCoffee, sheep, Resource.Wool, 5);
		coffee.caffeinValue = 40f;
		coffee.waterValue = 10f;
		coffee.heatValue = 10f;
		ShopItemPrefab<ItemHotWaterBottle>(ItemEnum.ItemHotWaterBottle, sheep, Resource.Wood, 4).heatValue = 40f;
		ShopItemPrefab<ItemPerfume>(ItemEnum.ItemPerfume, sheep, Resource.Petal, 6).loveValue = -60f;
		foreach (var (item, type, resource, amount) in new[] {
			(ItemEnum.ItemScissors, typeof(ItemScissor), Resource.HappyStars, 2), (ItemEnum.ItemInjection, typeof(ItemInjection), Resource.HappyStars, 5),
			(ItemEnum.ItemGoblet, typeof(ItemGoblet), Resource.Gem, 3), (ItemEnum.ItemAlpecin, typeof(ItemAlpecin), Resource.Gem, 4),
			(ItemEnum.ItemPuberty, typeof(ItemPuberty), Resource.Gem, 4), (ItemEnum.ItemSexChange, typeof(ItemSexChange), Resource.Gem, 5),
			(ItemEnum.ItemAddHappyStar, typeof(ItemAddHappyStar), Resource.Gem, 6) })
			ShopItemPrefab(type, item, sheep, resource, amount).allowDiscount = item != ItemEnum.ItemGoblet; // its price follows the flock
		// The goblet's use takes its rising cup and a sparkle for each sheep from the pool.
		StandIn.AddAsset("Prefabs/Props/pref_goblet", PrefabObject("pref_goblet", typeof(SpriteRenderer)));
		StandIn.AddAsset("Prefabs/prefabSheepGobletParticle", PrefabObject("prefabSheepGobletParticle", typeof(ParticleSystem)));
		// A sheep is dragged out of the shop as the pool's shop sheep and dropped on the pasture.
		ItemBuySheep buySheep = ShopItemPrefab<ItemBuySheep>(ItemEnum.ItemBuySheep, sheep, Resource.Coin, 1);
		buySheep.allowDiscount = false; // its price follows the flock
		Placeable(buySheep, ObjectPool.ObjectType.kSheepShop, "Prefabs/Sheep/prefBuySheep");

		// Colours and hats: the colour and the hat follow the item's name; ear muffs, fur hat and woolen cap cover the ears.
		foreach (ItemEnum item in Enum.GetValues(typeof(ItemEnum)))
			if (item.ToString().StartsWith("ItemColor"))
				ShopItemPrefab<ItemSetColor>(item, ShopItem.ShopItemCategory.kSheepColor, Resource.Wool, 8).color = Enum.Parse<SheepColor>("k" + item.ToString().Substring(9));
		foreach (ItemEnum item in Enum.GetValues(typeof(ItemEnum)))
			if (item.ToString().StartsWith("ItemHat"))
			{
				ItemSetHat hat = ShopItemPrefab<ItemSetHat>(item, ShopItem.ShopItemCategory.kSheepHat, Resource.HappyStars, 6);
				hat.hat = Enum.Parse<HatSpriteProvider.Hat>("k" + item.ToString().Substring(4));
				hat.type = item == ItemEnum.ItemHatEarMuffs || item == ItemEnum.ItemHatFur || item == ItemEnum.ItemHatWoolenCap
					? AnimatedSprite.HatType.kCoverEars : AnimatedSprite.HatType.kDefault;
			}

		// Props: the pool's prop each places, for wood and happy stars; the water bucket and the well water the flock.
		foreach (var (item, prop, wood, stars) in new[] {
			(ItemEnum.ItemCampFire, ObjectPool.ObjectType.kPropCampfire, 4, 0), (ItemEnum.ItemWater, ObjectPool.ObjectType.kDefaultWaterBucket, 4, 0),
			(ItemEnum.ItemWell, ObjectPool.ObjectType.kPropWell, 15, 5), (ItemEnum.ItemWateringCan, ObjectPool.ObjectType.kConsumableWateringCan, 3, 2),
			(ItemEnum.ItemStove, ObjectPool.ObjectType.kPropStove, 10, 0), (ItemEnum.ItemSwing, ObjectPool.ObjectType.kPropSwing, 8, 2),
			(ItemEnum.ItemSeeSaw, ObjectPool.ObjectType.kPropSeesaw, 8, 2), (ItemEnum.ItemTrampoline, ObjectPool.ObjectType.kPropTrampoline, 10, 3),
			(ItemEnum.ItemRamp, ObjectPool.ObjectType.kPropRamp, 8, 2), (ItemEnum.ItemSledge, ObjectPool.ObjectType.kPropSledge, 6, 2),
			(ItemEnum.ItemBarrow, ObjectPool.ObjectType.kPropBarrow, 5, 2), (ItemEnum.ItemBirdhouse, ObjectPool.ObjectType.kPropBirdhouse, 5, 2),
			(ItemEnum.ItemBrokenBarrel, ObjectPool.ObjectType.kPropBrokenBarrel, 4, 1), (ItemEnum.ItemBrokenWheel, ObjectPool.ObjectType.kPropBrokenWheel, 4, 1),
			(ItemEnum.ItemHeylevers, ObjectPool.ObjectType.kPropHeylevers, 5, 2), (ItemEnum.ItemPinwheel, ObjectPool.ObjectType.kPropPinwheel, 4, 2),
			(ItemEnum.ItemScareCrow, ObjectPool.ObjectType.kPropScarecrow, 6, 3), (ItemEnum.ItemAnchor, ObjectPool.ObjectType.kPropAnchor, 6, 3),
			(ItemEnum.ItemBarrel, ObjectPool.ObjectType.kPropBarrel, 5, 2), (ItemEnum.ItemBottle, ObjectPool.ObjectType.kPropBottle, 3, 2),
			(ItemEnum.ItemBottleShip, ObjectPool.ObjectType.kPropBottleShip, 6, 4), (ItemEnum.ItemFigurehead, ObjectPool.ObjectType.kPropFigurehead, 8, 4),
			(ItemEnum.ItemFishTrap, ObjectPool.ObjectType.kPropFishTrap, 5, 2), (ItemEnum.ItemParrot, ObjectPool.ObjectType.kPropParrot, 4, 4),
			(ItemEnum.ItemReeling, ObjectPool.ObjectType.kPropReeling, 5, 2), (ItemEnum.ItemSaber, ObjectPool.ObjectType.kPropSaber, 4, 2),
			(ItemEnum.ItemSteeringWheel, ObjectPool.ObjectType.kPropSteeringWheel, 6, 3), (ItemEnum.ItemTreasure, ObjectPool.ObjectType.kPropTreasure, 6, 6),
			(ItemEnum.ItemAxe, ObjectPool.ObjectType.kPropAxe, 4, 2), (ItemEnum.ItemBottles, ObjectPool.ObjectType.kPropBottles, 3, 2),
			(ItemEnum.ItemGold, ObjectPool.ObjectType.kPropGold, 4, 6), (ItemEnum.ItemLamp, ObjectPool.ObjectType.kPropLamp, 4, 2),
			(ItemEnum.ItemLeather, ObjectPool.ObjectType.kPropLeather, 4, 2), (ItemEnum.ItemSaddle, ObjectPool.ObjectType.kPropSaddle, 5, 2),
			(ItemEnum.ItemSkeleton, ObjectPool.ObjectType.kPropSkeleton, 5, 3), (ItemEnum.ItemSkull, ObjectPool.ObjectType.kPropSkull, 4, 2),
			(ItemEnum.ItemStake, ObjectPool.ObjectType.kPropStake, 4, 1), (ItemEnum.ItemIceSculpture, ObjectPool.ObjectType.kPropIceSculpture, 6, 4),
			(ItemEnum.ItemIlluminatedSheep, ObjectPool.ObjectType.kPropIlluminatedSheep, 5, 4), (ItemEnum.ItemSingingSanta, ObjectPool.ObjectType.kPropSingingSanta, 6, 4),
			(ItemEnum.ItemSki, ObjectPool.ObjectType.kPropSki, 4, 2), (ItemEnum.ItemStreetLight, ObjectPool.ObjectType.kPropStreetLight, 6, 3),
			(ItemEnum.ItemBunnyTree, ObjectPool.ObjectType.kPropBunnyTree, 8, 4), (ItemEnum.ItemEasterBasket, ObjectPool.ObjectType.kPropEasterBasket, 4, 3),
			(ItemEnum.ItemEasterIslandStatue, ObjectPool.ObjectType.kPropEasterIslandStatue, 10, 5), (ItemEnum.ItemFabergeEgg, ObjectPool.ObjectType.kPropFabergeEgg, 3, 8) })
		{
			ItemPlaceable placeable = ShopItemPrefab<ItemPlaceable>(item, deco, Resource.Wood, wood);
			if (stars > 0) placeable.itemPrice.Add(new ShopItem.CurrencyPrices(Resource.HappyStars, stars));
			Placeable(placeable, prop, null);
		}

		// Seedlings: dragged out as the pool's bag of seeds (Prefabs/Seedlings/Bags/pref<name>Bag), they plant
		// that many of what grows from them around the drop.
		foreach (var (item, bag, plant, amount, petals) in new[] {
			(ItemEnum.ItemFlowerSeedling, ObjectPool.ObjectType.kPropFlowerBag, ObjectPool.ObjectType.kConsumableFlowerSeedling, 3, 2),
			(ItemEnum.ItemGrassSeedling, ObjectPool.ObjectType.kPropGrassBag, ObjectPool.ObjectType.kConsumableGrassSeedling, 3, 2),
			(ItemEnum.ItemHerbSeedling, ObjectPool.ObjectType.kPropHerbBag, ObjectPool.ObjectType.kConsumableHerbSeedling, 2, 4),
			(ItemEnum.ItemTreeSeedling, ObjectPool.ObjectType.kPropTreeBag, ObjectPool.ObjectType.kPropTreeSeedling, 1, 5),
			(ItemEnum.ItemAppleTreeSeedling, ObjectPool.ObjectType.kPropAppleTreeBag, ObjectPool.ObjectType.kPropAppleTreeSeedling, 1, 6),
			(ItemEnum.ItemBananaTreeSeedling, ObjectPool.ObjectType.kPropBananaTreeBag, ObjectPool.ObjectType.kPropBananaTreeSeedling, 1, 6),
			(ItemEnum.ItemBlackberryBushSeedling, ObjectPool.ObjectType.kPropBlackberryBushBag, ObjectPool.ObjectType.kPropBlackberryBushSeedling, 1, 6),
			(ItemEnum.ItemConiferSeedling, ObjectPool.ObjectType.kPropConiferBag, ObjectPool.ObjectType.kPropConiferSeedling, 1, 6),
			(ItemEnum.ItemCactus, ObjectPool.ObjectType.kPropCactusSeedlingBag, ObjectPool.ObjectType.kPropCactusSeedling, 1, 6) })
		{
			ItemSeedling seedling = ShopItemPrefab<ItemSeedling>(item, deco, Resource.Petal, petals);
			seedling.targetType = plant;
			seedling.amount = amount;
			Placeable(seedling, bag, "Prefabs/Seedlings/Bags/pref" + item.ToString().Substring(4).Replace("Seedling", string.Empty) + "Bag");
		}

		// The plain props the pool loads for the deco items (PlacedProp).
		const string farm = "Prefabs/Props/FarmObjects/", pirate = "Prefabs/Props/PirateObjects/", west = "Prefabs/Props/CowboyObjects/",
			winter = "Prefabs/Props/WinterObjects/", easter = "Prefabs/Props/EasterObjects/";
		foreach (var (prop, path) in new[] {
			(ObjectPool.ObjectType.kPropBarrow, farm + "pref_barrow"), (ObjectPool.ObjectType.kPropBirdhouse, farm + "pref_birdhouse"),
			(ObjectPool.ObjectType.kPropBrokenWheel, farm + "pref_brokenwheel"), (ObjectPool.ObjectType.kPropHeylevers, farm + "pref_heylevers"),
			(ObjectPool.ObjectType.kPropPinwheel, farm + "pref_pinwheel"), (ObjectPool.ObjectType.kPropScarecrow, farm + "pref_scarecrow"),
			(ObjectPool.ObjectType.kPropBrokenBarrel, "AssetBundles/prefabs.hd_default/prefBrokenBarrelComplete"),
			(ObjectPool.ObjectType.kPropBottle, pirate + "bottle"), (ObjectPool.ObjectType.kPropSteeringWheel, pirate + "steering wheel"),
			(ObjectPool.ObjectType.kPropFigurehead, pirate + "figurehead"), (ObjectPool.ObjectType.kPropBarrel, pirate + "BarrelComplete"),
			(ObjectPool.ObjectType.kPropSaber, pirate + "SaberComplete"), (ObjectPool.ObjectType.kPropAnchor, pirate + "Anker"),
			(ObjectPool.ObjectType.kPropTreasure, pirate + "pref_treasure"), (ObjectPool.ObjectType.kPropFishTrap, pirate + "pref_fishtrap"),
			(ObjectPool.ObjectType.kPropBottleShip, pirate + "pref_bottleship"), (ObjectPool.ObjectType.kPropReeling, pirate + "pref_reeling_complete"),
			(ObjectPool.ObjectType.kPropParrot, pirate + "pref_parrot"), (ObjectPool.ObjectType.kPropAxe, west + "pref_axe"),
			(ObjectPool.ObjectType.kPropGold, west + "pref_gold"), (ObjectPool.ObjectType.kPropLamp, west + "pref_lamp"),
			(ObjectPool.ObjectType.kPropStake, west + "pref_stake"), (ObjectPool.ObjectType.kPropSkeleton, west + "prefSkeletonComplete"),
			(ObjectPool.ObjectType.kPropSkull, west + "prefSkullComplete"), (ObjectPool.ObjectType.kPropLeather, west + "prefLeatherComplete"),
			(ObjectPool.ObjectType.kPropSaddle, west + "pref_saddle"), (ObjectPool.ObjectType.kPropBottles, west + "pref_bottles"),
			(ObjectPool.ObjectType.kPropIceSculpture, winter + "pref_ice_sculptures"), (ObjectPool.ObjectType.kPropSki, winter + "pref_ski"),
			(ObjectPool.ObjectType.kPropSingingSanta, winter + "pref_santa"), (ObjectPool.ObjectType.kPropStreetLight, winter + "pref_streetlights"),
			(ObjectPool.ObjectType.kPropIlluminatedSheep, winter + "pref_lightdeko"), (ObjectPool.ObjectType.kPropEasterBasket, easter + "pref_basket_complete"),
			(ObjectPool.ObjectType.kPropEasterIslandStatue, easter + "pref_statue_easter_island"), (ObjectPool.ObjectType.kPropFabergeEgg, easter + "pref_faberge") })
			StandIn.AddAsset(path, PlacedProp(path.Substring(path.LastIndexOf('/') + 1), prop, new Vector3(0.6f, 0.8f, 0.4f)));
	}

	/// <summary>A shop item placed on the pasture as an object of the pool; bagPath names the prefab the
	/// catalogue holds for that pool type (the seed bags, the shop sheep), null where the world's props have their own.</summary>
	private static void Placeable(ShopItem item, ObjectPool.ObjectType poolType, string bagPath)
	{
		item.itemType = ShopItem.ShopItemType.kTypePlaceableItem;
		item.poolType = poolType;
		if (bagPath == null) return;
		GameObject bag = PrefabObject(bagPath.Substring(bagPath.LastIndexOf('/') + 1), typeof(SpriteRenderer), typeof(PlaceableObjectData), typeof(Prop));
		bag.GetComponent<Prop>().poolType = poolType; // its shop item is found by it (PlaceableObjectData.GetShopItem)
		StandIn.AddAsset(bagPath, bag);
	}

	private static T ShopItemPrefab<T>(ItemEnum item, ShopItem.ShopItemCategory category, Resource resource, int amount) where T : ShopItem
	{
		return (T)ShopItemPrefab(typeof(T), item, category, resource, amount);
	}

	private static ShopItem ShopItemPrefab(Type type, ItemEnum item, ShopItem.ShopItemCategory category, Resource resource, int amount)
	{
		GameObject prefab = PrefabObject(item.ToString(), type);
		ShopItem shopItem = (ShopItem)prefab.GetComponent(type);
		shopItem.itemIdentifier = item;
		shopItem.category = category;
		shopItem.sortingOrder = sSortingOrder++;
		shopItem.itemPrice.Add(new ShopItem.CurrencyPrices(resource, amount));
		ItemTexts(shopItem); // its name and text, as keys of the translation table
		StandIn.AddAsset("Prefabs/Shop/ShopItems/" + item, prefab);
		return shopItem;
	}

	// The items whose keys (Strings.cs) are not spelt as their names: the name's word, after a slash the text's where that is another.
	private static readonly Dictionary<string, string> sItemTexts = new Dictionary<string, string> {
		["Apple"] = "APPLE/FOOD", ["Banana"] = "BANANA/FOOD", ["Blackberry"] = "BLACKBERRY/FOOD", ["MilkBottle"] = "MILK_BOTTLE/DRINK",
		["Water"] = "WATER_BUCKET/DRINK", ["BuySheep"] = "NEW_SHEEP", ["Stove"] = "OVEN", ["Sledge"] = "SLED", ["Ramp"] = "JUMP", ["Reeling"] = "RAIL",
		["StreetLight"] = "STREET_LAMP", ["BottleShip"] = "SHIP_IN_A_BOTTLE", ["BunnyTree"] = "EASTER_BUSH", ["EasterIslandStatue"] = "EASTER_HEAD",
		["FlowerSeedling"] = "FLOWERS", ["GrassSeedling"] = "GRASS", ["HerbSeedling"] = "HERBS", ["TreeSeedling"] = "TREE",
		["ConiferSeedling"] = "CONIFER", ["BlackberryBushSeedling"] = "BLACKBERRY_BUSH", ["HatBasecap"] = "BASEBALL_CAP", ["HatBunny"] = "HAT_BUNNY_EARS",
		["HatChristmas"] = "SANTA_HAT", ["HatEasterBasket"] = "HAT_EASTER_BONNET", ["HatFootball"] = "FOOTBALL_HELMET", ["HatViking"] = "VIKING_HELMET",
		["HatWoolenCap"] = "WOOLLEN_CAP", ["HatZylinder"] = "TOP_HAT", ["HatFemale01"] = "FEMALE_HAT_01", ["HatFemale02"] = "FEMALE_HAT_02",
		["HatFemale03"] = "FEMALE_HAT_03", ["HatFemale04"] = "FEMALE_HAT_04", ["HatFemale05"] = "FEMALE_HAT_05", ["HatFemale06"] = "FEMALE_HAT_06" };

	// The text of a group's items that have none of their own.
	private static readonly Dictionary<ShopItem.ShopItemCategory, string> sGroupTexts = new Dictionary<ShopItem.ShopItemCategory, string> {
		[ShopItem.ShopItemCategory.kSheepHat] = "HEADGEAR", [ShopItem.ShopItemCategory.kSheepColor] = "SHEEP_COLOR", [ShopItem.ShopItemCategory.kDecoObjects] = "DECO" };

	/// <summary>The item's displayName and description: the T_ITEM_NAME_ and T_ITEM_DESC_ keys of the table's words, else of the key
	/// spelling its name (a colour as SHEEP_COLOR_*, a hat's word with or without HAT after it); a text missing, its group's.</summary>
	private static void ItemTexts(ShopItem shopItem)
	{
		string name = shopItem.itemIdentifier.ToString().Substring(4), upper = name.ToUpperInvariant(), hat = upper.Replace("HAT", string.Empty);
		if (!sItemTexts.TryGetValue(name, out string words))
			words = Array.Find(typeof(Strings).GetFields(), f => f.Name.StartsWith("T_ITEM_NAME_")
				&& Array.IndexOf(new[] { upper, "SHEEP" + upper, hat, hat + "HAT" }, f.Name.Substring(12).Replace("_", string.Empty)) >= 0)?.Name.Substring(12);
		string[] word = (words ?? string.Empty).Split('/');
		shopItem.displayName = Key("T_ITEM_NAME_" + word[0]) ?? string.Empty;
		shopItem.description = Key("T_ITEM_DESC_" + word[word.Length - 1]) ?? Key("T_ITEM_DESC_" + sGroupTexts.GetValueOrDefault(shopItem.category)) ?? string.Empty;
	}

	private static string Key(string key)
	{
		return typeof(Strings).GetField(key) != null ? key : null;
	}

	private static T Manager<T>(Transform globalManager, string name) where T : Component
	{
		GameObject go = Child(name, globalManager, Vector3.zero);
		Add<SaveGameObjectManager>(go);
		return Add<T>(go);
	}

	private static EnvironmentData Environment(Environments type, bool unlocked, Color dayTop, Color dayBottom, Color nightTop, Color nightBottom)
	{
		EnvironmentData data = Data<EnvironmentData>();
		Set(data, "mEnumIdentifier", type.ToString()); // its card in the selection popup goes by it
		data.environmentType = type;
		data.unlockedFromStart = unlocked;
		data.priceToBuy = unlocked ? 0 : 40; // happy stars
		data.skyGradientTop = Sky(dayTop, nightTop);
		data.skyGradientBottom = Sky(dayBottom, nightBottom);
		return data;
	}

	/// <summary>A sky gradient as DayController reads it: the day colour at 0, the night colour at 1.</summary>
	private static Gradient Sky(Color day, Color night)
	{
		Gradient sky = new Gradient();
		sky.SetKeys(new[] { new GradientColorKey(day, 0f), new GradientColorKey(night, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
		return sky;
	}

	// ---- the main menu: logo, sheep, ground and the button bar, drawn by the UI camera ----
	private static void BuildMainMenu(Transform hud)
	{
		GameObject root = Child("MainMenu", hud, Vector3.zero);
		MainMenuController menu = Add<MainMenuController>(root);

		GameObject logo = Child("Logo", Child("LogoHolder", root.transform, Vector3.zero).transform, Vector3.zero);
		logo.AddComponent<Animator>();
		Sprite("sun_1_sprite", Child("sun_1_transform", logo.transform, Vector3.zero).transform, Vector3.zero);
		menu.Logo = logo;

		Transform ground = Child("GroundMover", Child("Foreground", root.transform, Vector3.zero).transform, Vector3.zero).transform;
		menu.Ground = Sprite("Ground", ground, Vector3.zero).gameObject;
		menu.Sheep = Sprite("MenuSheep", ground, new Vector3(0.5f, 0.3f, -0.1f)).gameObject;
		menu.Sheep.AddComponent<Animator>();
		Set(menu, "GroundSprites", new[] { menu.Ground.GetComponent<SpriteRenderer>() });
		Set(menu, "GroundQuads", new[] { Quad("GroundQuad", ground, new Vector3(0f, -0.5f, 0f)) });
		menu.decoObjects = new MainMenuController.ForegroundData[4];
		for (int i = 0; i < menu.decoObjects.Length; i++)
		{
			Environments env = (Environments)(i + 1);
			menu.decoObjects[i] = new MainMenuController.ForegroundData { environment = env, material = Art<Material>("Art/MenuGround" + env),
				gameObjects = new[] { Sprite("Deco" + env, ground, new Vector3(-0.5f, 0.2f, -0.1f)).gameObject } };
		}

		Transform bar = Child("ButtonBarMover", Child("ButtonBar", root.transform, Vector3.zero).transform, Vector3.zero).transform;
		Set(menu, "mButtonBackground", Quad("ButtonBackground", bar, new Vector3(0.23f, 0f, 1f)));
		Set(menu, "mOverlay", Quad("Overlay", root.transform, Vector3.zero));

		menu.bounds = new ObjectBounds { minX = -8f, maxX = 8f, minZ = -3f, maxZ = 3f };
		menu.menuSheepPrefab = PrefabObject("MenuSheep", typeof(MainMenuSheep));
		menu.menuCloudPrefab = PrefabObject("MenuCloud", typeof(MainMenuCloud), typeof(CloudShadowMeshGenerator));
		PrefabChild("CloudSprite", menu.menuCloudPrefab, typeof(SpriteRenderer));
		GameObject grass = PrefabObject("prefab_grass_MainMenu", typeof(MainMenuGrass));
		PrefabChild("GrassSprite", grass, typeof(SpriteRenderer));
		Set(grass.GetComponent<MainMenuGrass>(), "sprites", new[] { Art<UnityEngine.Sprite>("Art/MenuGrass") });
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefab_grass_MainMenu", grass);
	}
}
