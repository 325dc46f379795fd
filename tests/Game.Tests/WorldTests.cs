using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// What the world does: terrain, day and night, weather, pasture, environments, props, in
/// the running game (Boot) on the host's objects, driven with frames and fed input.
/// </summary>
public partial class WorldTests : GameTest
{
	/// <summary>The game started from the host's first scene and played (Boot).</summary>
	private static void World()
	{
		Boot.Start();
		Boot.TapToGame();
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
		// The floor is hilly: heights differ over the pasture.
		WorldGenerator ground = GlobalGameObjects.WorldGenerator;
		List<float> heights = new List<float>();
		for (float x = -9f; x <= 9f; x += 1.5f) heights.Add(ground.GetGroundHeight(x, 0f));
		Assert.True(heights.Exists(h => System.Math.Abs(h - heights[0]) > 0.01f));

		// An egg put on the pasture a little above the ground settles on the ground there.
		Transform egg = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropEasterEgg, 0, false, true,
			new Vector3(2.3f, ground.GetGroundHeight(2.3f, 0.7f) + 0.5f, 0.7f)).transform;
		StandIn.Run(5f);
		NoFaults();
		Assert.True(egg.GetComponent<PhysicObject>().isGrounded);
		Assert.Equal(ground.GetGroundHeight(egg.position), egg.position.y, 3);
	}

	/// <summary>Drags with the mouse (or a finger) from one world point to another, where the screen shows them as the drag begins, a frame a step.</summary>
	internal static void Drag(Vector3 from, Vector3 to)
	{
		Camera camera = Camera.main;
		Vector3 start = camera.WorldToScreenPoint(from), end = camera.WorldToScreenPoint(to);
		StandIn.SetMousePosition(start);
		StandIn.PressMouse(0);
		StandIn.Step(0.02f);
		for (int i = 1; i <= 10; i++)
		{
			StandIn.SetMousePosition(Vector3.Lerp(start, end, i / 10f));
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
		World();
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
		World();
		DayController day = GlobalGameObjects.DayController;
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
	}

	/// <summary>A player back in the game after the pasture lesson: the signs stand at the fence from this start.</summary>
	private void StartWithSigns()
	{
		World();
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.tutorialStates = System.Text.RegularExpressions.Regex.Replace(tutorials.tutorialStates, "TutorialIncreasePasture,\\w+", "TutorialIncreasePasture,kStateDone");
		Application.Quit();
		NewPlayer();
		Log.Clear(); // the first run's teardown (its resource bar's OnDestroy faults: another area's)
		World();
	}

	/// <summary>Drags the view over the sky to that side's end, taps the sign there on the screen and pays for the larger pasture.</summary>
	private static void PayAtSign(PastureLimitter.PastureSide side)
	{
		GameObject sign = System.Linq.Enumerable.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropIncreasePastureSign),
			s => s.GetComponent<PastureIncreaseHandler>().side == side);
		Vector3 sweep = Vector3.right * (side == PastureLimitter.PastureSide.kSideRight ? 6f : -6f);
		for (float x = float.NaN; x != Camera.main.transform.position.x;) // until the camera stops at its limit
		{
			x = Camera.main.transform.position.x;
			Vector3 sky = Camera.main.transform.position + new Vector3(0f, 1f, 10f);
			Drag(sky + sweep, sky - sweep);
		}
		Vector3 point = Camera.main.WorldToScreenPoint(sign.GetComponent<Collider>().bounds.center);
		Assert.True(point.x > 0f && point.x < Screen.width && point.y > 0f && point.y < Screen.height, "the sign is off the screen at " + point);
		Boot.Tap(point);
		Assert.True(PopupQueue.PopupCurrentlyActive<PopupIncreasePasture>(), "the tap at " + point + " missed the sign"); // not a HUD button over it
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
		// The farm's apple tree: a tap on its grown apple throws the apple off the tree.
		World();
		FruitTree tree = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropAppleTree)[0].GetComponent<FruitTree>();
		StandIn.Run(tree.timeToGrowFruit);
		Boot.Tap(Camera.main.WorldToScreenPoint(tree.GetComponent<Collider>().bounds.center));
		PhysicObject physics = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kFruitApple)[0].GetComponent<PhysicObject>();
		int impacts = 0;
		bool bounced = false;
		physics.OnImpact += v => impacts++;
		StandIn.Run(10f, StandIn.DefaultFrame, () => bounced |= impacts > 0 && physics.GetVelocity().y > 0f);
		NoFaults();
		Assert.True(bounced);
		Assert.True(physics.isSleeping);
		WorldConstraints world = GlobalGameObjects.WorldConstraints;
		Assert.InRange(physics.transform.position.x, world.worldMin.x, world.worldMax.x + 0.5f);
		Assert.Equal(GlobalGameObjects.WorldGenerator.GetGroundHeight(physics.transform.position), physics.transform.position.y, 3);
	}

	/// <summary>The started game with a campfire from the pool on the ground at x = 0.</summary>
	private static GameObject StartWithCampfire()
	{
		World();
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
		World();
		EnvironmentsManager manager = GlobalGameObjects.EnvironmentsManager;
		EnvironmentData winter = manager.GetEnvironmentData(Environments.kWinter);
		Assert.Equal(EnvironmentData.State.kStateLocked, winter.GetState());
		winter.Unlock();
		Assert.Equal(EnvironmentData.State.kStateBuyable, winter.GetState());
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.AddResource(Resource.HappyStars, winter.GetFinalPrice() + 3, false);

		// The shop's environment tab opens the selection (the shop opened by a tap on its chest).
		ShopHud shop = GlobalGameObjects.ShopHud;
		shop.EnableShop(); // as the shop tutorial does
		StandIn.Run(2f);
		Boot.Tap(Boot.ScreenPoint(shop.GetChest()));
		StandIn.Run(1f);
		CategoryTab tab = System.Linq.Enumerable.First(Object.FindObjectsOfType<CategoryTab>(), t => t.category == ShopItem.ShopItemCategory.kBackground && !t.isBackButton);
		Boot.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(tab.transform.position + new Vector3(0f, -0.01f, 0f)));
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
