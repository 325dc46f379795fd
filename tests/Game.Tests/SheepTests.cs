using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The sheep (issue 5): the started game's sheep, driven by frames and fed input. The pasture and
/// the sheep composed below are what the tests in SheepTestsLife.cs still build on.
/// </summary>
public partial class SheepTests : GameTest
{
	private GameObject mSheepRoot;

	/// <summary>The pasture's managers the sheep reads, as the Pasture scene holds them.</summary>
	private void Pasture()
	{
		Camera cam = new GameObject("GameCamera").AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 3.5f, -10f);
		Camera ui = new GameObject("UICamera").AddComponent<Camera>();
		ui.tag = GlobalGameObjects.UI_CAMERA_TAG;
		ui.orthographic = true;
		ui.transform.position = new Vector3(0f, 100f, -10f);
		ui.nearClipPlane = -10f; // popups sit just behind it
		ui.farClipPlane = 20f;
		ui.cullingMask = 1 << LayerMask.NameToLayer("UI");
		GameObject game = new GameObject("Game");
		game.AddComponent<Config>();
		game.AddComponent<StateHandler>();
		game.AddComponent<FlockManager>();
		game.AddComponent<PrefabPreloader>().prefabPaths = new string[0];
		game.AddComponent<ObjectHighlightHandler>();
		game.AddComponent<MainMenuController>();
		game.AddComponent<InputMaster>().defaultGameObject = cam.gameObject;
		cam.gameObject.AddComponent<ModularInputHandler>();
		cam.gameObject.AddComponent<CameraController>();
		game.AddComponent<PopupProvider>();
		game.AddComponent<PauseHandler>();
		game.AddComponent<GamePadHints>();
		game.AddComponent<MessageSystem>();
		GameObject hud = new GameObject("HUD");
		hud.AddComponent<ShopHud>();
		hud.AddComponent<ExperienceDisplay>();
		hud.AddComponent<FlockSizeDisplay>();
		hud.AddComponent<PauseButtonController>();
		hud.AddComponent<ScreenshotDisplay>();
		game.AddComponent<PopupConfiguration>();
		game.AddComponent<TombstoneManager>();
		game.AddComponent<LightningController>();
		game.AddComponent<WoolSpriteProvider>();
		GameObject managers = new GameObject("GlobalManager");
		foreach (Type t in new[] { typeof(PlayerStats), typeof(ResourceManager), typeof(StatisticsManager), typeof(AchievementManager),
			typeof(EnvironmentsManager), typeof(DayController), typeof(ChallengeController), typeof(NotificationController), typeof(TutorialSystem), typeof(WorldConstraints) })
		{
			GameObject go = new GameObject(t.Name);
			go.transform.parent = managers.transform;
			go.AddComponent(t);
		}
		WorldGenerator generator = managers.transform.Find("WorldConstraints").gameObject.AddComponent<WorldGenerator>();
		generator.maxHeight = 1f;
		generator.floorNoise = new Vector2(3f, 3f);
		generator.GenerateFloor();
		DayController day = managers.transform.Find("DayController").GetComponent<DayController>();
		day.sunPosition = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		day.starMaterial = new Material(Shader.Find("Unlit/Transparent"));
		day.skyMaterial = new Material(Shader.Find("Unlit/Transparent"));
		EnvironmentsManager environments = managers.transform.Find("EnvironmentsManager").GetComponent<EnvironmentsManager>();
		environments.startEnvironment = Environments.kFarm;
		environments.environments = new[] { new EnvironmentData("kFarm") { environmentType = Environments.kFarm, unlockedFromStart = true,
			skyGradientTop = new Gradient(), skyGradientBottom = new Gradient() } };
		new GameObject("SunAndMoon");
		managers.transform.Find("ResourceManager").gameObject.AddComponent<ResourceDisplay>().resourceGraphics =
			Array.ConvertAll((Resource[])Enum.GetValues(typeof(Resource)), r => new ResourceDisplay.ResourceGraphics { type = r,
				resourceDisplayPrefab = PrefabWith(r + "Display", typeof(Animator), typeof(SpriteRenderer)), resourceObjectPrefab = PrefabWith(r + "Object", typeof(SpriteRenderer)) });
		mSheepRoot = new GameObject("sheep");
	}

	/// <summary>The pasture with the sheep prefab at its Resources path and the object pool built; Awake has run.</summary>
	private void World(bool newGame = false)
	{
		if (ObjectPool.isInitialized) ObjectPool.GetInstance().Reset();
		StandIn.AddAsset("Prefabs/Sheep/prefab_sheep_man", SheepPrefab(false));
		StandIn.AddAsset("Prefabs/Sheep/prefab_sheep_baby", SheepPrefab(true));
		GameObject roll = PrefabWith("prefab_sheep_man_roll", typeof(Animator));
		Part<SheepPartBody>(roll, "body").AddComponent<SpriteRenderer>().gameObject.AddComponent<SheepSprite>();
		StandIn.AddAsset("Sheep/prefab_sheep_man_roll", roll);
		GameObject birth = PrefabWith("prefab_sheep_baby_birth", typeof(Animator), typeof(SheepBirth));
		Part<Transform>(birth, "cloud_all_transform");
		Part<Transform>(birth, "sheep_transform");
		StandIn.AddAsset("Sheep/prefab_sheep_baby_birth", birth);
		StandIn.AddAsset("Prefabs/Sheep/prefab_sheep_man_flashed", PrefabWith("prefab_sheep_man_flashed", typeof(Animator)));
		GameObject bubble = StandIn.CreatePrefab("prefab_thoughtBubble");
		bubble.AddComponent<ThoughtBubble>();
		Part<SpriteRenderer>(bubble, "icon");
		StandIn.AddAsset("Prefabs/prefab_thoughtBubble", bubble);
		for (int i = 1; i <= 5; i++)
		{
			if (i <= 4) StandIn.AddAsset("AssetBundles/prefabs.hd_default/pref_tombstone_normal_0" + i, TombstonePrefab());
			StandIn.AddAsset("AssetBundles/prefabs.hd_default/pref_tombstone_special_0" + i, TombstonePrefab());
		}
		GameObject beam = StandIn.CreatePrefab("pref_ResurrectionBeam");
		beam.AddComponent<Animator>();
		beam.AddComponent<ResurrectionBeam>();
		Part<SpriteRenderer>(beam, "beam");
		StandIn.AddAsset("Prefabs/tombstone/pref_ResurrectionBeam", beam);
		Scenes.BuildShopPrefabs(); // the host's shop catalogue
		AssetBundleManager.instance.UnloadBundles();
		foreach (string bundle in new[] { "prefabs", "particles.hd_default" })
			for (System.Collections.IEnumerator e = AssetBundleManager.instance.LoadBundle(bundle); e.MoveNext(); ) { }
		StandIn.Compose(() => { Pasture(); if (newGame) new GameObject("SheepSpawner").AddComponent<SheepSpawner>(); });
		ObjectPool.GetInstance().Initialize(true);
		StandIn.Step(0.02f);
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game); // the player is in the pasture
	}

	/// <summary>A sheep out of the pool into the pasture, as the spawner gets one; its Start has run.</summary>
	private FlockSheep Spawn(Vector3 position)
	{
		GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult, 0, false, true, position);
		StandIn.Step(0.02f);
		return sheep.GetComponent<FlockSheep>();
	}

	private static GameObject PrefabWith(string name, params Type[] components)
	{
		GameObject prefab = StandIn.CreatePrefab(name);
		foreach (Type t in components) prefab.AddComponent(t);
		return prefab;
	}

	private static GameObject TombstonePrefab()
	{
		GameObject stone = StandIn.CreatePrefab("pref_tombstone");
		stone.AddComponent<BoxCollider>();
		stone.layer = LayerMask.NameToLayer("RaycastOnly");
		stone.AddComponent<ModularInputHandler>();
		stone.AddComponent<ActivateOnTap>();
		stone.AddComponent<PlaceableObjectData>();
		stone.AddComponent<PlaceableObject>();
		stone.AddComponent<ShadowMeshGenerator>().shadowMaterial = new Material(Shader.Find("Unlit/Transparent"));
		Tombstone tombstone = stone.AddComponent<Tombstone>();
		tombstone.deathIcons = new Tombstone.SpriteForCauseOfDeath[0];
		tombstone.sheepIcons = new[] { Resources.Load<Sprite>("Art/TombstoneSheep") };
		Part<SpriteRenderer>(stone, "death.png");
		Part<SpriteRenderer>(stone, "sheep.png");
		return stone;
	}

	private static T Value<T>(float value, float drift) where T : SheepValue, new()
	{
		T v = new T();
		v.value = value;
		v.valueChangeOverTime = drift;
		v.valueChangeOverTimeTarget = drift;
		return v;
	}

	/// <summary>A grown sheep as its prefab holds it: components, serialized needs and its parts.</summary>
	private static GameObject SheepPrefab(bool baby)
	{
		GameObject sheep = StandIn.CreatePrefab(baby ? "prefab_sheep_baby" : "prefab_sheep_man");
		sheep.tag = "Sheep";
		sheep.layer = LayerMask.NameToLayer("RaycastOnly"); // the input collider
		sheep.AddComponent<BoxCollider>();
		sheep.AddComponent<Animator>();
		FlockSheep flock = sheep.AddComponent<FlockSheep>();
		flock.food = Value<CriticalSheepValue>(60f, -1f);
		flock.water = Value<CriticalSheepValue>(60f, -1f);
		flock.heat = Value<HeatSheepValue>(60f, 0f);
		flock.poison = Value<PoisonSheepValue>(0f, 0f);
		flock.health = Value<HealthSheepValue>(0f, 0f);
		flock.love = Value<SheepValue>(0f, 0f);
		flock.energy = Value<EnergySheepValue>(60f, 0f);
		flock.playValue = Value<PlaySheepValue>(0f, 0f);
		foreach (Type t in new[] { typeof(SheepStateMachine), typeof(PlanController), typeof(SheepMover), typeof(SheepAnimationController),
			typeof(WoolSizeController), typeof(SheepNameDisplay), typeof(ModularInputHandler), typeof(SheepInputHandler), typeof(PullTail),
			typeof(SheepTapped), typeof(SheepToyModule), typeof(LongPressable), typeof(SheepSoundController), typeof(PoisonHandler),
			typeof(SheepRainTarget), typeof(SheepThunderTarget), typeof(SheepNeedHandler), typeof(CollisionController), typeof(ColorizableSheep),
			typeof(ItemEffectController), typeof(ShadowMeshGenerator), baby ? typeof(SaveLoadBabySheepComponent) : typeof(SaveLoadSheepComponent) })
			sheep.AddComponent(t);
		sheep.GetComponent<SheepAnimationController>().isBaby = baby;
		sheep.GetComponent<SheepRainTarget>().rainPrefab = PrefabWith("rain_cloud");
		sheep.GetComponent<ShadowMeshGenerator>().shadowMaterial = new Material(Shader.Find("Unlit/Transparent"));
		Part<SheepPartHead>(sheep, "head").AddComponent<BoxCollider>();
		GameObject body = Part<SheepPartBody>(sheep, "body");
		body.layer = LayerMask.NameToLayer("CollideWithSheep"); // what other sheep and obstacles touch
		body.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.6f, 0.4f);
		Part<SheepPartTail>(sheep, "tail").transform.localPosition = new Vector3(0.45f, 0.1f, 0f); // at its back: it faces -x
		Part<SheepPartPoisonFX>(sheep, "poison");
		GameObject tail = Part<SheepPartTailCollider>(sheep, "tailCollider");
		tail.transform.localPosition = new Vector3(0.45f, 0.1f, 0f);
		tail.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		Part<SheepSprite>(sheep, "sheep.png").AddComponent<SpriteRenderer>();
		Part<SheepWoolSprite>(sheep, "wool.png").AddComponent<SpriteRenderer>();
		return sheep;
	}

	private static GameObject Part<T>(GameObject sheep, string name) where T : Component
	{
		GameObject part = StandIn.CreatePrefab(name);
		part.transform.SetParent(sheep.transform, false);
		part.AddComponent<T>();
		return part;
	}

	/// <summary>A pasture whose player has done the tutorials, with one grown sheep in it.</summary>
	private FlockSheep OneSheep()
	{
		World();
		TutorialsDone();
		return Spawn(Vector3.zero);
	}

	/// <summary>
	/// The tutorials as a save game of a player who has done them all restores them; the sheep
	/// already out lose their need limits, as a solved lesson lifts them.
	/// </summary>
	private static void TutorialsDone()
	{
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.tutorialStates = string.Concat(tutorials.tutorialStates.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries)
			.Select(r => r.Split(',')[0] + ",kStateDone;\n"));
		GlobalGameObjects.FlockManager.mSheeps.ForEach(s => s.ConstrainValues());
	}

	private static ThoughtBubble Bubble()
	{
		return UnityEngine.Object.FindObjectOfType<ThoughtBubble>();
	}

	/// <summary>The started game's sheep, its player past the tutorials as a returning player's save holds them.</summary>
	private static FlockSheep StartedSheep()
	{
		Boot.Start();
		TutorialsDone(); // the lessons keep a sheep alive
		Boot.TapToGame();
		return Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
	}

	[Fact]
	public void NeedsDriftShowTheirBubbleAndLowHealthKillsTheSheep()
	{
		FlockSheep sheep = StartedSheep();
		sheep.water.value = -45f; // thirst, as the pasture has grass for hunger but no water
		sheep.water.valueChangeOverTime = sheep.water.valueChangeOverTimeTarget = -2f;

		StandIn.Run(3f);
		Assert.Null(Bubble());
		StandIn.Run(5f);
		Assert.True(sheep.water.value < -50f);
		Assert.Equal(SheepValue.State.Low, sheep.water.state);
		Assert.Same(sheep.water, sheep.attentionValue);
		Assert.True(Bubble().IsVisible());

		sheep.water.value = 60f; // the sheep drank: the need is met and the bubble goes
		StandIn.Run(0.5f);
		Assert.Null(Bubble());
		Assert.Null(sheep.attentionValue);

		sheep.health.value = -85f;
		StandIn.Run(2f);
		Assert.IsType<StateDying>(sheep.GetComponent<SheepStateMachine>().GetCurrentState());
	}

	[Fact]
	public void WoolGrowsInStepsAndTheScissorsShearIt()
	{
		FlockSheep sheep = StartedSheep();
		WoolSizeController wool = sheep.GetComponent<WoolSizeController>();
		sheep.food.value = sheep.water.value = 80f; // satisfied needs grow the wool counter
		sheep.wool = 14f;
		StandIn.Run(30f);
		Assert.Equal(WoolSizeController.WoolSize.kSize1, wool.GetWoolSize()); // one step, and the counter starts again
		Assert.True(sheep.wool < 5f);

		ShopItem scissors = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemScissors);
		scissors.Unlock(); // as reaching its level does
		ShopItem.CurrencyPrices price = scissors.itemPrice.Single();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.AddResource(price.resource, price.amount, false); // what they cost, as collected
		int before = resources.ResourceAmounts[price.resource], wools = resources.ResourceAmounts[Resource.Wool];
		ShopTests.DragOutOfTheShop(scissors, Camera.main.WorldToScreenPoint(sheep.transform.position));
		Assert.IsType<StateShearWool>(sheep.GetComponent<SheepStateMachine>().GetCurrentState());
		StandIn.Run(5f);
		Assert.Equal(WoolSizeController.WoolSize.kSizeNone, wool.GetWoolSize());
		Assert.Equal(before - price.amount, resources.ResourceAmounts[price.resource]);
		Assert.Equal(wools + 1, resources.ResourceAmounts[Resource.Wool]); // its wool dropped and flew to the bar
	}

	/// <summary>A fed quick tap (press and release within one frame) on a world point.</summary>
	private static void Tap(Vector3 world, Camera camera = null)
	{
		StandIn.SetMousePosition((camera ?? Camera.main).WorldToScreenPoint(world));
		StandIn.PressMouse(0);
		StandIn.ReleaseMouse(0);
		StandIn.Step(0.05f);
		StandIn.Step(0.05f);
	}

	[Fact]
	public void TappingTheSheepTurnsItAround()
	{
		FlockSheep sheep = StartedSheep();
		StandIn.Run(0.5f);
		float facing = sheep.transform.localScale.x;
		Boot.Tap(Camera.main.WorldToScreenPoint(sheep.transform.position));
		StandIn.Run(0.3f);
		SheepStateMachine states = sheep.GetComponent<SheepStateMachine>();
		Assert.IsType<StateTurnAround>(states.GetCurrentState());
		Assert.True(Boot.RunUntil(() => !(states.GetCurrentState() is StateTurnAround), 2f));
		Assert.Equal(-facing, sheep.transform.localScale.x); // turned (it may walk on and turn again later)
	}

	[Fact]
	public void ADeadSheepLeavesATombstoneWhoseReviveSendsAPlayerShortOfGemsToTheGemShopAndPaidShowsItsBeam()
	{
		FlockSheep sheep = StartedSheep();
		string name = sheep.Name;
		sheep.GetComponent<BaseAnimationController>().SetSheepColor(SheepColor.kBlack, true);
		sheep.health.value = -85f;
		StandIn.Run(10f);
		Assert.Equal(0, GlobalGameObjects.FlockManager.GetSheepCount());
		Tombstone stone = UnityEngine.Object.FindObjectOfType<Tombstone>();
		Assert.Equal(name, stone.sheepName);

		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.UseResource(Resource.Gem, resources.ResourceAmounts[Resource.Gem]); // a player short of gems
		Boot.Tap(Camera.main.WorldToScreenPoint(stone.GetComponent<Collider>().bounds.center));
		Boot.TapButton("ButtonYes");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupGems>().GetComponentInChildren<ResourceShopLayout>());
		Boot.TapButton("Back-Button"); // back to the offer
		resources.AddResource(Resource.Gem, 10, false);
		Boot.TapButton("ButtonYes");
		Assert.True(UnityEngine.Object.FindObjectOfType<ResurrectionBeam>().gameObject.activeInHierarchy);
		StandIn.Run(8f);
		Assert.Equal(10 - TombstoneManager.GEM_COST_FOR_REVIVE_MIN, resources.ResourceAmounts[Resource.Gem]);
		FlockSheep back = Assert.Single(GlobalGameObjects.FlockManager.mSheeps);
		Assert.Equal(name, back.Name);
		Assert.Equal(SheepColor.kBlack, back.GetComponent<BaseAnimationController>().GetWoolColorType());
		Assert.Equal(1, back.reviveCount);
		Assert.False(stone.enabled); // the stone went back to the pool
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>A full consumable (100) on the Items layer, as the sheep look for food and water.</summary>
	private static GrowingConsumable Consumable(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("Items");
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		GrowingConsumable consumable = go.AddComponent<GrowingConsumable>();
		consumable.maxConsumeValue = 100f;
		consumable.consumeValue = 100f;
		return consumable;
	}

	[Fact]
	public void AHungrySheepWalksToFoodAndEatsIt()
	{
		FlockSheep sheep = StartedSheep();
		Vector3 spot = sheep.transform.position + new Vector3(2f, 0f, 0f);
		GameObject grass = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kConsumableGrass, 0, false, true, spot); // as the pasture grows it
		ObjectConsumable food = grass.GetComponent<ObjectConsumable>();
		sheep.food.value = -40f;

		Vector3 ateAt = Vector3.one * 100f;
		Assert.True(Boot.RunUntil(() => // until its hunger is met, before the tuft, eaten up, goes back to the pool
		{
			if (sheep.GetComponent<SheepStateMachine>().GetCurrentState() is StateEating) ateAt = sheep.transform.position;
			return sheep.food.value > 0f;
		}, 60f));
		Assert.True(Vector3.Distance(ateAt, grass.transform.position) < 1.5f); // it walked over to the grass
		Assert.True(food.consumeValue < 100f - sheep.food.value);
	}

	[Fact]
	public void AHappySheepJumpsAndLeavesAHappyStar()
	{
		FlockSheep sheep = StartedSheep();
		sheep.mood = 80f;
		bool jumped = false;
		StandIn.Run(10f, StandIn.DefaultFrame, () => jumped |= sheep.GetComponent<SheepStateMachine>().GetCurrentState() is StateHappyStarGain);
		Assert.True(jumped);
		Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceStar));
	}
}
