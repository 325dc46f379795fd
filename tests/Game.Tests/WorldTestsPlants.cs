using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the shop's seeds plant, in the running game from the host's start.</summary>
public partial class WorldTests
{
	/// <summary>The sheep picked up by a finger, carried and set down beside that point (SheepInputHandler): landed, it goes for
	/// what is nearest (PlanController.StartGuessIntention).</summary>
	internal static void SetDownBeside(FlockSheep sheep, Vector3 point)
	{
		Vector2 from = Camera.main.WorldToScreenPoint(sheep.GetComponent<Collider>().bounds.center);
		Vector2 up = new Vector2(0f, 30f), to = (Vector2)Camera.main.WorldToScreenPoint(point + new Vector3(0.6f, 0f, 0f)) + up;
		StandIn.SetMousePosition(from);
		StandIn.PressMouse(0);
		for (int i = 1; i <= 40; i++) // lifted first (a sideways drag rolls it), carried over, held still
		{
			StandIn.SetMousePosition(i <= 10 ? from + up * i / 10f : Vector2.Lerp(from + up, to, (i - 10) / 20f));
			StandIn.Step(0.05f);
		}
		StandIn.ReleaseMouse(0);
	}

	[Fact]
	public void FlowerSeedsFromTheShopGrowFlowersASheepEats()
	{
		World();
		FlockSheep sheep = GlobalGameObjects.FlockManager.mSheeps.Single();
		ShopItem seeds = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemFlowerSeedling);
		seeds.Unlock(); // as its lesson does (TutorialPlantFlowers)
		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		ShopTests.TapButton(ShopTests.DragOutOfTheShop(seeds, Camera.main.WorldToScreenPoint(sheep.transform.position + new Vector3(-2f, 0f, 0f))), "Button_Accept");
		Boot.TapButton("ButtonYes"); // the petals a new player lacks, paid with gems
		Assert.True(GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem] < gems);
		Consumable[] flowers = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlowerSeedling).Select(f => f.GetComponent<Consumable>()).ToArray();
		Assert.Equal(seeds.GetComponent<ItemSeedling>().amount, flowers.Length);
		Assert.All(flowers, f => Assert.True(f.foodValue > 0f && f.GetComponent<ItemSpawner>().itemType == ObjectPool.ObjectType.kDefaultResourcePetal));

		float food = sheep.food.value;
		SetDownBeside(sheep, flowers[0].transform.position);
		Assert.True(Boot.RunUntil(() => flowers.Any(f => f.consumeValue < f.maxConsumeValue), 10f)); // it goes for the flower beside it
		StandIn.Run(1f);
		Assert.True(sheep.food.value > food);
		Assert.DoesNotContain(Log, l => l.Key == LogType.Exception);
	}

	[Fact]
	public void PayingAtTheRightSignStepByStepUnlocksTheAppleTreeSeedsInTheShop()
	{
		StartWithSigns();
		PastureLimitter limitter = GlobalGameObjects.PastureLimitter;
		GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem] = limitter.limitsRight.Sum(l => l.price[0].amount); // as the toys' lessons' test gives them
		ShopItem apple = GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemAppleTreeSeedling);
		for (int size = 0; size <= 6; size++) // the farm's right side starts at no increase (-1); the apple tree seeds ask for size 6
		{
			Assert.True(apple.isLocked);
			PayAtSign(PastureLimitter.PastureSide.kSideRight);
			Assert.Equal(size, limitter.GetCurrentLimitRight());
		}
		NoFaults();
		Assert.False(apple.isLocked);
		Assert.Equal(0, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
	}
}
