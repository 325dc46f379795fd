/*
 * Drives whole-game scenes through taps, drags and frame runs to check props: hunt eggs that are
 * revealed, cracked and burst into a resource; lightning from merged rain clouds bursting an egg;
 * the stove's timed burn stages and paid relighting; and the campfire's burnt-out state and
 * rebuild. The helpers reach private fields by reflection so tests can shorten timers and read
 * prefab data.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The world's props: easter eggs and thunder, the winter stove, the campfire. The scene builders and
/// input helpers are in WorldTests.cs.
/// </summary>
public partial class WorldTests
{
	/// <summary>
	/// Sets a private instance field by name; a wrong name makes GetField return null, and the call
	/// then throws.
	/// </summary>
	private static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Sums the five resource kinds an egg can burst into, so a test can check that exactly one was
	/// gained without knowing which one. A kind missing from the dictionary makes the indexer
	/// throw.
	/// </summary>
	private static int Collected()
	{
		Dictionary<Resource, int> amounts = GlobalGameObjects.ResourceManager.ResourceAmounts;
		return amounts[Resource.HappyStars] + amounts[Resource.Petal] + amounts[Resource.Wood] + amounts[Resource.Wool] + amounts[Resource.Gem];
	}

	/// <summary>The crack stages of the host's egg prefab.</summary>
	private static int EggCracks()
	{
		// Resources.Load only finds the prefab under a Resources folder at Prefabs/prefEasterEgg.
		return ((GameObject[])typeof(EasterEgg).GetField("cracks", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.GetValue(Resources.Load<GameObject>("Prefabs/prefEasterEgg").GetComponent<EasterEgg>())).Length;
	}

	[Fact]
	public void Easter_eggs_a_hidden_egg_is_revealed_by_a_tap_cracks_on_taps_and_thrown_bursts_into_a_resource()
	{
		// A hollow tree placed from its shop tile, one hiding spot up in its crown; the hunt hides an egg in it.
		Boot.Start();
		Boot.TapToGame();
		EasterEggSpawner spawner = ShopTests.PlaceFromTheShop(ItemEnum.ItemBunnyTree).GetComponent<EasterEggSpawner>();
		NoFaults();
		int cracks = EggCracks();
		EasterEggManager hunt = GlobalGameObjects.EasterEggManager;
		// With a one-second interval, the 1.5-second run spawns one egg into the tree's single
		// spot, so no slot is left empty.
		hunt.secondsBetweenEggs = 1f;
		StandIn.Run(1.5f);
		Assert.Equal(0, spawner.GetEmptySlots());
		EasterEgg egg = Object.FindObjectOfType<EasterEgg>();
		Assert.NotNull(egg);

		Boot.Tap(Camera.main.WorldToScreenPoint(spawner.transform.position));
		StandIn.Run(3f);
		Assert.Equal(1, hunt.EggsFound);
		int before = Collected();
		// Each tap adds exactly one crack, checked after every tap, until all crack stages are
		// used.
		for (int tap = 1; tap <= cracks; tap++)
		{
			Boot.Tap(Camera.main.WorldToScreenPoint(egg.GetComponent<Collider>().bounds.center));
			Assert.Equal(tap, egg.crackProgress);
		}
		// Picked up and thrown by a drag, it cracks on landing, past its last crack.
		Vector3 center = egg.GetComponent<Collider>().bounds.center;
		Drag(center, center + new Vector3(0f, 1f, 0f));
		Assert.True(Boot.RunUntil(() => egg.crackProgress > cracks, 15f));
		NoFaults();
		// Leaving the pasture list shows the egg is no longer a placed prop; the later run lets
		// the burst resource arrive.
		Assert.DoesNotContain(egg.gameObject, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropEasterEgg));
		StandIn.Run(5f);
		NoFaults();
		Assert.Equal(before + 1, Collected());
	}

	[Fact]
	public void Thunder_two_rain_clouds_merged_over_an_egg_make_a_thunder_cloud_whose_lightning_bursts_it()
	{
		Boot.Start();
		Boot.TapToGame();
		float x = 0.5f;
		GameObject egg = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropEasterEgg, 0, false, true,
			new Vector3(x, GlobalGameObjects.WorldGenerator.GetGroundHeight(x, 0f), 0f));
		StandIn.Run(1f);
		Cloud.CloudMaster master = GlobalGameObjects.CloudMaster;
		// The egg sits at x = 0.5 on the ground. Clouds start 2 units apart, and the drag merges
		// the left one into the one right above the egg.
		master.maxWindForce = 0f; // a calm day: the cloud stays over the egg until it strikes
		master.cloudMinSpeed = 0f;
		float height = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(0f);
		Cloud.CloudSizeController cloud = master.CreateCloud(new Vector3(x - 2f, height, 0f), Cloud.CloudSizeController.RAIN_CLOUD_SIZE);
		Cloud.CloudSizeController other = master.CreateCloud(new Vector3(x, height, 0f), Cloud.CloudSizeController.RAIN_CLOUD_SIZE);
		Assert.False(other.IsThunderCloud());
		Drag(cloud.transform.position, other.transform.position);
		Assert.True(other.IsThunderCloud());
		// Waits up to 20 seconds for lightning to remove the egg from the pasture.
		Assert.True(Boot.RunUntil(() => !ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropEasterEgg).Contains(egg), 20f));
		NoFaults();
	}

	[Fact]
	public void Winter_stove_burns_down_through_its_stages_and_relighting_costs_wood()
	{
		StoveDecayHandler stove = InGame(ObjectPool.ObjectType.kPropStove, 1f).GetComponent<StoveDecayHandler>();
		// Two seconds a stage instead of minutes.
		foreach (StoveDecayHandler.StageParams stage in (List<StoveDecayHandler.StageParams>)typeof(StoveDecayHandler)
			.GetField("mStages", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(stove))
			if (stage.isTimed) { Set(stage, "mStageMinTime", 2f); Set(stage, "mStageMaxTime", 2f); }
		// With 1.5 seconds left on BIG, 0.5 seconds stays in BIG. Each 2-second run then crosses
		// one 2-second stage: BIG ends 1 second into the next run, and SMALL ends 1 second into
		// the one after, leaving EMBER.
		stove.mCurrentStageTimeLeft = 1.5f;
		StandIn.Run(0.5f);
		Assert.Equal(StoveDecayHandler.Stage.BIG, stove.mCurrentStage);
		Assert.Equal(2f, stove.GetComponent<LightZone>().heat);
		StandIn.Run(2f);
		Assert.Equal(StoveDecayHandler.Stage.SMALL, stove.mCurrentStage);
		StandIn.Run(2f);
		Assert.Equal(StoveDecayHandler.Stage.EMBER, stove.mCurrentStage);
		Assert.Equal(0f, stove.GetComponent<LightZone>().heat);
		// Checked to three decimal places, since decayValue is a float.
		Assert.Equal(2f / 3f, stove.decayValue, 3);
		StandIn.Run(2.5f);
		Assert.Equal(StoveDecayHandler.Stage.OFF, stove.mCurrentStage);

		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.AddResource(Resource.Wood, 5, false);
		int wood = resources.ResourceAmounts[Resource.Wood];
		Boot.Tap(Camera.main.WorldToScreenPoint(stove.transform.position));
		StandIn.Run(1f);
		// The one-second run gives the popup time to appear before its Yes button is pressed.
		Boot.TapButton("ButtonYes");
		NoFaults();
		Assert.Equal(wood - 5, resources.ResourceAmounts[Resource.Wood]);
		// Relighting costs five wood and starts the fire at SMALL, not BIG, with heat 2 again.
		Assert.Equal(StoveDecayHandler.Stage.SMALL, stove.mCurrentStage);
		Assert.Equal(2f, stove.GetComponent<LightZone>().heat);

		// Burnt out and relit once more, it uses up its wear and breaks; it stays broken past its embers.
		Assert.True(Boot.RunUntil(() => stove.mCurrentStage == StoveDecayHandler.Stage.OFF, 10f));
		resources.AddResource(Resource.Wood, 5, false);
		Boot.Tap(Camera.main.WorldToScreenPoint(stove.transform.position));
		StandIn.Run(1f);
		Boot.TapButton("ButtonYes");
		Assert.True(Boot.RunUntil(() => stove.mCurrentStage == StoveDecayHandler.Stage.BROKEN, 10f));
		StandIn.Run(5f);
		// Five more seconds without change show that BROKEN does not time out like the earlier
		// stages.
		Assert.Equal(StoveDecayHandler.Stage.BROKEN, stove.mCurrentStage);
	}

	[Fact]
	public void Campfire_burnt_out_it_stays_and_its_price_popup_rebuilds_it()
	{
		FireDecayHandler fire = InGame(ObjectPool.ObjectType.kPropCampfire, 1f).GetComponent<FireDecayHandler>();
		float minutes = fire.minutesToDecay;
		// 1/60 of a minute is one second of burning; the old value is restored once the fire is
		// decayed, so the rebuilt fire keeps burning through the rest of the test.
		fire.minutesToDecay = 1f / 60f; // a second of burning wears it out
		Assert.True(Boot.RunUntil(() => fire.isDecayed, 5f));
		fire.minutesToDecay = minutes;
		StandIn.Run(2f);
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		// Adds exactly the first price entry in wood, so a wood count of zero afterwards shows the
		// rebuild took that whole price.
		resources.AddResource(Resource.Wood, GlobalGameObjects.ShopItemHolder.GetItem(ItemEnum.ItemCampFire).itemPrice[0].amount, false); // as felled trees give
		Boot.Tap(Camera.main.WorldToScreenPoint(fire.GetComponent<Collider>().bounds.center));
		Boot.TapButton("ButtonYes");
		StandIn.Run(4f);
		NoFaults();
		Assert.Equal(0, resources.ResourceAmounts[Resource.Wood]);
		Assert.True(fire.decayValue > 0.99f); // burning again
		Assert.Contains(fire.gameObject, ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropCampfire));
	}
}
