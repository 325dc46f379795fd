// The sheep's prefabs (see Scenes.cs): the grown sheep and the lamb the object pool makes, with
// every component, part, collider and the need drift rates its scripts read, and the prefabs that
// go with a sheep: roll, birth cloud, flash, thought bubble, tombstones, resurrection beam, rain
// cloud (the shop's sheep items are in the catalogue, Pasture.cs). Data only, as the prefabs would hold it.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The sheep's prefabs and what the Pasture scene holds for them; called from BuildPasture.</summary>
	private static void BuildSheep()
	{
		// The scene's parent of the sheep's thought bubbles and rain clouds, and the preloader they come from.
		Child("sheep", null, Vector3.zero);
		Add<PrefabPreloader>(GameObject.Find("Game")).prefabPaths = new[] { "Prefabs/prefab_thoughtBubble" };

		StandIn.AddAsset("Prefabs/Sheep/prefab_sheep_man", SheepPrefab(false));
		StandIn.AddAsset("Prefabs/Sheep/prefab_sheep_baby", SheepPrefab(true));

		GameObject roll = PrefabObject("prefab_sheep_man_roll", typeof(Animator));
		PrefabChild("body", roll, typeof(SheepPartBody), typeof(SpriteRenderer), typeof(SheepSprite));
		StandIn.AddAsset("Sheep/prefab_sheep_man_roll", roll);

		GameObject birth = PrefabObject("prefab_sheep_baby_birth", typeof(Animator), typeof(SheepBirth));
		PrefabChild("cloud_all_transform", birth);
		PrefabChild("sheep_transform", birth);
		StandIn.AddAsset("Sheep/prefab_sheep_baby_birth", birth);

		StandIn.AddAsset("Prefabs/Sheep/prefab_sheep_man_flashed", PrefabObject("prefab_sheep_man_flashed", typeof(Animator)));

		GameObject bubble = PrefabObject("prefab_thoughtBubble", typeof(ThoughtBubble));
		bubble.GetComponent<ThoughtBubble>().icon = PrefabChild("icon", bubble, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		StandIn.AddAsset("Prefabs/prefab_thoughtBubble", bubble);

		for (int i = 1; i <= 5; i++)
		{
			if (i <= 4) StandIn.AddAsset("AssetBundles/prefabs.hd_default/pref_tombstone_normal_0" + i, TombstonePrefab("pref_tombstone_normal_0" + i));
			StandIn.AddAsset("AssetBundles/prefabs.hd_default/pref_tombstone_special_0" + i, TombstonePrefab("pref_tombstone_special_0" + i));
		}

		// The beam's light on the ground and the zone beside it, whose forceDefault the beam reads before it lights the sheep.
		GameObject beam = PrefabObject("pref_ResurrectionBeam", typeof(Animator), typeof(LightMeshGenerator), typeof(LightZone), typeof(ResurrectionBeam));
		PrefabChild("beam", beam, typeof(SpriteRenderer));
		StandIn.AddAsset("Prefabs/tombstone/pref_ResurrectionBeam", beam);
	}

	/// <summary>A grown sheep (or a lamb) as its prefab holds it: components, needs and parts.</summary>
	private static GameObject SheepPrefab(bool baby)
	{
		GameObject sheep = PrefabObject(baby ? "prefab_sheep_baby" : "prefab_sheep_man", typeof(BoxCollider), typeof(Animator),
			typeof(SheepEventController), typeof(FlockSheep), typeof(SheepStateMachine), typeof(PlanController), typeof(SheepMover),
			typeof(SheepAnimationController), typeof(WoolSizeController), typeof(SheepNameDisplay), typeof(ModularInputHandler),
			typeof(SheepInputHandler), typeof(PullTail), typeof(SheepTapped), typeof(SheepToyModule), typeof(LongPressable),
			typeof(SheepSoundController), typeof(PoisonHandler), typeof(SheepRainTarget), typeof(SheepThunderTarget), typeof(SheepNeedHandler),
			typeof(CollisionController), typeof(ColorizableSheep), typeof(ItemEffectController), typeof(ShadowMeshGenerator), typeof(SheepChallengeHandler),
			baby ? typeof(SaveLoadBabySheepComponent) : typeof(SaveLoadSheepComponent));
		sheep.tag = "Sheep";
		sheep.layer = LayerMask.NameToLayer("RaycastOnly"); // the input collider

		FlockSheep flock = sheep.GetComponent<FlockSheep>();
		flock.food = Need<CriticalSheepValue>(60f, -1f);
		flock.water = Need<CriticalSheepValue>(60f, -1f);
		flock.heat = Need<HeatSheepValue>(60f, 0f);
		flock.poison = Need<PoisonSheepValue>(0f, 0f);
		flock.health = Need<HealthSheepValue>(0f, 0f);
		flock.love = Need<SheepValue>(0f, 0f);
		flock.energy = Need<EnergySheepValue>(60f, 0f);
		flock.playValue = Need<PlaySheepValue>(0f, -0.2f);

		// What a long press names: each remedy with the need it meets and its name, a shop item's or, for the remedies always open, the hint that tells of it.
		sheep.GetComponent<SheepNeedHandler>().solutions = Array.ConvertAll(new[] {
			(SheepNeedSolution.Solution.kGrass, FlockSheep.Needs.kEat, "GRASS"), (SheepNeedSolution.Solution.kApple, FlockSheep.Needs.kEat, "APPLE"),
			(SheepNeedSolution.Solution.kBanana, FlockSheep.Needs.kEat, "BANANA"), (SheepNeedSolution.Solution.kBlackberry, FlockSheep.Needs.kEat, "BLACKBERRY"),
			(SheepNeedSolution.Solution.kWaterBucket, FlockSheep.Needs.kDrink, "WATER_BUCKET"), (SheepNeedSolution.Solution.kMilk, FlockSheep.Needs.kDrink, "MILK_BOTTLE"),
			(SheepNeedSolution.Solution.kFire, FlockSheep.Needs.kHeat, "CAMPFIRE"), (SheepNeedSolution.Solution.kHotWaterBottle, FlockSheep.Needs.kHeat, "HOT_WATER_BOTTLE"),
			(SheepNeedSolution.Solution.kCoffee, FlockSheep.Needs.kEnergy, "COFFEE"), (SheepNeedSolution.Solution.kInjection, FlockSheep.Needs.kHealth, "INJECTION"),
			(SheepNeedSolution.Solution.kHealingHerb, FlockSheep.Needs.kPoison, "HERBS"), (SheepNeedSolution.Solution.kFlower, FlockSheep.Needs.kLove, "FLOWERS"),
			(SheepNeedSolution.Solution.kSwing, FlockSheep.Needs.kPlay, "SWING"), (SheepNeedSolution.Solution.kSeesaw, FlockSheep.Needs.kPlay, "SEESAW"),
			(SheepNeedSolution.Solution.kTrampoline, FlockSheep.Needs.kPlay, "TRAMPOLINE"), (SheepNeedSolution.Solution.kSled, FlockSheep.Needs.kPlay, "SLED"),
			(SheepNeedSolution.Solution.kScissors, FlockSheep.Needs.kWool, "SCISSORS"),
			(SheepNeedSolution.Solution.kPuddle, FlockSheep.Needs.kDrink, "T_HINT_DRINK"), (SheepNeedSolution.Solution.kThrow, FlockSheep.Needs.kPlay, "T_HINT_THROW"),
			(SheepNeedSolution.Solution.kRoll, FlockSheep.Needs.kPlay, "T_HINT_ROLL"), (SheepNeedSolution.Solution.kCuddle, FlockSheep.Needs.kLove, "T_HINT_HEART") },
			s => new SheepNeedSolution { solution = s.Item1, need = s.Item2, name = s.Item3.StartsWith("T_") ? s.Item3 : "T_ITEM_NAME_" + s.Item3 });
		sheep.GetComponent<SheepAnimationController>().isBaby = baby;
		GameObject rain = PrefabObject("rain_cloud", typeof(ParticleSystem));
		sheep.GetComponent<SheepRainTarget>().rainPrefab = rain;

		PrefabChild("head", sheep, typeof(SheepPartHead), typeof(BoxCollider));
		PrefabChild("ear_left", sheep, typeof(SheepPartEarLeft));
		PrefabChild("ear_right", sheep, typeof(SheepPartEarRight));
		GameObject body = PrefabChild("body", sheep, typeof(SheepPartBody), typeof(BoxCollider));
		body.layer = LayerMask.NameToLayer("CollideWithSheep"); // what other sheep and obstacles touch
		body.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.6f, 0.4f);
		PrefabChild("tail", sheep, typeof(SheepPartTail)).transform.localPosition = new Vector3(0.45f, 0.1f, 0f); // at its back: it faces -x
		PrefabChild("poison", sheep, typeof(SheepPartPoisonFX));
		GameObject tail = PrefabChild("tailCollider", sheep, typeof(SheepPartTailCollider), typeof(BoxCollider));
		tail.transform.localPosition = new Vector3(0.45f, 0.1f, 0f);
		tail.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		PrefabChild("sheep.png", sheep, typeof(SheepSprite), typeof(SpriteRenderer));
		PrefabChild("wool.png", sheep, typeof(SheepWoolSprite), typeof(SpriteRenderer));
		return sheep;
	}

	/// <summary>A need as the sheep prefab holds it: its start value and its drift per second.</summary>
	private static T Need<T>(float value, float drift) where T : SheepValue, new()
	{
		T need = Data<T>();
		need.value = value;
		need.valueChangeOverTime = drift;
		need.valueChangeOverTimeTarget = drift;
		return need;
	}

	private static GameObject TombstonePrefab(string name)
	{
		GameObject stone = PrefabObject(name, typeof(BoxCollider), typeof(ModularInputHandler), typeof(ActivateOnTap),
			typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(ShadowMeshGenerator), typeof(Tombstone));
		stone.layer = LayerMask.NameToLayer("RaycastOnly");
		stone.GetComponent<Tombstone>().sheepIcons = new[] { Art<UnityEngine.Sprite>("Art/TombstoneSheep") };
		PrefabChild("death.png", stone, typeof(SpriteRenderer));
		PrefabChild("sheep.png", stone, typeof(SpriteRenderer));
		return stone;
	}
}
