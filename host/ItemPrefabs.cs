// The items' prefabs and scene values of the Pasture (see Scenes.cs): the shop chest's tap target,
// the pickups, the consumables and their spawn data, the balloons and the challenge data, the
// tutorial display, the preloaded prefabs, the debug windows, the store's product ids, the
// resource shop layouts, the world props and the shop's category list. Data only: objects,
// components, serialized values and blank placeholder art, as the prefabs and the scene hold them.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Called by BuildPasture once the scene's objects are in place (before Awake).</summary>
	private static void BuildItemPrefabs()
	{
		GameObject game = GameObject.Find("Game");
		ChestTapTarget();
		PickupPrefabs();
		ConsumablePrefabs(game.GetComponent<ConsumablesSpawnManager>());
		BalloonPrefabs();
		ChallengeValues(GameObject.Find("ChallengeController").GetComponent<ChallengeController>());
		Add<TutorialDisplay>(GameObject.Find("TutorialSystem"));
		Preloader(game);
		DebugWindows(game);
		game.GetComponent<InAppPurchaseManager>().items = new[] {
			new InAppPurchaseData { identifier = InAppPurchaseData.Identifier.kRemoveAds, productId = "remove_ads" } };
		ResourceShopLayouts();
		PropPrefabs();
		ShopCategories();
		PopupPrefabs();
		WorldPrefabs();
		ChallengePrefabs();
		TutorialPrefabs();
	}

	// Each area's further prefabs, in a file of its own (PopupPrefabs.cs, WorldPrefabs.cs, ...).
	static partial void PopupPrefabs();
	static partial void WorldPrefabs();
	static partial void ChallengePrefabs();
	static partial void TutorialPrefabs();

	private static int Layer(string name) { return LayerMask.NameToLayer(name); }

	/// <summary>An input collider of the world: a box on RaycastOnly, with the modular handler and a tap module.</summary>
	private static void TapTarget(GameObject go, Vector3 size, string layer = "RaycastOnly")
	{
		go.layer = Layer(layer);
		go.AddComponent<BoxCollider>().size = size;
		Add<ModularInputHandler>(go);
		Add<ActivateOnTap>(go);
	}

	/// <summary>A prop placed on the pasture from the shop: a sprite, a tap target and a place on the pasture; its pool
	/// type finds its shop item, and a long press picks it up to move it again.</summary>
	private static GameObject PlacedProp(string name, ObjectPool.ObjectType poolType, Vector3 size)
	{
		GameObject prop = PrefabObject(name, typeof(SpriteRenderer));
		TapTarget(prop, size);
		foreach (Type t in new[] { typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(ShadowMeshGenerator), typeof(LongPressable), typeof(Prop) })
			Serialized(prop.AddComponent(t), t.Name, 0);
		prop.GetComponent<Prop>().poolType = poolType;
		return prop;
	}

	// ---- the shop chest: a tap on it opens the shop (ShopChestController registers with its ActivateOnTap);
	// the back band's sprite marks the shop's right edge (ShopHud.GetCurrentWidth); the big chest's
	// front carries the discount sign (ShopHud.OnDiscountChanged); the chest's open and close animation, which the Animator
	// stand-in doesn't play, moves the front band, the item list's centre line (ShopHud.UpdateItemLocation), out by half the
	// back band's 1-unit width (the shop's width) while the shop is open, so the list lies right of the back band, and back
	// past the chest when it closes, so the closed list lies off the screen's left ----
	private static void ChestTapTarget()
	{
		ShopHud shop = GameObject.Find("ShopHud").GetComponent<ShopHud>();
		shop.shopOpenStateChangedCallback += () => shop.GetChest().transform.Find("chest_big_transform/band_front/band_front_sprite").localPosition = new Vector3(shop.shopVisible ? 0.5f : -1f, 0f, 0f);
		GameObject chest = shop.chestPrefab;
		TapTarget(chest, new Vector3(0.3f, 0.3f, 0.2f), "UI");
		PrefabChild("band_back_sprite", chest.GetComponentInChildren<ShopPartBandBack>(true).gameObject, typeof(SpriteRenderer));
		GameObject big = chest.transform.Find("chest_big").gameObject;
		big.name = "chest_big_transform";
		PrefabChild("chest_front_transform", big, typeof(SpriteRenderer));
	}

	// ---- pickups the pool hands out: they hop out, are tapped or collect themselves, and fly to the bar ----
	private static void PickupPrefabs()
	{
		Pickup<ResourceInputHandler>("GemResource", Resource.Gem);
		Pickup<ResourceInputHandler>("StarResource", Resource.HappyStars);
		Pickup<PetalInputHandler>("PetalResource", Resource.Petal);
		Pickup<WoodInputHandler>("WoodResource", Resource.Wood);
		Pickup<WoolInputHandler>("WoolResource", Resource.Wool);
		// The happy star a happy sheep leaves: it rises, and collected it plays its end and sends a StarResource off.
		GameObject star = Pickup<HappyStarInputHandler>("prefabHappyStar", Resource.HappyStars);
		Add<Animator>(star);
	}

	private static GameObject Pickup<T>(string name, Resource resource) where T : ResourceInputHandler
	{
		GameObject pickup = PrefabObject(name, typeof(SpriteRenderer));
		pickup.layer = Layer("RaycastOnly");
		pickup.AddComponent<SphereCollider>().radius = 0.25f;
		Add<ModularInputHandler>(pickup);
		Add<ActivateOnTap>(pickup);
		Add<T>(pickup).resourceType = resource;
		Add<PhysicObject>(pickup);
		StandIn.AddAsset("Prefabs/InGameResources/" + name, pickup);
		return pickup;
	}

	// ---- consumables: one prefab per variation in the "prefabs" bundle, and the spawn data ----
	private static void ConsumablePrefabs(ConsumablesSpawnManager spawner)
	{
		Consumables(ObjectPool.ObjectType.kConsumableGrass, "prefGrass_0", "Grass", 4, 100f, c => c.foodFactor = 1f);
		Consumables(ObjectPool.ObjectType.kConsumableClover, "prefClover_0", "Clover", 4, 100f, c => { c.foodFactor = 1f; c.moodFactor = 0.5f; });
		Consumables(ObjectPool.ObjectType.kConsumableFlower, "prefFlower_0", "Flower", 2, 100f, c => { c.foodFactor = 0.5f; c.loveFactor = 1f; });
		Consumables(ObjectPool.ObjectType.kConsumableMushroom, "prefMushroom_0", "Mushroom", 3, 100f, c => { c.foodFactor = 0.5f; c.poisonFactor = 1f; Add<ThunderTarget>(c.gameObject); });
		Consumables(ObjectPool.ObjectType.kConsumableHerb, "prefHerb_0", "Herb", 4, 100f, c => { c.foodFactor = 0.25f; c.poisonFactor = -1f; c.healthFactor = 0.5f; });
		// A seed bag of the shop plants these very plants (ItemSeedling): a flower (its petals picked, TutorialPrefabs), grass, a herb.
		foreach (var (seedling, plant) in new[] { ("prefFlowerSeedling", "prefFlower_01"), ("prefFlowerSeedlingBig", "prefFlower_02"),
			("prefGrassSeedling", "prefGrass_01"), ("prefHerbSeedling", "prefHerb_01") })
			StandIn.AddAsset("AssetBundles/prefabs.hd_default/" + seedling, Resources.Load<GameObject>("AssetBundles/prefabs.hd_default/" + plant));

		Spawn(spawner.grass, 12, 20f, 40f);
		Spawn(spawner.clovers, 4, 40f, 80f);
		Spawn(spawner.flowers, 6, 30f, 60f);
		Spawn(spawner.mushrooms, 3, 60f, 120f);
		Spawn(spawner.herbs, 3, 60f, 120f);
	}

	private static void Consumables(ObjectPool.ObjectType type, string prefix, string typeName, int variations, float max, Action<ObjectConsumable> factors)
	{
		for (int i = 1; i <= variations; i++)
		{
			GameObject prefab = PrefabObject(prefix + i);
			prefab.layer = Layer("Items");
			prefab.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.4f);
			ObjectConsumable consumable = Add<ObjectConsumable>(prefab);
			consumable.poolType = type;
			consumable.consumableTypeName = typeName + i;
			consumable.maxConsumeValue = max;
			consumable.consumeValue = max;
			factors(consumable);
			consumable.visual = PrefabChild("visual", prefab, typeof(SpriteRenderer)).transform;
			StandIn.AddAsset("AssetBundles/prefabs.hd_default/" + prefix + i, prefab);
		}
	}

	private static void Spawn(ConsumablesSpawnManager.ConsumableSpawnData data, int maxObjects, float minTime, float maxTime)
	{
		data.maxObjects = maxObjects;
		data.minTimeBetweenSpawns = minTime;
		data.maxTimeBetweenSpawns = maxTime;
	}

	// ---- balloons of the challenges and tutorials: a tap target with a progress bar ----
	private static void BalloonPrefabs()
	{
		Balloon<ChallengeBalloon>("Challenge_Balloon_01");
		Balloon<ChallengeGemBalloon>("Gem_Challenge_Balloon");
		Balloon<TutorialBalloon>("Tutorial_Balloon");
	}

	private static void Balloon<T>(string name) where T : BalloonModule
	{
		GameObject balloon = PrefabObject(name, typeof(SpriteRenderer));
		TapTarget(balloon, new Vector3(0.6f, 0.8f, 0.2f));
		Add<T>(balloon);
		PrefabChild("Icon", balloon, typeof(SpriteRenderer)).transform.localPosition = new Vector3(0f, 0.1f, -0.01f);
		PrefabChild("ProgressBar", balloon, typeof(ProgressBar)).transform.localPosition = new Vector3(0f, -0.3f, -0.01f);
		StandIn.AddAsset("Prefabs/Balloons/" + name, balloon);
	}

	// ---- the challenge controller's inspector data: the countdown's bounds (seconds), an icon per challenge type, and the
	// rewards paid in other resources ----
	private static void ChallengeValues(ChallengeController challenges)
	{
		Set(challenges, "MIN_TIME_BETWEEN_CHALLENGES", 60f);
		Set(challenges, "DEFAULT_TIME_BETWEEN_CHALLENGES", 180f);
		Set(challenges, "MAX_TIME_BETWEEN_CHALLENGES", 600f);
		challenges.ChallengeIcons = typeof(Challenge).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Challenge)) && !t.IsAbstract)
			.OrderBy(t => t.Name).Select(t => new ChallengeController.ChallengeIcon { TypeName = t.Name,
				Icon = Art<UnityEngine.Sprite>("Art/" + t.Name), OverlayIcon = Art<UnityEngine.Sprite>("Art/" + t.Name + "Overlay"), OverlayColor = Color.white }).ToArray();
		challenges.Rewards = new[] {
			Reward<ChallengeCollectWool>(Resource.Wool), Reward<ChallengeCollectWood>(Resource.Wood), Reward<ChallengeCollectPetals>(Resource.Petal) };
		challenges.tutorialBalloonPrefab = Resources.Load<GameObject>("Prefabs/Balloons/Tutorial_Balloon");
		challenges.challengeBalloonPrefab = Resources.Load<GameObject>("Prefabs/Balloons/Challenge_Balloon_01");
		challenges.gemChallengeBalloon = Resources.Load<GameObject>("Prefabs/Balloons/Gem_Challenge_Balloon");
	}

	private static ChallengeController.ChallengeRewardType Reward<T>(Resource resource) where T : Challenge
	{
		return new ChallengeController.ChallengeRewardType { typeName = typeof(T).Name, resource = resource };
	}

	// ---- the prefabs loaded through the preloader: the gamepad's highlight cursor (four corner sprites) ----
	private static void Preloader(GameObject game)
	{
		GameObject cursor = PrefabObject("HighlightCursor");
		foreach (string corner in new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" })
			PrefabChild("Corner" + corner, cursor, typeof(SpriteRenderer));
		StandIn.AddAsset("Prefabs/HighlightCursor", cursor);
		Add<PrefabPreloader>(game).prefabPaths = new[] { "Prefabs/HighlightCursor", "Prefabs/PopupLayouts/ResourceShop", "Prefabs/PopupLayouts/ResourceShopGem" };
	}

	// ---- the debug windows under the OnScreenWindowManager (shown in debug builds) ----
	private static void DebugWindows(GameObject game)
	{
		foreach (Type window in new[] { typeof(OnScreenCheatWindow), typeof(OnScreenFrameRate), typeof(OnScreenDaytime) })
			Serialized(Child(window.Name, game.transform, Vector3.zero).AddComponent(window), window.Name, 0);
	}

	// ---- the resource shop popups' layouts and the gem shop's (PopupGems): the grid root with its ResourceShopLayout ----
	private static void ResourceShopLayouts()
	{
		foreach (string name in new[] { "ResourceShop", "ResourceShopGem", "GemShop" })
		{
			GameObject layout = PrefabObject(name, typeof(ResourceShopLayout));
			StandIn.AddAsset("Prefabs/PopupLayouts/" + name, layout);
		}
	}

	// ---- world props the pool loads, most used first ----
	private static void PropPrefabs()
	{
		// The campfire: the prop (its pool type finds its shop item), fire, its decay, the light with its shadow
		// material, a tap target and a place on the pasture.
		GameObject fire = PrefabObject("prefFireDecay", typeof(SpriteRenderer));
		TapTarget(fire, new Vector3(0.6f, 0.5f, 0.4f));
		Add<Prop>(fire).poolType = ObjectPool.ObjectType.kPropCampfire;
		Add<LongPressable>(fire); // a long press picks it up to move it again (Prop)
		foreach (Type t in new[] { typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(ShadowMeshGenerator), typeof(LightMeshGenerator),
			typeof(FireController), typeof(FireDecayHandler), typeof(CampFireController) })
			Serialized(fire.AddComponent(t), t.Name, 0);
		fire.GetComponent<CampFireController>().logLightRenderer = PrefabChild("logLight", fire, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		fire.GetComponent<CampFireController>().logShadows = PrefabChild("logShadows", fire, typeof(SpriteRenderer));
		GameObject zone = PrefabChild("LightZone", fire, typeof(LightZone)); // warms what stands within its trigger
		zone.layer = Layer("ColorZone");
		SphereCollider warmth = zone.AddComponent<SphereCollider>();
		warmth.isTrigger = true;
		warmth.radius = 1f;
		fire.GetComponent<FireDecayHandler>().minutesToDecay = 60f; // an hour of burning wears it out
		fire.GetComponent<FireDecayHandler>().minutesToBeRemoved = 10f; // worn out, it waits that long to be rebuilt
		fire.AddComponent<FireRainTarget>(); // rain puts it out
		GameObject complete = PrefabChild("Complete_Root", fire);
		PrefabChild("ScalingHelper", complete, typeof(SpriteRenderer));
		fire.GetComponent<FireDecayHandler>().completeObject = complete; // what the rebuild shows and bounces
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefFireDecay", fire);

		// The water placed from the shop: the bucket and the watering can are water a thirsty sheep finds and drinks
		// (Consumable.FindWater, the Items layer); the well is a prop whose water stands in its child.
		foreach (var (name, type, water) in new[] { ("prefBucket", ObjectPool.ObjectType.kDefaultWaterBucket, 100f),
			("prefab_watercan_fx", ObjectPool.ObjectType.kConsumableWateringCan, 50f) })
		{
			GameObject prefab = PrefabObject(name, typeof(SpriteRenderer), typeof(PlaceableObjectData), typeof(PlaceableObject));
			StandIn.AddAsset("AssetBundles/prefabs.hd_default/" + name, Water(prefab, type, water));
		}
		GameObject well = PlacedProp("prefWellDecay", ObjectPool.ObjectType.kPropWell, new Vector3(0.8f, 1f, 0.4f));
		Add<WellController>(well);
		Water(PrefabChild("Water", well), ObjectPool.ObjectType.kPropWell, 500f);
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefWellDecay", well);

		// The cloud: dragged on the Clouds layer, sized and raining.
		GameObject cloud = PrefabObject("Cloud");
		cloud.layer = Layer("Clouds");
		cloud.AddComponent<BoxCollider>();
		foreach (Type t in new[] { typeof(ModularInputHandler), typeof(Dragable), typeof(CloudShadowMeshGenerator),
			typeof(Cloud.CloudSizeController), typeof(Cloud.RainController) })
			Serialized(cloud.AddComponent(t), t.Name, 0);
		PrefabChild("CloudSprite", cloud, typeof(SpriteRenderer));
		StandIn.AddAsset("Prefabs/Cloud/Cloud", cloud);
	}

	/// <summary>Water on the Items layer: a consumable that gives only water, its surface sinking as it is drunk.</summary>
	private static GameObject Water(GameObject go, ObjectPool.ObjectType type, float amount)
	{
		go.layer = Layer("Items");
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.4f, 0.4f);
		ObjectConsumable water = Add<ObjectConsumable>(go);
		water.poolType = type;
		water.consumableTypeName = type.ToString().Substring(1);
		water.maxConsumeValue = amount;
		water.consumeValue = amount;
		water.waterFactor = 1f;
		water.visual = PrefabChild("visual", go, typeof(SpriteRenderer)).transform;
		return go;
	}

	// ---- the shop holder prefab's category list: icon, back icon, headline and text of each category;
	// and the resource manager's price tag icon of each resource ----
	private static void ShopCategories()
	{
		GameObject.Find("ResourceManager").GetComponent<ResourceManager>().shopResourceIcons = Array.ConvertAll((Resource[])Enum.GetValues(typeof(Resource)),
			r => new ResourceManager.ResourceIcon { resource = r, icon = Art<UnityEngine.Sprite>("Art/ShopIcon" + r) });
		ShopItemHolder holder = Resources.Load<GameObject>("Prefabs/prefabShopItemHolder").GetComponent<ShopItemHolder>();
		holder.categoryIcons.Clear();
		Category(holder, ShopItem.ShopItemCategory.kNone, "SHEEP", "SHEEP");
		Category(holder, ShopItem.ShopItemCategory.kSheepItem, "SHEEP", "SHEEP");
		Category(holder, ShopItem.ShopItemCategory.kSheepColor, "SHEEP", "SHEEP");
		Category(holder, ShopItem.ShopItemCategory.kSheepHat, "HATS", "SHEEP");
		Category(holder, ShopItem.ShopItemCategory.kDecoObjects, "DECO", "BUILDINGS");
		Category(holder, ShopItem.ShopItemCategory.kBackground, "ENVIRONMENT", "ENVIRONMENT");
	}

	private static void Category(ShopItemHolder holder, ShopItem.ShopItemCategory category, string name, string description)
	{
		holder.categoryIcons.Add(new ShopItemHolder.CategoryIcon(category, Art<UnityEngine.Sprite>("Art/Category" + category),
			Art<UnityEngine.Sprite>("Art/CategoryBack" + category), "T_CATEGORY_NAME_" + name, "T_CATEGORY_DESC_" + description, Environments.kUndefined));
	}
}
