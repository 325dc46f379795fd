using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's props (issue 9): easter eggs and thunder, the winter stove. The scene builders and
/// input helpers are in WorldTests.cs.
/// </summary>
public partial class WorldTests
{
	/// <summary>A tappable object as the props hold it: collider on the RaycastOnly layer, input and tap dispatch.</summary>
	private static GameObject Tappable(GameObject go)
	{
		go.layer = LayerMask.NameToLayer("RaycastOnly");
		go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.4f);
		go.AddComponent<ModularInputHandler>();
		go.AddComponent<ActivateOnTap>();
		return go;
	}

	private static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	private static int Collected()
	{
		Dictionary<Resource, int> amounts = GlobalGameObjects.ResourceManager.ResourceAmounts;
		return amounts[Resource.HappyStars] + amounts[Resource.Petal] + amounts[Resource.Wood] + amounts[Resource.Wool] + amounts[Resource.Gem];
	}

	/// <summary>The egg and its burst as the project's prefabs hold them (the host has none yet); answers its crack count.</summary>
	private int EggPrefab()
	{
		GameObject eggPrefab = Tappable(StandIn.CreatePrefab("prefEasterEgg"));
		eggPrefab.AddComponent<PhysicObject>();
		eggPrefab.AddComponent<EventDispatcherThunderTarget>();
		EasterEgg eggPrefabEgg = eggPrefab.AddComponent<EasterEgg>();
		GameObject[] cracks = { StandIn.CreatePrefab("crack1"), StandIn.CreatePrefab("crack2") };
		foreach (GameObject crack in cracks) crack.transform.parent = eggPrefab.transform;
		System.Type colorType = typeof(EasterEgg).GetNestedType("EggColor", System.Reflection.BindingFlags.NonPublic);
		System.Array colors = System.Array.CreateInstance(colorType, 1);
		colors.SetValue(System.Activator.CreateInstance(colorType), 0);
		Set(eggPrefabEgg, "cracks", cracks);
		Set(eggPrefabEgg, "patterns", new Sprite[0]);
		Set(eggPrefabEgg, "eggColors", colors);
		Set(eggPrefabEgg, "primaryColorRenderer", new SpriteRenderer[0]);
		Set(eggPrefabEgg, "crackImpactVelocity", new[] { 4f, 8f });
		StandIn.AddAsset("Prefabs/prefEasterEgg", eggPrefab);
		Prefab("Prefabs/EggBreakParticle");
		return cracks.Length;
	}

	[Fact]
	public void Easter_eggs_a_hidden_egg_is_revealed_by_a_tap_cracks_on_taps_and_bursts_into_a_resource()
	{
		int cracks = EggPrefab();
		Boot.Start();
		Boot.TapToGame();

		// A hollow tree on the pasture with one hiding spot; the hunt hides an egg in it.
		EasterEggSpawner spawner = null;
		StandIn.Compose(() =>
		{
			GameObject tree = Tappable(new GameObject("HollowTree"));
			tree.transform.position = new Vector3(2f, GlobalGameObjects.WorldGenerator.GetGroundHeight(2f, 0f) + 0.3f, 0f);
			GameObject spot = new GameObject("EggSpot");
			spot.transform.parent = tree.transform;
			spot.transform.localPosition = new Vector3(0f, 1.5f, 0f); // up in the crown
			spawner = tree.AddComponent<EasterEggSpawner>();
			spawner.spawnData = new[] { new EasterEggSpawner.SpawnData(spot) };
		});
		spawner.OnActivated();
		EasterEggManager hunt = GlobalGameObjects.EasterEggManager;
		hunt.secondsBetweenEggs = 1f;
		StandIn.Run(1.5f);
		Assert.Equal(0, spawner.GetEmptySlots());
		EasterEgg egg = Object.FindObjectOfType<EasterEgg>();
		Assert.NotNull(egg);

		Boot.Tap(Camera.main.WorldToScreenPoint(spawner.transform.position));
		StandIn.Run(3f);
		Assert.Equal(1, hunt.EggsFound);
		int before = Collected();
		for (int tap = 1; tap <= cracks; tap++)
		{
			Boot.Tap(Camera.main.WorldToScreenPoint(egg.GetComponent<Collider>().bounds.center));
			Assert.Equal(tap, egg.crackProgress);
		}
		Boot.Tap(Camera.main.WorldToScreenPoint(egg.GetComponent<Collider>().bounds.center));
		NoFaults();
		Assert.Equal(cracks + 1, egg.crackProgress);
		Assert.DoesNotContain(egg.gameObject, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropEasterEgg));
		StandIn.Run(5f);
		NoFaults();
		Assert.Equal(before + 1, Collected());
	}

	[Fact]
	public void Thunder_two_rain_clouds_merged_over_an_egg_make_a_thunder_cloud_whose_lightning_bursts_it()
	{
		EggPrefab();
		Boot.Start();
		Boot.TapToGame();
		float x = 0.5f;
		GameObject egg = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropEasterEgg, 0, false, true,
			new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, 0f), 0f));
		StandIn.Run(1f);
		Cloud.CloudMaster master = GlobalGameObjects.CloudMaster;
		master.maxWindForce = 0f; // a calm day: the cloud stays over the egg until it strikes
		master.cloudMinSpeed = 0f;
		float height = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(0f);
		Cloud.CloudSizeController cloud = master.CreateCloud(new Vector3(x - 2f, height, 0f), Cloud.CloudSizeController.RAIN_CLOUD_SIZE);
		Cloud.CloudSizeController other = master.CreateCloud(new Vector3(x, height, 0f), Cloud.CloudSizeController.RAIN_CLOUD_SIZE);
		Assert.False(other.IsThunderCloud());
		Drag(cloud.transform.position, other.transform.position);
		Assert.True(other.IsThunderCloud());
		Assert.True(Boot.RunUntil(() => !ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropEasterEgg).Contains(egg), 20f));
		NoFaults();
	}

	private static StoveDecayHandler.StageParams Stage(StoveDecayHandler.Stage stage, float seconds, StoveDecayHandler.Stage exit, float light)
	{
		StoveDecayHandler.StageParams p = new StoveDecayHandler.StageParams();
		Set(p, "mStage", stage);
		Set(p, "mIsTimed", seconds > 0f);
		Set(p, "mStageMinTime", seconds);
		Set(p, "mStageMaxTime", seconds);
		Set(p, "mStageExitTrigger", "To" + exit);
		Set(p, "mExitStage", exit);
		Set(p, "mLightMeshSize", light);
		return p;
	}

	[Fact]
	public void Winter_stove_burns_down_through_its_stages_and_relighting_costs_wood()
	{
		Boot.Start();
		Boot.TapToGame();
		StoveDecayHandler stove = null;
		StandIn.Compose(() =>
		{
			GameObject go = Tappable(new GameObject("Stove"));
			go.transform.position = new Vector3(1f, GlobalGameObjects.WorldGenerator.GetGroundHeight(1f, 0f) + 0.3f, 0f);
			go.AddComponent<SphereCollider>().isTrigger = true;
			go.AddComponent<Animator>();
			go.AddComponent<LightMeshGenerator>().shadowMaterial = new Material(Shader.Find("Sprites/Default"));
			go.AddComponent<LightZone>();
			stove = go.AddComponent<StoveDecayHandler>();
			Set(stove, "mRebuildTimes", 2);
			Set(stove, "mStages", new List<StoveDecayHandler.StageParams> {
				Stage(StoveDecayHandler.Stage.BIG, 2f, StoveDecayHandler.Stage.SMALL, 3f),
				Stage(StoveDecayHandler.Stage.SMALL, 2f, StoveDecayHandler.Stage.EMBER, 2f),
				Stage(StoveDecayHandler.Stage.EMBER, 2f, StoveDecayHandler.Stage.OFF, 1f),
				Stage(StoveDecayHandler.Stage.OFF, 0f, StoveDecayHandler.Stage.SMALL, 0f),
				Stage(StoveDecayHandler.Stage.BROKEN, 0f, StoveDecayHandler.Stage.NONE, 0f) });
		});
		// As the pool hands it out (IPoolable).
		stove.OnCreated();
		stove.OnActivated();
		StandIn.Run(1f);
		Assert.Equal(StoveDecayHandler.Stage.BIG, stove.mCurrentStage);
		Assert.Equal(2f, stove.GetComponent<LightZone>().heat);
		StandIn.Run(2f);
		Assert.Equal(StoveDecayHandler.Stage.SMALL, stove.mCurrentStage);
		StandIn.Run(2f);
		Assert.Equal(StoveDecayHandler.Stage.EMBER, stove.mCurrentStage);
		Assert.Equal(0f, stove.GetComponent<LightZone>().heat);
		Assert.Equal(2f / 3f, stove.decayValue, 3);
		StandIn.Run(2.5f);
		Assert.Equal(StoveDecayHandler.Stage.OFF, stove.mCurrentStage);

		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.AddResource(Resource.Wood, 5, false);
		int wood = resources.ResourceAmounts[Resource.Wood];
		Boot.Tap(Camera.main.WorldToScreenPoint(stove.transform.position));
		StandIn.Run(1f);
		TapButton("ButtonYes");
		NoFaults();
		Assert.Equal(wood - 5, resources.ResourceAmounts[Resource.Wood]);
		Assert.Equal(StoveDecayHandler.Stage.SMALL, stove.mCurrentStage);
		Assert.Equal(2f, stove.GetComponent<LightZone>().heat);
	}
}
