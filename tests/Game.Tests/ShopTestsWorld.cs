using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shop's world: consumables that grow and are eaten, fruit trees and the
/// tappable spawners, on the running game.</summary>
public partial class ShopTests
{
	[Fact]
	public void GrassGrowsOnThePastureAndAHungrySheepEatsItsTuft()
	{
		FlockSheep sheep = SheepTests.StartedSheep();
		int tufts = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).Count;
		StandIn.Run(40f); // a tuft grows every 20 to 40 seconds
		Assert.True(ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).Count > tufts);
		ObjectConsumable grass = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableGrass).First().GetComponent<ObjectConsumable>();

		sheep.food.value = -40f; // hungry
		float left = grass.consumeValue, food = sheep.food.value;
		StateEating eating = sheep.gameObject.AddComponent<StateEating>();
		eating.target = grass; // as the hungry sheep's plan hands it on
		sheep.GetComponent<SheepStateMachine>().ForceState(eating);
		StandIn.Run(1f);
		Assert.True(grass.consumeValue < left && grass.gameObject.activeInHierarchy);
		Assert.Equal(left - grass.consumeValue, sheep.food.value - food, 1); // what it ate fed it
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	/// <summary>A campfire dragged out of the shop waits on the pasture for its accept, the only one taking the world's input
	/// meanwhile; cancelled, nothing is placed. A shop item selected by a tap is let go by the next press. Then a drag that begins on a cloud moves the cloud, not the view.</summary>
	[Fact]
	public void ACampfireDroppedAndCancelledPlacesNothingAndADragOnACloudMovesTheCloud()
	{
		Boot.Start();
		Boot.TapToGame();
		TapButton(DragCampfireOutOfTheShop(), "Button_Cancel");
		Assert.Empty(Campfires());
		// A tap on the tile of an item that is used, not placed, selects it, and the view alone takes the input; the next press lets it go.
		Item(ItemEnum.ItemApple).Unlock(); // as reaching its level does
		Boot.Tap(ShowInTheShop(Item(ItemEnum.ItemApple)));
		StandIn.Run(1f);
		Assert.NotNull(GlobalGameObjects.ShopHud.GetSelectedShopItem());
		Boot.Tap(new Vector2(640f, 200f));
		StandIn.Run(5f); // the selected item's notice over the clouds goes
		Assert.Null(GlobalGameObjects.ShopHud.GetSelectedShopItem());
		float view = Camera.main.transform.position.x;
		Cloud.CloudSizeController cloud = GlobalGameObjects.CloudMaster.CreateCloud(new Vector3(view, GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(0f), 0f), 2);
		Vector3 from = cloud.transform.position;
		WorldTests.Drag(from, from + Vector3.right * 3f);
		Assert.True(cloud.transform.position.x - from.x > 2.5f);
		Assert.Equal(view, Camera.main.transform.position.x, 2);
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
