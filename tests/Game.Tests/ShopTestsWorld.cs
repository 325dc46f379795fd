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

	/// <summary>The started game's tree of that type, where the farm's default save plants it.</summary>
	private static GameObject FarmTree(ObjectPool.ObjectType type)
	{
		Boot.Start();
		Boot.TapToGame();
		return ObjectPool.GetInstance().GetObjectsInPasture(type).Single();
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
		FruitTree tree = FarmTree(ObjectPool.ObjectType.kPropAppleTree).GetComponent<FruitTree>();
		Assert.All(tree.fruits, f => Assert.Equal(Fruit.FruitState.kGrowing, f.GetState()));
		TapOn(tree.gameObject);
		Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kFruitApple)); // nothing grown yet
		StandIn.Run(tree.timeToGrowFruit);
		Fruit apple = tree.fruits.Single(f => f.GetState() == Fruit.FruitState.kGrown);

		TapOn(tree.gameObject);
		StandIn.Run(1f);
		Assert.Equal(Fruit.FruitState.kGrowing, apple.GetState()); // picked, it grows again
		GrowingConsumable picked = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kFruitApple).Single().GetComponent<GrowingConsumable>();
		Assert.Equal(picked.maxConsumeValue, picked.consumeValue);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void ATreeGlittersAndItsTapsEmitWoodTillItsChargesAreSpent()
	{
		ItemSpawner spawner = FarmTree(ObjectPool.ObjectType.kPropTree).GetComponent<ItemSpawner>();
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		int before = resources.ResourceAmounts.ContainsKey(Resource.Wood) ? resources.ResourceAmounts[Resource.Wood] : 0;
		Assert.True(spawner.canBeHarvested); // it glitters from the start
		for (int charge = 0; charge < spawner.initialAmount; charge++)
		{
			for (int i = 1; i < spawner.tapsPerEmission; i++) TapOn(spawner.gameObject);
			Assert.Empty(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceWood));
			TapOn(spawner.gameObject);
			Assert.Equal(spawner.itemsPerCharge, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kDefaultResourceWood).Count);
			StandIn.Run(5f); // they hop out and fly to the bar
		}
		Assert.Equal(before + spawner.initialAmount * spawner.itemsPerCharge, resources.ResourceAmounts[Resource.Wood]);
		Assert.False(spawner.canBeHarvested); // it waits to glitter again
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}
}
