using UnityEngine;
using Xunit;

/// <summary>
/// The world's toys, puddles and snowballs through the host's prefabs in the running game,
/// and the rules of rain and day time. The scene builders and input helpers are in WorldTests.cs.
/// </summary>
public partial class WorldTests
{
	/// <summary>The game started and played; a pooled object of that type placed on the ground at x.</summary>
	private static GameObject InGame(ObjectPool.ObjectType type, float x)
	{
		Boot.Start();
		Boot.TapToGame();
		GameObject go = ObjectPool.GetInstance().GetObject(type, 0, false, true, new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, 0f), 0f));
		StandIn.Run(0.5f);
		return go;
	}

	/// <summary>A grown sheep out of the pool, standing at x.</summary>
	private static FlockSheep Sheep(float x)
	{
		GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult, 0, false, true,
			new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, 0f), 0f));
		StandIn.Step(0.02f);
		return sheep.GetComponent<FlockSheep>();
	}

	/// <summary>What a drop of the sheep on the toy starts (SheepInputHandler): the plan with the toy's use state.</summary>
	private static void DropOn(FlockSheep sheep, Toy toy)
	{
		Assert.True(toy.CanBeUsed(sheep.transform.position));
		sheep.GetComponent<PlanController>().StartNewPlanWithState(toy.UseAction, new TargetedItem<Item>(toy));
	}

	/// <summary>The sheep let go over the trampoline, as a drop of the sheep from the finger (SheepInputHandler).</summary>
	private static void LetGoOver(FlockSheep sheep, TrampolineController trampoline)
	{
		sheep.transform.position = trampoline.transform.position + new Vector3(-0.1f, 2f, 0f);
		StateFalling fall = sheep.gameObject.AddComponent<StateFalling>();
		fall.force = new Vector3(0f, -1f, 0f);
		sheep.GetComponent<SheepStateMachine>().ForceState(fall);
	}

	/// <summary>The sheep picked up by a finger, lifted a little, carried over the toy and let go there (SheepInputHandler).</summary>
	private static void CarryOnto(FlockSheep sheep, Toy toy)
	{
		Vector2 from = Camera.main.WorldToScreenPoint(sheep.GetComponent<Collider>().bounds.center);
		float x = Camera.main.WorldToScreenPoint(toy.transform.position).x;
		StandIn.SetMousePosition(from);
		StandIn.PressMouse(0);
		for (int i = 0; i <= 40; i++)
		{
			StandIn.SetMousePosition(new Vector2(Mathf.Lerp(from.x, x, (i - 10) / 20f), from.y + 3f * Mathf.Min(i, 10)));
			StandIn.Step(0.05f);
		}
		StandIn.ReleaseMouse(0);
	}

	private static ISheepState StateOf(FlockSheep sheep)
	{
		return sheep.GetComponent<SheepStateMachine>().GetCurrentState();
	}

	[Fact]
	public void Swing_a_sheep_rides_it_a_tap_pushes_it_the_ride_ends_with_a_jump_and_wears_it_out_and_its_price_rebuilds_it()
	{
		SwingController swing = InGame(ObjectPool.ObjectType.kPropSwing, 1f).GetComponent<SwingController>();
		ToyDecayHandler decay = swing.GetComponent<ToyDecayHandler>();
		decay.durabilityUsePerActivation = 30f; // a ride of a second wears it out
		FlockSheep sheep = Sheep(-1f);
		sheep.playValue.value = -60f;
		DropOn(sheep, swing);
		Assert.True(Boot.RunUntil(() => StateOf(sheep) is StateUseSwing, 10f));
		Assert.False(swing.CanBeUsed(sheep.transform.position));
		StandIn.Run(0.5f);
		Transform seat = swing.transform.Find("Root/SwingRoot");
		Assert.NotEqual(0f, seat.localRotation.eulerAngles.z); // it swings
		Boot.Tap(Camera.main.WorldToScreenPoint(swing.GetComponent<Collider>().bounds.center));
		Assert.True(Boot.RunUntil(() => !(StateOf(sheep) is StateUseSwing), 15f));
		NoFaults();
		Assert.True(sheep.playValue.value > -60f);
		Assert.True(Boot.RunUntil(() => decay.isDecayed, 5f));
		Assert.False(swing.CanBeUsed(sheep.transform.position));

		StandIn.Run(2f);
		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		int cost = ResourceManager.GetGemCostForMissingResources(GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemSwing).itemPrice);
		Boot.Tap(Camera.main.WorldToScreenPoint(swing.GetComponent<Collider>().bounds.max - new Vector3(0.1f, 0.1f, 0f))); // off the sheep: its price rebuilds it
		Boot.TapButton("ButtonYes");
		Boot.TapButton("ButtonYes"); // no wood or stars yet: paid in gems
		StandIn.Run(4f);
		NoFaults();
		Assert.Equal(gems - cost, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
		Assert.Equal(1f, decay.decayValue);
		Assert.True(Boot.RunUntil(() => swing.CanBeUsed(sheep.transform.position), 5f));
	}

	[Fact]
	public void Trampoline_a_sheep_carried_onto_it_bounces_and_is_thrown_off()
	{
		TrampolineController trampoline = InGame(ObjectPool.ObjectType.kPropTrampoline, 1f).GetComponent<TrampolineController>();
		FlockSheep sheep = Sheep(-1f);
		CarryOnto(sheep, trampoline);
		Assert.True(Boot.RunUntil(() => StateOf(sheep) is StateUseTrampoline, 0.5f)); // on it at once, not after walking there
		float play = sheep.playValue.value;
		Assert.True(Boot.RunUntil(() => !(StateOf(sheep) is StateUseTrampoline), 10f));
		NoFaults();
		Assert.True(sheep.playValue.value > play);
		Assert.True(trampoline.GetComponent<ToyDecayHandler>().decayValue < 1f);
	}

	/// <summary>The pasture grown over the farm's toy on that side, which stood beyond the fence; its lesson's arrow tapped.</summary>
	private static void GrowOver(Toy toy, PastureLimitter.PastureSide side)
	{
		Assert.DoesNotContain(toy.gameObject, ObjectPool.GetInstance().GetObjectsInPasture(toy.GetComponent<SaveGameObjectPool>().type));
		PayAtSign(side);
		Assert.Contains(toy.gameObject, ObjectPool.GetInstance().GetObjectsInPasture(toy.GetComponent<SaveGameObjectPool>().type));
		Assert.True(TutorialSystem.GetInstance().IsTutorialTarget(toy.gameObject));
		Boot.Tap(Camera.main.WorldToScreenPoint(toy.GetComponent<Collider>().bounds.center));
		StandIn.Run(1f);
	}

	[Fact]
	public void Toy_lessons_the_pasture_paid_to_grow_over_the_farms_toys_starts_their_lessons_and_three_uses_finish_them()
	{
		StartWithSigns();
		GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem] = 40; // the price of three pasture increases
		SwingController swing = Object.FindObjectOfType<SwingController>();
		TrampolineController trampoline = Object.FindObjectOfType<TrampolineController>();
		SeeSawController seesaw = Object.FindObjectOfType<SeeSawController>();
		GrowOver(swing, PastureLimitter.PastureSide.kSideRight);
		GrowOver(seesaw, PastureLimitter.PastureSide.kSideLeft);
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		Assert.True(tutorials.IsTutorialActive<TutorialSwing>());
		Assert.True(tutorials.IsTutorialActive<TutorialSeesaw>());

		FlockSheep sheep = Sheep(seesaw.transform.position.x + 1f);
		for (int ride = 0; ride < 3; ride++)
		{
			sheep.transform.position = seesaw.transform.position + Vector3.left;
			Assert.True(Boot.RunUntil(() => !(StateOf(sheep) is StateFalling), 10f));
			DropOn(sheep, seesaw);
			Assert.True(Boot.RunUntil(() => seesaw.IsRider(sheep.gameObject), 10f));
			while (seesaw.IsRider(sheep.gameObject))
			{
				Boot.Tap(Camera.main.WorldToScreenPoint(seesaw.GetComponent<Collider>().bounds.center));
				StandIn.Run(0.5f);
			}
		}
		Assert.True(tutorials.IsTutorialFinished<TutorialSeesaw>());

		GrowOver(trampoline, PastureLimitter.PastureSide.kSideRight); // the second increase on the right
		Assert.True(tutorials.IsTutorialActive<TutorialTrampoline>());
		LetGoOver(sheep, trampoline); // three bounces
		Assert.True(Boot.RunUntil(() => tutorials.IsTutorialFinished<TutorialTrampoline>(), 10f));
	}

	private static bool Pooled(GameObject go, ObjectPool.ObjectType type)
	{
		return !ObjectPool.GetInstance().GetObjectsInPasture(type).Contains(go);
	}

	/// <summary>
	/// The game started on a calm day (a cloud stays where it rains): two large clouds the wind
	/// brought, dragged together over x 0.5 into a rain cloud; the puddle its rain makes there.
	/// </summary>
	private static GameObject RainedPuddle(out Cloud.CloudSizeController cloud)
	{
		Boot.Start();
		Boot.TapToGame();
		Cloud.CloudMaster master = GlobalGameObjects.CloudMaster;
		master.maxWindForce = 0f;
		master.cloudMinSpeed = 0f;
		float height = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(0f);
		cloud = master.CreateCloud(new Vector3(0.5f, height, 0f), 8);
		Drag(master.CreateCloud(new Vector3(-1.5f, height, 0f), 8).transform.position, cloud.transform.position);
		Assert.True(cloud.IsRainCloud());
		Assert.True(Boot.RunUntil(() => ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle).Count > 0, 2f));
		return Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle));
	}

	[Fact]
	public void Puddles_rain_makes_a_puddle_which_dries_away_once_the_cloud_leaves_and_fills_one_it_stays_over_to_a_big_one()
	{
		Cloud.CloudSizeController cloud;
		GameObject puddle = RainedPuddle(out cloud);
		Assert.Equal(0.5f, puddle.transform.position.x, 3);
		int grass = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).Count;
		Drag(cloud.transform.position, cloud.transform.position + new Vector3(-3f, 0f, 0f)); // the rain leaves it

		// Left alone, a puddle loses its full water (maxConsumeValue) a minute: a fresh one is dry in seconds, before it grows anything.
		Assert.True(Boot.RunUntil(() => Pooled(puddle, ObjectPool.ObjectType.kPuddlePuddle), 10f));
		Assert.Equal(grass, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).Count);
		Assert.True(Boot.RunUntil(() => ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPuddlePuddle)
			.Exists(p => p.GetComponent<PuddleMeshGenerator>().isBigPuddle), 10f));
		NoFaults();
	}

	[Fact]
	public void Puddles_a_small_puddle_grows_grass_and_shrinks_away()
	{
		Cloud.CloudSizeController cloud;
		GameObject puddle = RainedPuddle(out cloud);
		int grass = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).Count;
		StandIn.Run(3f);
		Drag(cloud.transform.position, cloud.transform.position + new Vector3(-3f, 0f, 0f)); // the rain leaves it small
		Assert.True(Boot.RunUntil(() => Pooled(puddle, ObjectPool.ObjectType.kPuddlePuddle), puddle.GetComponent<PuddleController>().maxTimeToSpawnObject));
		NoFaults();
		Assert.False(puddle.GetComponent<PuddleMeshGenerator>().isBigPuddle);
		Assert.True(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).Count > grass);
	}

	[Fact]
	public void Puddles_a_thirsty_sheep_drinks_from_one_that_rain_made()
	{
		GameObject puddle = RainedPuddle(out _);
		puddle.GetComponent<PuddleController>().ForbidSpawn(); // it stays a puddle (grows nothing) meanwhile
		FlockSheep sheep = Sheep(-2.5f);
		sheep.water.value = -40f;
		Assert.True(Boot.RunUntil(() => StateOf(sheep) is StateDrinking, 90f));
		StandIn.Run(2f);
		NoFaults();
		Assert.True(sheep.water.value > -40f);
	}

	/// <summary>The game started and played on the winter pasture (unlocked, bought and switched to).</summary>
	private void Winter()
	{
		Boot.Start();
		Boot.TapToGame();
		EnvironmentsManager environments = GlobalGameObjects.EnvironmentsManager;
		environments.GetEnvironmentData(Environments.kWinter).Unlock();
		environments.GetEnvironmentData(Environments.kWinter).Buy();
		environments.SetEnvironment(Environments.kWinter);
		Assert.True(Boot.RunUntil(() => environments.CurrentEnvironment == Environments.kWinter && Boot.State == StateHandler.State.Game, 30f));
		StandIn.Run(3f);
		Boot.TapButton("ButtonOK"); // the first visit's message
	}

	/// <summary>A sheep at sheepX dropped on the sledge; answers the sledge's x as the ride begins, once the sheep is off
	/// it again.</summary>
	private static float Ride(SledgeController sledge, float sheepX)
	{
		StandIn.Run(0.5f);
		FlockSheep sheep = Sheep(sheepX);
		DropOn(sheep, sledge);
		Assert.True(Boot.RunUntil(() => StateOf(sheep) is StateUseSledge, 10f));
		float x = sledge.transform.position.x;
		Assert.True(Boot.RunUntil(() => !(StateOf(sheep) is StateUseSledge), 15f));
		return x;
	}

	/// <summary>A sledge out of the pool on the ground at x; a ride pushes it to the left.</summary>
	private static SledgeController Sledge(float x)
	{
		return ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropSledge, 0, false, true,
			new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, 0f), 0f)).GetComponent<SledgeController>();
	}

	[Fact]
	public void Sledge_a_sheep_rides_it_and_is_thrown_off_when_it_slows_or_at_the_pasture_edge()
	{
		Winter(); // the sledge is a winter toy: the pool holds it once the winter pasture is active
		SledgeController sledge = Sledge(1f);
		float x = Ride(sledge, -1f);
		NoFaults();
		Assert.NotEqual(x, sledge.transform.position.x);
		Assert.True(sledge.GetComponent<ToyDecayHandler>().decayValue < 1f);
		// One ridden from just inside the pasture's left edge stops there instead of sliding out.
		float edge = GlobalGameObjects.WorldConstraints.worldMin.x;
		SledgeController atEdge = Sledge(edge + 0.1f);
		Ride(atEdge, edge + 1.5f);
		Assert.True(atEdge.transform.position.x > edge - 0.05f);
	}

	[Fact]
	public void Seesaw_a_sheep_carried_onto_it_takes_a_seat_and_a_tap_tips_the_board_and_throws_it_off()
	{
		SeeSawController seesaw = InGame(ObjectPool.ObjectType.kPropSeesaw, 1f).GetComponent<SeeSawController>();
		FlockSheep sheep = Sheep(-1f);
		CarryOnto(sheep, seesaw);
		Assert.True(Boot.RunUntil(() => StateOf(sheep) is StateUseSeeSaw, 0.5f)); // seated at once, not after walking there
		Assert.True(seesaw.IsRider(sheep.gameObject));
		// The first tap tips its left end down (a sheep coming from the left sits there), the next throws it up.
		Vector2 board = Camera.main.WorldToScreenPoint(seesaw.GetComponent<Collider>().bounds.center);
		Boot.Tap(board);
		StandIn.Run(0.5f);
		Assert.True(seesaw.IsRider(sheep.gameObject));
		Boot.Tap(board);
		Assert.True(Boot.RunUntil(() => StateOf(sheep) is StateFalling, 2f));
		NoFaults();
		Assert.False(seesaw.IsRider(sheep.gameObject));
		Assert.True(seesaw.GetComponent<ToyDecayHandler>().decayValue < 1f);
	}

	private static SnowballController[] Snowballs()
	{
		return ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kSheepSnowball).ConvertAll(b => b.GetComponent<SnowballController>()).ToArray();
	}

	/// <summary>A sheep rolled as a pull of its tail rolls it (PullTail), until it has become a snowball.</summary>
	private static SnowballController Roll(FlockSheep sheep, float force)
	{
		int before = Snowballs().Length;
		StateRoll roll = sheep.gameObject.AddComponent<StateRoll>();
		roll.force = new Vector3(force, 0f, 0f);
		sheep.GetComponent<SheepStateMachine>().ForceState(roll);
		Assert.True(Boot.RunUntil(() => Snowballs().Length > before, 10f));
		return Snowballs()[before];
	}

	[Fact]
	public void Snowball_a_rolling_winter_sheep_becomes_a_snowball_that_grows_and_pops_it_out()
	{
		Winter();
		FlockSheep sheep = Sheep(-3f);
		string name = sheep.Name;
		SnowballController ball = Roll(sheep, 2f);
		Assert.DoesNotContain(sheep, GlobalGameObjects.FlockManager.mSheeps);
		Vector3 size = ball.transform.localScale;
		Assert.True(Boot.RunUntil(() => ball.transform.localScale.x > size.x, 5f));
		Assert.True(Boot.RunUntil(() => Snowballs().Length == 0, ball.timeToPopOutUnstacked + 10f));
		NoFaults();
		Assert.Contains(GlobalGameObjects.FlockManager.mSheeps, s => s.Name == name && s.gameObject.activeInHierarchy);
		// the pool hands this ball out again after its two others: the new sheep's time in it (its heat change) counts from zero
		SnowballController again = null;
		for (int i = 0; i < 3 && again != ball; i++)
		{
			again = Roll(Sheep(-3f), 2f);
			if (again != ball) Assert.True(Boot.RunUntil(() => Snowballs().Length == 0, again.timeToPopOutUnstacked + 10f));
		}
		Assert.Same(ball, again);
		Assert.InRange(again.lifetime, 0f, 1f);
	}

	[Fact]
	public void Snowman_a_snowball_dragged_onto_another_stacks_into_a_snowman()
	{
		Winter();
		SnowballController bottom = Roll(Sheep(-4f), 2f);
		SnowballController top = Roll(Sheep(1f), 2f);
		Assert.True(Boot.RunUntil(() => bottom.GetComponent<PhysicObject>().isSleeping && top.GetComponent<PhysicObject>().isSleeping, 5f));
		Drag(top.GetComponent<Collider>().bounds.center, bottom.GetComponent<Collider>().bounds.center);
		NoFaults();
		Assert.Equal(SnowballController.StackState.kStateStackedBottom, bottom.stackState);
		Assert.Equal(SnowballController.StackState.kStateStackedTop, top.stackState);
		Assert.Equal(bottom.stackAnchor.position, top.transform.position);
	}

	[Fact]
	public void Rain_thresholds_a_target_is_drenched_above_half_full_and_dries_only_at_a_quarter()
	{
		Boot.Start();
		Boot.TapToGame();
		SheepRainTarget sheep = Sheep(0f).GetComponent<SheepRainTarget>(); // holds 100, loses 5 a second
		Assert.Equal(40f, sheep.HitByRain(40f));
		Assert.False(sheep.isDrenched);
		sheep.HitByRain(20f);
		Assert.True(sheep.isDrenched);
		Assert.Equal(40f, sheep.HitByRain(80f)); // full at its maximum
		StandIn.Run(14f); // 100 down to 30: still drenched
		Assert.True(sheep.isDrenched);
		StandIn.Run(2f);
		Assert.False(sheep.isDrenched);
	}

	[Fact]
	public void Day_time_curve_it_is_night_while_the_sun_is_low()
	{
		World();
		DayController day = GlobalGameObjects.DayController; // its sun curve as the host's scene holds it
		day.timeValue = 0.5f; // noon
		Assert.False(day.IsNight());
		day.timeValue = 0.02f; // midnight
		Assert.True(day.IsNight());
		day.timeValue = 0.97f;
		Assert.True(day.IsNight());
	}
}
