using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop's world (issue 7): consumables that grow and are eaten, fruit trees and the
/// tappable spawners, on the composed pasture or the running game.</summary>
public partial class ShopTests
{
	/// <summary>A pooled object's prefab in the "prefabs" asset bundle, with these components.</summary>
	private static GameObject BundlePrefab(string name, params Type[] components)
	{
		GameObject prefab = StandIn.CreatePrefab(name);
		foreach (Type t in components) Filled(prefab.AddComponent(t));
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/" + name, prefab);
		return prefab;
	}

	[Fact]
	public void GrassGrowsOnThePastureIsEatenAwayAndGrowsAgain()
	{
		for (int i = 1; i <= 4; i++) // the grass comes in four looks
		{
			GameObject tuft = BundlePrefab("prefGrass_0" + i, typeof(BoxCollider), typeof(ObjectConsumable));
			tuft.layer = LayerMask.NameToLayer("Items");
			tuft.GetComponent<ObjectConsumable>().maxConsumeValue = 20f;
			tuft.GetComponent<ObjectConsumable>().foodFactor = 1f;
			tuft.GetComponent<ObjectConsumable>().consumableTypeName = "Grass" + i;
		}
		BuildPasture();
		ConsumablesSpawnManager spawner = (ConsumablesSpawnManager)Filled(new GameObject("Consumables").AddComponent<ConsumablesSpawnManager>());
		spawner.grass.objectType = ObjectPool.ObjectType.kConsumableGrass;
		spawner.flowers.objectType = ObjectPool.ObjectType.kConsumableFlower;
		spawner.mushrooms.objectType = ObjectPool.ObjectType.kConsumableMushroom;
		spawner.herbs.objectType = ObjectPool.ObjectType.kConsumableHerb;
		spawner.clovers.objectType = ObjectPool.ObjectType.kConsumableClover;
		spawner.grass.maxObjects = 1;
		spawner.grass.minTimeBetweenSpawns = spawner.grass.maxTimeBetweenSpawns = 10f;
		FlockSheep sheep = Sheep().GetComponent<FlockSheep>();
		StandIn.Run(3f);
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass)); // not in the menu

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		StandIn.Run(3f);
		ObjectConsumable grass = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).Single().GetComponent<ObjectConsumable>();
		Assert.True(grass.gameObject.activeInHierarchy && grass.consumeValue >= 10f);

		sheep.food.value = 0f;
		float left = grass.consumeValue;
		StateEating eating = sheep.gameObject.AddComponent<StateEating>();
		eating.target = grass; // as the hungry sheep's plan hands it on
		sheep.GetComponent<SheepStateMachine>().ForceState(eating);
		StandIn.Run(1f);
		Assert.True(grass.consumeValue < left && grass.gameObject.activeInHierarchy);
		Assert.Equal(left - grass.consumeValue, sheep.food.value, 3);
		StandIn.Run(5f);
		Assert.Equal(left, sheep.food.value, 3);
		StandIn.Run(1f);
		Assert.False(grass.enabled); // eaten up, back in the pool
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass));

		StandIn.Run(10f);
		Assert.Single(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass)); // grown again
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>A prop the player can tap, as its prefab in the "prefabs" bundle holds it.</summary>
	private static GameObject TappableProp(string name, params Type[] components)
	{
		GameObject prop = BundlePrefab(name, typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap), typeof(TreeDecayHandler));
		foreach (Type t in components) Filled(prop.AddComponent(t));
		prop.layer = LayerMask.NameToLayer("RaycastOnly"); // the layer taps are picked on
		return prop;
	}

	/// <summary>Places a pooled prop on the running game's pasture and taps it on the screen.</summary>
	private static GameObject Place(ObjectPool.ObjectType type)
	{
		GameObject placed = ObjectPool.GetInstance().GetObject(type, 0, false, true, new Vector3(0f, GlobalGameObjects.WorldGenerator.GetGroundHeight(0f, 0f), 0f));
		StandIn.Run(0.5f);
		return placed;
	}

	private static void TapOn(GameObject go)
	{
		Boot.Tap(Camera.main.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center));
	}

	[Fact]
	public void AnAppleTreeGrowsAnAppleAndATapHarvestsIt()
	{
		FruitTree tree = TappableProp("prefTreeDecay_appletree", typeof(ItemSpawner), typeof(FruitTree)).GetComponent<FruitTree>();
		Fruit apple = new Fruit();
		var field = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		typeof(Fruit).GetField("spriteRenderer", field).SetValue(apple, Child(tree.gameObject, "Apple").AddComponent<SpriteRenderer>());
		tree.fruits = new[] { apple };
		tree.poolType = ObjectPool.ObjectType.kFruitApple;
		tree.timeToGrowFruit = 5f;
		BundlePrefab("prefApple", typeof(SphereCollider), typeof(GrowingConsumable)).GetComponent<GrowingConsumable>().maxConsumeValue = 10f;
		Boot.Start();
		Boot.TapToGame();

		tree = Place(ObjectPool.ObjectType.kPropAppleTree).GetComponent<FruitTree>();
		TapOn(tree.gameObject);
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kFruitApple)); // nothing grown yet
		StandIn.Run(5f);
		Assert.Equal(Fruit.FruitState.kGrown, tree.fruits[0].GetState());

		TapOn(tree.gameObject);
		StandIn.Run(1f);
		Assert.Equal(Fruit.FruitState.kHarvested, tree.fruits[0].GetState());
		GameObject picked = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kFruitApple).Single();
		Assert.Equal(10f, picked.GetComponent<GrowingConsumable>().consumeValue);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = StandIn.CreatePrefab(name);
		child.transform.parent = parent.transform;
		return child;
	}

	[Fact]
	public void ATreeGlittersAfterItsWaitAndItsTapsEmitWood()
	{
		ItemSpawner spawner = TappableProp("prefTreeDecay_001", typeof(ItemSpawner)).GetComponent<ItemSpawner>();
		spawner.itemType = ObjectPool.ObjectType.kDefaultResourceWood;
		spawner.itemsPerCharge = 2;
		spawner.tapsPerEmission = 3;
		spawner.minHarvestInterval = spawner.maxHarvestInterval = 10f;
		spawner.dustParticleSystem = StandIn.CreatePrefab("prefDust");
		Boot.Start();
		Boot.TapToGame();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		int before = resources.ResourceAmounts.ContainsKey(Resource.Wood) ? resources.ResourceAmounts[Resource.Wood] : 0;

		spawner = Place(ObjectPool.ObjectType.kPropTree).GetComponent<ItemSpawner>();
		for (int i = 0; i < 3; i++) TapOn(spawner.gameObject);
		StandIn.Run(3f);
		Assert.False(spawner.canBeHarvested);
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceWood)); // no glitter, nothing

		StandIn.Run(8f);
		Assert.True(spawner.canBeHarvested); // it glitters
		TapOn(spawner.gameObject);
		TapOn(spawner.gameObject);
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceWood));
		TapOn(spawner.gameObject);
		Assert.Equal(2, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceWood).Count);
		StandIn.Run(5f);
		Assert.Equal(before + 2, resources.ResourceAmounts[Resource.Wood]); // both hopped out and flew to the bar
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}
}
