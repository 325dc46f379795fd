using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's jobs (issue 9): terrain, day and night, weather, pasture, environments, props.
/// Each test composes the world's objects as the Pasture scene holds them (host/Pasture.cs) and
/// drives them with frames and fed input.
/// </summary>
public partial class WorldTests : GameTest
{
	private WorldConstraints mConstraints;
	private WorldGenerator mGenerator;

	/// <summary>The scene's objects the world needs, as host/Pasture.cs composes them (cameras,
	/// input, state, the cloud managers, the environments and the "World" object with the floor
	/// chunks the editor generated into the scene), after the loading screen's part: bundles loaded
	/// and the object pool built (SaveGameManager.LoadAssetBundles, InitObjectPool).</summary>
	private void World()
	{
		Prefab("AssetBundles/prefabs.hd_default/prefStoneLimitter", typeof(BoxCollider), typeof(ModularInputHandler));
		GameObject cloud = Prefab("Prefabs/Cloud/Cloud", typeof(BoxCollider), typeof(ModularInputHandler), typeof(Dragable),
			typeof(Cloud.CloudSizeController), typeof(Cloud.RainController));
		cloud.layer = LayerMask.NameToLayer("Clouds");
		foreach (string bundle in new[] { "prefabs", "particles.hd_default" })
			for (System.Collections.IEnumerator load = AssetBundleManager.instance.LoadBundle(bundle); load.MoveNext();) { }
		StandIn.Compose(() =>
		{
			GameObject uiCamera = new GameObject("UICamera");
			uiCamera.tag = GlobalGameObjects.UI_CAMERA_TAG;
			uiCamera.transform.position = new Vector3(0f, 100f, -10f);
			uiCamera.AddComponent<Camera>().orthographic = true;
			GameObject gameCamera = new GameObject("GameCamera");
			gameCamera.tag = "MainCamera";
			gameCamera.transform.position = new Vector3(0f, 3.5f, -10f);
			gameCamera.AddComponent<Camera>();
			gameCamera.AddComponent<ModularInputHandler>();
			GameObject game = new GameObject("Game");
			game.AddComponent<Config>();
			game.AddComponent<StateHandler>();
			game.AddComponent<InputMaster>().defaultGameObject = gameCamera;
			game.AddComponent<PauseHandler>();
			game.AddComponent<GamePadHints>();
			game.AddComponent<FlockManager>();
			game.AddComponent<Cloud.CloudMaster>();
			game.AddComponent<Cloud.CloudDensityController>();
			game.AddComponent<Cloud.CloudSpriteProvider>();
			game.AddComponent<LightningController>();
			game.AddComponent<TutorialSystem>();
			EnvironmentsManager environments = new GameObject("EnvironmentsManager").AddComponent<EnvironmentsManager>();
			environments.startEnvironment = Environments.kFarm;
			environments.environments = new[] { new EnvironmentData("kFarm") { environmentType = Environments.kFarm, unlockedFromStart = true,
				skyGradientTop = new Gradient(), skyGradientBottom = new Gradient() } };
			GameObject world = new GameObject("World");
			mConstraints = world.AddComponent<WorldConstraints>();
			world.AddComponent<PastureLimitter>();
			mGenerator = world.AddComponent<WorldGenerator>();
			mGenerator.maxHeight = 1f;
			mGenerator.floorNoise = new Vector2(3f, 3f);
			mGenerator.GenerateFloor();
		});
		if (ObjectPool.isInitialized) ObjectPool.GetInstance().Reset();
		ObjectPool.GetInstance().Initialize(true);
		StandIn.Step(0.02f);
	}

	/// <summary>A prefab at a Resources path with these components (what the project's art holds).</summary>
	private static GameObject Prefab(string path, params System.Type[] components)
	{
		GameObject prefab = StandIn.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
		foreach (System.Type t in components) prefab.AddComponent(t);
		StandIn.AddAsset(path, prefab);
		return prefab;
	}

	/// <summary>Fails with the logged exceptions and errors, if any.</summary>
	private void NoFaults()
	{
		List<string> faults = Log.FindAll(l => l.Key == LogType.Exception || l.Key == LogType.Error).ConvertAll(l => l.Value);
		Assert.True(faults.Count == 0, string.Join("\n", faults));
	}

	[Fact]
	public void Terrain_ground_height_follows_the_floor_and_a_prop_stands_on_it()
	{
		World();
		StandIn.Step(0.02f);
		NoFaults();
		// The floor is hilly: heights differ over the pasture, and a point between vertices lies
		// between the heights of its quad's corners.
		List<float> heights = new List<float>();
		for (float x = -9f; x <= 9f; x += 1.5f) heights.Add(mGenerator.GetGroundHeight(x, 0f));
		Assert.True(heights.Exists(h => System.Math.Abs(h - heights[0]) > 0.01f));

		// A prop put on the pasture settles on the ground there.
		GameObject prop = new GameObject("Prop");
		prop.AddComponent<BoxCollider>();
		prop.transform.position = new Vector3(2.3f, 3f, 0.7f);
		PhysicObject physics = prop.AddComponent<PhysicObject>();
		StandIn.Run(5f);
		Assert.True(physics.isGrounded);
		Assert.Equal(mGenerator.GetGroundHeight(prop.transform.position), prop.transform.position.y, 3);
	}

	/// <summary>Drags with the mouse (or a finger) from one world point to another, a frame a step.</summary>
	private static void Drag(Vector3 from, Vector3 to)
	{
		Camera camera = Camera.main;
		StandIn.SetMousePosition(camera.WorldToScreenPoint(from));
		StandIn.PressMouse(0);
		StandIn.Step(0.02f);
		for (int i = 1; i <= 10; i++)
		{
			StandIn.SetMousePosition(camera.WorldToScreenPoint(Vector3.Lerp(from, to, i / 10f)));
			StandIn.Step(0.02f);
		}
		StandIn.ReleaseMouse(0);
		StandIn.Step(0.02f);
	}

	/// <summary>The clouds the wind has brought into the game camera's view over the pasture (a drag keeps
	/// a cloud within its bounds), the biggest first.</summary>
	private static List<Cloud.CloudSizeController> CloudsInView()
	{
		List<Cloud.CloudSizeController> clouds = Cloud.CloudSizeController.GetActiveClouds().FindAll(c =>
		{
			Vector3 point = Camera.main.WorldToScreenPoint(c.transform.position);
			return point.z > 0f && point.x > 50f && point.x < Screen.width - 50f && point.y < Screen.height - 50f
				&& GlobalGameObjects.WorldConstraints.IsInWorldBounds(c.transform.position);
		});
		clouds.Sort((a, b) => b.GetSize() - a.GetSize());
		return clouds;
	}

	[Fact]
	public void Weather_clouds_drift_in_and_dragged_onto_each_other_merge_into_a_rain_then_a_thunder_cloud()
	{
		Boot.Start();
		Boot.TapToGame();
		Cloud.CloudSizeController cloud = null;
		bool rained = false;
		while (cloud == null || !cloud.IsThunderCloud())
		{
			List<Cloud.CloudSizeController> clouds = CloudsInView();
			if (clouds.Count < 2)
			{
				Assert.True(Time.time < 600f, "no clouds to merge");
				StandIn.Run(1f, 0.25f);
				continue;
			}
			int size = clouds[0].GetSize() + clouds[1].GetSize();
			Drag(clouds[1].transform.position, clouds[0].transform.position); // the next biggest onto the biggest
			cloud = Cloud.CloudSizeController.GetActiveClouds().Find(c => c.GetSize() == size);
			Assert.NotNull(cloud);
			rained |= cloud.IsRainCloud() && cloud.IsRaining();
		}
		NoFaults();
		Assert.True(rained);
		Assert.True(Cloud.CloudSizeController.GetActiveClouds().Count >= 2); // the rest of the sky
	}

	[Fact]
	public void Day_and_night_time_advances_and_the_sky_and_what_reads_the_day_time_follow()
	{
		Boot.Start();
		Boot.TapToGame();
		DayController day = GlobalGameObjects.DayController;
		Transform lamp = null;
		StandIn.Compose(() =>
		{
			lamp = new GameObject("Lamp").transform;
			ScaleByDaytime scaler = lamp.gameObject.AddComponent<ScaleByDaytime>();
			scaler.scaleDay = Vector3.one;
			scaler.scaleNight = Vector3.zero;
			scaler.transforms = new[] { lamp };
		});
		float start = day.timeValue;
		Color noon = day.skyMaterial.GetColor("_PrimaryColor");
		StandIn.Run(30f);
		NoFaults();
		Assert.True(noon.b > noon.r); // a blue sky at noon, darkening towards the evening
		Assert.True(day.skyMaterial.GetColor("_PrimaryColor").b < noon.b);
		Assert.Equal(start + 30f / day.dayDuration, day.timeValue, 2);
		float sun = day.sunPosition.Evaluate(day.timeValue);
		Assert.Equal(sun, DayController.dayTimeValue, 3);
		Assert.Equal(1f - sun, Shader.GetGlobalFloat("_Saturation"), 3);
		Assert.Equal(sun, lamp.localScale.x, 3);
	}

	/// <summary>A player back in the game after the pasture lesson: the signs stand at the fence from this start.</summary>
	private void StartWithSigns()
	{
		Boot.Start();
		Boot.TapToGame();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.tutorialStates = System.Text.RegularExpressions.Regex.Replace(tutorials.tutorialStates, "TutorialIncreasePasture,\\w+", "TutorialIncreasePasture,kStateDone");
		Application.Quit();
		NewPlayer();
		Log.Clear(); // the first run's teardown (its resource bar's OnDestroy faults: another area's)
		Boot.Start();
		Boot.TapToGame();
	}

	/// <summary>Taps the sign on that side of the fence and pays for the larger pasture.</summary>
	private static void PayAtSign(PastureLimitter.PastureSide side)
	{
		GameObject sign = System.Linq.Enumerable.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropIncreasePastureSign),
			s => s.GetComponent<PastureIncreaseHandler>().side == side);
		Boot.Tap(Camera.main.WorldToScreenPoint(sign.GetComponent<Collider>().bounds.center));
		StandIn.Run(1f);
		Boot.TapButton("ButtonYes");
		StandIn.Run(3f);
	}

	[Fact]
	public void Pasture_fence_sets_the_flock_maximum_and_paying_at_the_sign_for_a_larger_pasture_enlarges_it()
	{
		StartWithSigns();
		PastureLimitter limitter = GlobalGameObjects.PastureLimitter;
		Assert.Equal(limitter.maxFlockSizeOnStart, GlobalGameObjects.FlockManager.maxSheep);
		Assert.NotEmpty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropPastureLimitter));
		WorldConstraints world = GlobalGameObjects.WorldConstraints;
		float right = world.worldMax.x;
		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		Assert.True(limitter.signsVisible);

		PayAtSign(PastureLimitter.PastureSide.kSideRight);
		NoFaults();
		Assert.Equal(right + limitter.limitsRight[0].pastureIncrease, world.worldMax.x, 3);
		Assert.Equal(limitter.maxFlockSizeOnStart + limitter.limitsRight[0].flockIncrease, GlobalGameObjects.FlockManager.maxSheep);
		Assert.Equal(gems - limitter.limitsRight[0].price[0].amount, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
	}

	[Fact]
	public void Prop_physics_a_thrown_prop_bounces_and_comes_to_rest_on_the_ground_within_the_pasture()
	{
		World();
		GameObject prop = new GameObject("Ball");
		prop.AddComponent<BoxCollider>();
		prop.transform.position = new Vector3(mConstraints.worldMax.x - 2f, 4f, 0f);
		PhysicObject physics = prop.AddComponent<PhysicObject>();
		physics.clampInsidePastureBounds = true;
		int impacts = 0, clamps = 0;
		bool bounced = false;
		physics.OnImpact += v => impacts++;
		physics.OnClampedInPasture += v => clamps++;
		StandIn.Step(0.02f);
		physics.AddForce(new Vector3(8f, 0f, 0f));
		StandIn.Run(10f, StandIn.DefaultFrame, () => bounced |= impacts > 0 && physics.GetVelocity().y > 0f);
		NoFaults();
		Assert.True(bounced);
		Assert.True(clamps > 0);
		Assert.True(physics.isSleeping);
		Assert.InRange(prop.transform.position.x, mConstraints.worldMin.x, mConstraints.worldMax.x + 0.5f);
		Assert.Equal(mGenerator.GetGroundHeight(prop.transform.position), prop.transform.position.y, 3);
	}

	/// <summary>The started game with a campfire from the pool on the ground at x = 0.</summary>
	private static GameObject StartWithCampfire()
	{
		Boot.Start();
		Boot.TapToGame();
		GameObject fire = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropCampfire);
		fire.transform.position = new Vector3(0f, GlobalGameObjects.WorldGenerator.GetGroundHeight(0f, 0f), 0f);
		return fire;
	}

	[Fact]
	public void Campfire_burns_with_heat_and_rain_from_a_merged_cloud_puts_it_out()
	{
		GameObject fire = StartWithCampfire();
		FireController controller = fire.GetComponent<FireController>();
		controller.ActivateFire();
		StandIn.Run(1f);
		Assert.True(controller.fireIsActive);
		Assert.Equal(FireController.FIRE_HEAT, fire.GetComponentInChildren<LightZone>().heat);
		FlockSheep sheep = Sheep(0.6f), away = Sheep(4f); // a cold sheep by the fire warms up faster than one away from it
		sheep.heat.value = away.heat.value = -50f;
		StandIn.Run(3f);
		Assert.True(sheep.heat.value > away.heat.value + 1f);

		Cloud.CloudMaster master = GlobalGameObjects.CloudMaster;
		float height = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(0f);
		Cloud.CloudSizeController cloud = master.CreateCloud(new Vector3(-1f, height, 0f), 8);
		Cloud.CloudSizeController other = master.CreateCloud(new Vector3(1f, height, 0f), 8);
		Drag(cloud.transform.position, other.transform.position);
		Assert.True(other.IsRaining());
		Boot.RunUntil(() => !controller.fireIsActive, 20f);
		NoFaults();
		Assert.False(controller.fireIsActive);
		Assert.Equal(0f, fire.GetComponentInChildren<LightZone>().heat);
	}

	[Fact]
	public void Environments_a_buyable_one_is_bought_for_happy_stars_in_the_popup_and_the_switch_activates_it()
	{
		Boot.Start();
		Boot.TapToGame();
		EnvironmentsManager manager = GlobalGameObjects.EnvironmentsManager;
		EnvironmentData winter = manager.GetEnvironmentData(Environments.kWinter);
		Assert.Equal(EnvironmentData.State.kStateLocked, winter.GetState());
		winter.Unlock();
		Assert.Equal(EnvironmentData.State.kStateBuyable, winter.GetState());
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.AddResource(Resource.HappyStars, winter.GetFinalPrice() + 3, false);

		manager.ShowEnvironmentSelectionPopup();
		StandIn.Run(1f);
		GameObject card = System.Linq.Enumerable.First(StandIn.AllGameObjects, g => g.activeInHierarchy
			&& g.name == winter.GetEnumIdentifier() + "_Root" && g.GetComponent<Collider>() != null);
		Vector2 point = Boot.ScreenPoint(card);
		Assert.True(point.x > 0f && point.x < Screen.width && point.y > 0f && point.y < Screen.height, "the card is off the screen at " + point);
		Boot.Tap(point);
		Assert.True(Boot.RunUntil(() => manager.CurrentEnvironment == Environments.kWinter && manager.AllowSaveGame()
			&& Boot.State == StateHandler.State.Game, 30f));
		NoFaults();
		Assert.Equal(3, resources.ResourceAmounts[Resource.HappyStars]);
		Assert.Equal(EnvironmentData.State.kStateActive, winter.GetState());
		Assert.Equal(EnvironmentData.State.kStateAvailable, manager.GetEnvironmentData(Environments.kFarm).GetState());
		Assert.Equal(1, manager.TimesEnvironmentWasChanged);
	}

	[Fact]
	public void Wear_a_burning_campfire_wears_out_breaks_and_a_tap_rebuilds_it()
	{
		GameObject fire = StartWithCampfire();
		FireDecayHandler decay = fire.GetComponent<FireDecayHandler>();
		decay.minutesToDecay = 0.1f; // six seconds of burning instead of an hour
		decay.minutesToBeRemoved = 1f;
		FireController controller = fire.GetComponent<FireController>();
		controller.ActivateFire();
		StandIn.Run(3f);
		Assert.InRange(decay.decayValue, 0.4f, 0.6f);
		Assert.True(Boot.RunUntil(() => decay.isDecayed, 10f));
		StandIn.Run(2f);
		Assert.False(controller.fireIsActive);

		Boot.Tap(Camera.main.WorldToScreenPoint(fire.GetComponent<Collider>().bounds.center));
		StandIn.Run(1f);
		Boot.TapButton("ButtonYes");
		Boot.TapButton("ButtonYes"); // the campfire's wood is missing: paid in gems
		StandIn.Run(4f);
		NoFaults();
		// Restored to full and lit again, so it has burnt a little since.
		Assert.InRange(decay.decayValue, 0.6f, 0.99f);
		Assert.True(controller.fireIsActive);
		Assert.True(fire.activeInHierarchy);
	}
}
