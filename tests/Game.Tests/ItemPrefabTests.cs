using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The items' prefabs and scene values the host composes (host/ItemPrefabs.cs), in the running game.</summary>
public class ItemPrefabTests : GameTest
{
	[Fact]
	public void ATapOnTheChestOpensTheShopAndAnotherClosesItOffThePasture_ConsumablesSpawn_PickupsFlyToTheBar()
	{
		Boot.Start();
		// A player back with every lesson done: before their lessons only grass grows (WorldGenerator.Spawn*).
		TutorialSystem tutorials = TutorialSystem.GetInstance();
		tutorials.tutorialStates = Regex.Replace(tutorials.tutorialStates, ",kState\\w+", ",kStateDone");
		Boot.TapToGame();
		ShopHud shop = GlobalGameObjects.ShopHud;
		shop.EnableShop(); // as the shop tutorial does
		StandIn.Run(2f);
		GameObject chest = shop.GetChest();
		Assert.True(chest.GetComponent<ActivateOnTap>().WantsToClaim());
		Boot.Tap(Boot.ScreenPoint(chest));
		StandIn.Run(1f);
		Assert.True(shop.shopVisible);
		Boot.Tap(Boot.ScreenPoint(chest));
		StandIn.Run(1f);
		Assert.False(shop.shopVisible);
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps[0]; // walked to the screen's left, where the open list lay: carried
		Vector3 left = Camera.main.ScreenToWorldPoint(new Vector3(100f, 0f, Camera.main.WorldToScreenPoint(sheep.transform.position).z));
		sheep.transform.position = new Vector3(left.x + sheep.transform.position.x - sheep.GetComponent<Collider>().bounds.center.x, sheep.transform.position.y, sheep.transform.position.z);
		SheepTests.Carry(sheep, sheep.transform.position.x + 5f);
		Assert.InRange(Camera.main.WorldToScreenPoint(sheep.GetComponent<Collider>().bounds.center).x, 300f, 1280f);

		StandIn.Run(70f); // each kind grows on its timer, up to its cap
		ConsumablesSpawnManager spawner = GlobalGameObjects.ConsumablesSpawnManager;
		foreach (ConsumablesSpawnManager.ConsumableSpawnData data in new[] { spawner.grass, spawner.flowers, spawner.herbs, spawner.mushrooms, spawner.clovers })
			Assert.InRange(ObjectPool.GetInstance().GetObjectCount(data.objectType), 1, data.maxObjects);

		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		ResourceManager.SpawnResources(Resource.Gem, 2, new Vector3(0f, 0f, 1f), 0.5f);
		StandIn.Run(5f);
		Assert.Equal(gems + 2, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception || l.Key == LogType.Error);
	}
}
