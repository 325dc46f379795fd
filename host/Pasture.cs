// The Pasture scene's contents (see Scenes.cs): cameras, world, managers, HUD and the main menu.
// Loaded additively under the loading scene. Managers that are saved sit under GlobalManager with a
// SaveGameObjectManager; the save files name them by object name.
using System;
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
		limitter.limitsRight = new[] { PastureLimit(2f, 2, 10), PastureLimit(2f, 3, 20) };
		WorldGenerator generator = Add<WorldGenerator>(constraints.gameObject);
		generator.maxHeight = 1f;
		generator.floorNoise = new Vector2(3f, 3f);
		generator.GenerateFloor();
		Child("SunAndMoon", null, new Vector3(0f, 10f, 10f));

		// ---- HUD (UI layer, in front of the UI camera) ----
		Transform hud = Child("HUD", null, uiCamera.transform.position + new Vector3(0f, 0f, 10f)).transform;
		hud.gameObject.layer = ui;
		ShopHud shop = Add<ShopHud>(Child("ShopHud", hud, Vector3.zero));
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

	// ---- the shop catalogue: the holder prefab and one prefab per item under Prefabs/Shop/ShopItems ----
	private static void BuildShopPrefabs()
	{
		GameObject holder = PrefabObject("prefabShopItemHolder", typeof(ShopItemHolder));
		foreach (ShopItem.ShopItemCategory category in Enum.GetValues(typeof(ShopItem.ShopItemCategory)))
			holder.GetComponent<ShopItemHolder>().categoryIcons.Add(new ShopItemHolder.CategoryIcon(category, Art<UnityEngine.Sprite>("Art/Category" + category),
				Art<UnityEngine.Sprite>("Art/CategoryBack" + category), "T_SHOP_CATEGORY", "T_SHOP_CATEGORY", Environments.kUndefined));
		StandIn.AddAsset("Prefabs/prefabShopItemHolder", holder);
		ShopItemPrefab<ItemFood>(ItemEnum.ItemApple, ShopItem.ShopItemCategory.kSheepItem).foodValue = 30f;
		ShopItemPrefab<ItemSetColor>(ItemEnum.ItemColorBlue, ShopItem.ShopItemCategory.kSheepColor);
		ShopItemPrefab<ItemSetHat>(ItemEnum.ItemHatBasecap, ShopItem.ShopItemCategory.kSheepHat);
		// The campfire and the swing are dragged out of the shop and placed: the pool's props.
		PlaceableItem(ItemEnum.ItemCampFire, ObjectPool.ObjectType.kPropCampfire);
		PlaceableItem(ItemEnum.ItemSwing, ObjectPool.ObjectType.kPropSwing);
	}

	private static void PlaceableItem(ItemEnum item, ObjectPool.ObjectType poolType)
	{
		ItemPlaceable placeable = ShopItemPrefab<ItemPlaceable>(item, ShopItem.ShopItemCategory.kDecoObjects);
		placeable.itemType = ShopItem.ShopItemType.kTypePlaceableItem;
		placeable.poolType = poolType;
	}

	private static T ShopItemPrefab<T>(ItemEnum item, ShopItem.ShopItemCategory category) where T : ShopItem
	{
		GameObject prefab = PrefabObject(item.ToString(), typeof(T));
		T shopItem = prefab.GetComponent<T>();
		shopItem.itemIdentifier = item;
		shopItem.category = category;
		shopItem.itemPrice.Add(new ShopItem.CurrencyPrices(Resource.Gem, 1));
		StandIn.AddAsset("Prefabs/Shop/ShopItems/" + item, prefab);
		return shopItem;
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
