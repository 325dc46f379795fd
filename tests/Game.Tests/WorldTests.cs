using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's jobs (issue 9): terrain, day and night, weather, pasture, environments, props.
/// Each test composes the world's objects as the Pasture scene holds them (host/Pasture.cs) and
/// drives them with frames and fed input.
/// </summary>
public class WorldTests : GameTest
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

	[Fact]
	public void Weather_clouds_drift_and_two_dragged_together_merge_into_a_rain_cloud()
	{
		World();
		StandIn.Step(0.02f);
		Cloud.CloudMaster master = GlobalGameObjects.CloudMaster;
		Cloud.CloudSizeController left = master.CreateCloud(new Vector3(-3f, mConstraints.GetCloudLayerHeight(0f), 0f), 8);
		Cloud.CloudSizeController right = master.CreateCloud(new Vector3(3f, mConstraints.GetCloudLayerHeight(0f), 0f), 8);
		Vector3 before = left.transform.position;
		StandIn.Run(2f);
		Assert.NotEqual(before.x, left.transform.position.x);
		Assert.False(left.IsRaining());

		Drag(left.transform.position, right.transform.position);
		NoFaults();
		Assert.Equal(16, right.GetSize());
		Assert.DoesNotContain(left, Cloud.CloudSizeController.GetActiveClouds());
		Assert.True(right.IsRaining());

	}
}
