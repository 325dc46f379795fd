// The world's further prefabs of the Pasture (see Scenes.cs): the puddle, the trees and the apple
// tree with its apple, the toys (swing, seesaw, trampoline, sledge) and the hit feedback of a push,
// the winter sheep's snowball, the easter egg with its burst and the hollow tree that hides it, the
// winter stove, and the rebuild's hammer and saw. Data only: objects, components, serialized values
// and blank placeholder art, as the prefabs hold them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void WorldPrefabs()
	{
		PuddlePrefab();
		TreePrefabs();
		ToyPrefabs();
		EasterPrefabs();
		StovePrefab();
		BuildFXPrefabs();
		// The hit feedback of a well or badly timed push on a toy.
		StandIn.AddAsset("Prefabs/prefabFeedbackParticle", PrefabObject("prefabFeedbackParticle", typeof(ParticleSystem)));
		StandIn.AddAsset("Prefabs/prefabFeedbackNegativeParticle", PrefabObject("prefabFeedbackNegativeParticle", typeof(ParticleSystem)));
	}

	// ---- the puddle: its mesh over the ground, its water as a drinkable consumable, and what it grows ----
	private static void PuddlePrefab()
	{
		GameObject puddle = PrefabObject("prefPuddle");
		puddle.layer = Layer("Items");
		puddle.AddComponent<BoxCollider>().size = new Vector3(1f, 0.05f, 0.6f);
		Add<ModularInputHandler>(puddle);
		PuddleMeshGenerator mesh = Add<PuddleMeshGenerator>(puddle);
		mesh.shadowMaterial = new Material(Shader.Find("Sprites/Default"));
		mesh.shadowSize = new Vector2(1f, 0.6f);
		mesh.normalPuddleSprites = PuddleSprites("PuddleNormal");
		mesh.transparentPuddleSprites = PuddleSprites("PuddleTransparent");
		mesh.grassSprites = new[] { Art<UnityEngine.Sprite>("Art/PuddleSeedling") };
		mesh.minSeedlings = 2;
		mesh.maxSeedlings = 4;
		PuddleController controller = Add<PuddleController>(puddle);
		controller.minTimeToSpawnObject = 10f; // past the ~5 s a rain cloud takes to fill a puddle big, and within the
		controller.maxTimeToSpawnObject = 20f; // ≤30 s a small (≤ half full) one lasts once the rain has left it
		controller.flowerSpawnProbability = 0.3f;
		PuddleWaterController water = Add<PuddleWaterController>(puddle);
		water.minStartWater = 10f;
		water.maxStartWater = 20f;
		water.consumeValueLossPerMinute = 100f; // the class's 1 a minute at its scale of 1, for the water's maxConsumeValue 100
		PuddleConsumable consumable = Add<PuddleConsumable>(puddle);
		consumable.poolType = ObjectPool.ObjectType.kPuddlePuddle;
		consumable.consumableTypeName = "Puddle";
		consumable.maxConsumeValue = 100f;
		consumable.waterFactor = 1f;
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefPuddle", puddle);
	}

	/// <summary>Four summer and four winter puddle sprites (SetRandomSpriteIndex picks 0..3 or 4..).</summary>
	private static UnityEngine.Sprite[] PuddleSprites(string name)
	{
		UnityEngine.Sprite[] sprites = new UnityEngine.Sprite[8];
		for (int i = 0; i < sprites.Length; i++) sprites[i] = Art<UnityEngine.Sprite>("Art/" + name + i);
		return sprites;
	}

	// ---- the trees: they glitter now and then, and taps make them drop wood (ItemSpawner); the apple tree
	// grows apples one by one, and a tap picks a grown one (FruitTree), which falls as food for the sheep ----
	private static void TreePrefabs()
	{
		for (int i = 1; i <= 5; i++) Tree("prefTreeDecay_00" + i);
		Tree("prefTreeSeedling"); // what the shop's tree seeds plant (ItemSeedling): a tree that gives wood
		// The apple tree, and the fruit trees and the blackberry bush the shop's seeds plant, each bearing its fruit.
		foreach (var (name, bears) in new[] { ("prefTreeDecay_appletree", ObjectPool.ObjectType.kFruitApple), ("prefAppleTreeSeedling", ObjectPool.ObjectType.kFruitApple),
			("prefBananaTreeSeedling", ObjectPool.ObjectType.kFruitBanana), ("prefBlackberryBushSeedling", ObjectPool.ObjectType.kFruitBlackberry) })
		{
			FruitTree tree = Add<FruitTree>(Tree(name));
			tree.poolType = bears;
			tree.timeToGrowFruit = 20f;
			tree.regrowFruit = true;
			tree.randomSpawnForceMin = new Vector3(-1f, 1f, 0f);
			tree.randomSpawnForceMax = new Vector3(1f, 2f, 0f);
			tree.fruits = new Fruit[3];
			for (int i = 0; i < tree.fruits.Length; i++)
			{
				tree.fruits[i] = Data<Fruit>();
				GameObject apple = PrefabChild("Apple" + i, tree.gameObject, typeof(SpriteRenderer));
				apple.transform.localPosition = new Vector3(0.3f * i - 0.3f, 1.4f + 0.2f * (i % 2), 0f); // in the crown
				Set(tree.fruits[i], "spriteRenderer", apple.GetComponent<SpriteRenderer>());
			}
		}

		// The fruit, food as much as the shop's (host/Pasture.cs).
		foreach (var (name, type, value) in new[] { ("prefApple", ObjectPool.ObjectType.kFruitApple, 30f), ("prefBanana", ObjectPool.ObjectType.kFruitBanana, 40f),
			("prefBlackBerry", ObjectPool.ObjectType.kFruitBlackberry, 25f) })
		{
			GameObject fruit = PrefabObject(name, typeof(SpriteRenderer));
			fruit.layer = Layer("Items");
			fruit.AddComponent<SphereCollider>().radius = 0.15f;
			Add<PhysicObject>(fruit);
			GrowingConsumable food = Add<GrowingConsumable>(fruit);
			food.poolType = type;
			food.maxConsumeValue = value;
			food.foodFactor = 1f;
			StandIn.AddAsset("AssetBundles/prefabs.hd_default/" + name, fruit);
		}

		// The conifer and the cactus the shop's seeds plant: props of the pasture.
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefConiferSeedling", PlacedProp("prefConiferSeedling", ObjectPool.ObjectType.kPropConiferSeedling, new Vector3(0.6f, 1f, 0.4f)));
		StandIn.AddAsset("Prefabs/Seedlings/prefCactusSeedling", PlacedProp("prefCactusSeedling", ObjectPool.ObjectType.kPropCactusSeedling, new Vector3(0.6f, 0.8f, 0.4f)));
	}

	private static GameObject Tree(string name)
	{
		GameObject tree = PrefabObject(name, typeof(SpriteRenderer));
		TapTarget(tree, new Vector3(1f, 2f, 0.4f));
		foreach (Type t in new[] { typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(TreeDecayHandler) })
			Serialized(tree.AddComponent(t), t.Name, 0);
		Spawner(tree, ObjectPool.ObjectType.kDefaultResourceWood, 3, 3);
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/" + name, tree);
		return tree;
	}

	/// <summary>A plant's spawner: it glitters a minute or two after its last harvest, and each tapsPerEmission taps
	/// drop two items, charges times.</summary>
	private static void Spawner(GameObject plant, ObjectPool.ObjectType item, int tapsPerEmission, int charges)
	{
		ItemSpawner spawner = Add<ItemSpawner>(plant);
		spawner.itemType = item;
		spawner.itemsPerCharge = 2;
		spawner.tapsPerEmission = tapsPerEmission;
		spawner.initialAmount = charges;
		spawner.minHarvestInterval = 60f;
		spawner.maxHarvestInterval = 120f;
		spawner.dustParticleSystem = PrefabObject("Dust");
	}

	// ---- the toys: a tap target on the pasture that wears with use; a sheep dropped on it plays its state ----
	private static void ToyPrefabs()
	{
		GameObject swing = Toy<SwingController>("prefSwingDecay", ObjectPool.ObjectType.kPropSwing, typeof(StateUseSwing), typeof(SwingInputModule), typeof(LongPressable), typeof(Prop));
		swing.GetComponent<Prop>().poolType = ObjectPool.ObjectType.kPropSwing; // a long press picks it up to move it again
		Transform anchors = PrefabChild("Swing", PrefabChild("SwingRoot", PrefabChild("Root", swing)), typeof(SpriteRenderer)).transform;
		foreach (string anchor in new[] { "SheepAnchorLeft", "SheepAnchorRight", "SheepAnchorBaby" })
			PrefabChild(anchor, anchors.gameObject).transform.localPosition = new Vector3(0f, -0.6f, 0f);
		anchors.parent.localPosition = new Vector3(0f, 1.5f, 0f);
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefSwingDecay", swing);

		GameObject seesaw = Toy<SeeSawController>("prefSeeSawDecay", ObjectPool.ObjectType.kPropSeesaw, typeof(StateUseSeeSaw), typeof(SeeSawInputModule));
		seesaw.GetComponent<SeeSawController>().board = PrefabChild("Board", seesaw, typeof(SpriteRenderer)).transform;
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefSeeSawDecay", seesaw);

		GameObject trampoline = Toy<TrampolineController>("prefTrampolineDecay", ObjectPool.ObjectType.kPropTrampoline, typeof(StateUseTrampoline), typeof(LongPressable), typeof(Prop));
		trampoline.GetComponent<Prop>().poolType = ObjectPool.ObjectType.kPropTrampoline; // a long press picks it up to move it again
		GameObject mat = PrefabChild("Mat", trampoline, typeof(SpriteRenderer), typeof(BoxCollider), typeof(ItemCollider));
		mat.layer = Layer("CollisionObject3D"); // what a falling sheep lands on
		mat.GetComponent<BoxCollider>().size = new Vector3(1f, 0.4f, 0.4f);
		mat.GetComponent<ItemCollider>().item = trampoline.GetComponent<TrampolineController>();
		trampoline.GetComponent<TrampolineController>().mat = mat.transform;
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/prefTrampolineDecay", trampoline);

		GameObject sledge = Toy<SledgeController>("pref_sledge", ObjectPool.ObjectType.kPropSledge, typeof(StateUseSledge), typeof(SledgeInputModule), typeof(PhysicObject));
		PrefabChild("SheepAnchor", PrefabChild("rotation", sledge.GetComponent<ToyDecayHandler>().completeObject)).transform.localPosition = new Vector3(0f, 0.3f, 0f);
		sledge.GetComponent<PhysicObject>().clampInsidePastureBounds = true; // it stops at the pasture's edge and drops its rider (OnClampedInPasture)
		StandIn.AddAsset("Prefabs/Props/WinterObjects/pref_sledge", sledge);
		SnowballPrefabs();
	}

	// ---- the winter sheep's snowball (a rolling sheep becomes one; two stack into a snowman), and its snow ----
	private static void SnowballPrefabs()
	{
		StandIn.AddAsset("Prefabs/snow_roll_particle", PrefabObject("snow_roll_particle", typeof(ActivateParticlesByValue)));
		StandIn.AddAsset("Prefabs/Snow_fx_01", PrefabObject("Snow_fx_01", typeof(ParticleSystem), typeof(ParticleSystemHandler)));
		foreach (string size in new[] { "big", "small" })
		{
			GameObject ball = PrefabObject("prefab_snowball_" + size, typeof(SpriteRenderer));
			ball.tag = "Snowball";
			TapTarget(ball, new Vector3(0.6f, 0.6f, 0.4f));
			foreach (Type t in new[] { typeof(PhysicObject), typeof(BounceOnTap), typeof(ShadowMeshGenerator), typeof(ColorizableObject),
				typeof(SnowballInputModule), typeof(SnowballController) })
				Serialized(ball.AddComponent(t), t.Name, 0);
			ball.GetComponent<SnowballInputModule>().highlightMask = HighlightProperties.HIGHLIGHT_SNOWBALL; // what it stacks on
			SnowballController snowball = ball.GetComponent<SnowballController>();
			snowball.targetScale = Vector3.one * (size == "big" ? 1.5f : 1.2f);
			snowball.stackAnchor = PrefabChild("StackAnchor", ball).transform;
			snowball.stackAnchor.localPosition = new Vector3(0f, 0.5f, 0f);
			SnowballController.SnowmanVariation snowman = new SnowballController.SnowmanVariation { name = "Snowman" };
			snowman.partsTop.Add(PrefabChild("Hat", ball, typeof(SpriteRenderer)));
			snowman.partsBottom.Add(PrefabChild("Buttons", ball, typeof(SpriteRenderer)));
			snowman.partsTop[0].SetActive(false);
			snowman.partsBottom[0].SetActive(false);
			snowball.snowmanVariations.Add(snowman);
			StandIn.AddAsset("Prefabs/Sheep/prefab_snowball_" + size, ball);
		}
	}

	/// <summary>A toy as its prefab holds it: its pool type finds its shop item; useState names the state a sheep
	/// dropped on it plays (PlanTarget.defaultState).</summary>
	private static GameObject Toy<T>(string name, ObjectPool.ObjectType poolType, Type useState, params Type[] more) where T : Toy
	{
		GameObject toy = PrefabObject(name, typeof(SpriteRenderer));
		TapTarget(toy, new Vector3(1f, 1f, 0.4f));
		foreach (Type t in new[] { typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(ShadowMeshGenerator), typeof(ToyDecayHandler), typeof(T) })
			Serialized(toy.AddComponent(t), t.Name, 0);
		foreach (Type t in more) Serialized(toy.AddComponent(t), t.Name, 0);
		ToyDecayHandler decay = toy.GetComponent<ToyDecayHandler>();
		decay.minutesToDecay = 60f;
		decay.minutesToBeRemoved = 10f;
		decay.durabilityUsePerActivation = 0.05f;
		decay.completeObject = PrefabChild("Complete", toy); // what the rebuild shows and bounces
		toy.GetComponent<T>().poolType = poolType;
		if (useState != null) toy.GetComponent<T>().defaultState = new TextAsset(string.Empty) { name = useState.Name };
		return toy;
	}

	// ---- the easter egg, its burst, and the hollow tree that hides eggs ----
	private static void EasterPrefabs()
	{
		GameObject egg = PrefabObject("prefEasterEgg", typeof(SpriteRenderer));
		TapTarget(egg, new Vector3(0.6f, 0.6f, 0.4f));
		foreach (Type t in new[] { typeof(PhysicObject), typeof(EventDispatcherThunderTarget), typeof(EasterEgg), typeof(TossableItem) })
			Serialized(egg.AddComponent(t), t.Name, 0);
		egg.GetComponent<TossableItem>().priority = -1; // asked after its tap (ActivateOnTap): a tap cracks it, a drag throws it
		EasterEgg easterEgg = egg.GetComponent<EasterEgg>();
		Set(easterEgg, "cracks", new[] { PrefabChild("crack1", egg, typeof(SpriteRenderer)), PrefabChild("crack2", egg, typeof(SpriteRenderer)) });
		Type colorType = typeof(EasterEgg).GetNestedType("EggColor", System.Reflection.BindingFlags.NonPublic);
		Array colors = Array.CreateInstance(colorType, 1);
		colors.SetValue(Activator.CreateInstance(colorType), 0);
		Set(easterEgg, "eggColors", colors);
		Set(easterEgg, "crackImpactVelocity", new[] { 2f, 2.4f }); // under its fastest fall (PhysicObject: 9.81 * gravityScale 0.25)
		StandIn.AddAsset("Prefabs/prefEasterEgg", egg);
		StandIn.AddAsset("Prefabs/EggBreakParticle", PrefabObject("EggBreakParticle", typeof(ParticleSystem)));

		GameObject tree = PrefabObject("pref_tree_bunny", typeof(SpriteRenderer));
		TapTarget(tree, new Vector3(1f, 2f, 0.4f));
		foreach (Type t in new[] { typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(ShadowMeshGenerator), typeof(EasterEggSpawner) })
			Serialized(tree.AddComponent(t), t.Name, 0);
		Add<Prop>(tree).poolType = ObjectPool.ObjectType.kPropBunnyTree; // its shop item is found by it when it is placed
		GameObject spot = PrefabChild("EggSpot", tree);
		spot.transform.localPosition = new Vector3(0f, 1.5f, 0f); // up in the crown
		tree.GetComponent<EasterEggSpawner>().spawnData = new[] { new EasterEggSpawner.SpawnData(spot) };
		StandIn.AddAsset("Prefabs/Props/EasterObjects/pref_tree_bunny", tree);
	}

	// ---- the winter stove: burns down through its stages, relit for wood ----
	private static void StovePrefab()
	{
		GameObject stove = PrefabObject("pref_stove", typeof(SpriteRenderer), typeof(Animator));
		TapTarget(stove, new Vector3(0.6f, 0.6f, 0.4f));
		stove.AddComponent<SphereCollider>().isTrigger = true;
		foreach (Type t in new[] { typeof(PlaceableObjectData), typeof(PlaceableObject), typeof(LightMeshGenerator), typeof(LightZone), typeof(StoveDecayHandler) })
			Serialized(stove.AddComponent(t), t.Name, 0);
		stove.GetComponent<LightMeshGenerator>().shadowMaterial = new Material(Shader.Find("Sprites/Default"));
		Add<Prop>(stove).poolType = ObjectPool.ObjectType.kPropStove; // the shop's stove is found by it when it is placed
		StoveDecayHandler handler = stove.GetComponent<StoveDecayHandler>();
		Set(handler, "mRebuildTimes", 2);
		handler.minutesToBeRemoved = 10f; // broken, it waits that long to be rebuilt
		Set(handler, "mStages", new List<StoveDecayHandler.StageParams> {
			Stage(StoveDecayHandler.Stage.BIG, 120f, StoveDecayHandler.Stage.SMALL, 3f),
			Stage(StoveDecayHandler.Stage.SMALL, 120f, StoveDecayHandler.Stage.EMBER, 2f),
			Stage(StoveDecayHandler.Stage.EMBER, 60f, StoveDecayHandler.Stage.OFF, 1f),
			Stage(StoveDecayHandler.Stage.OFF, 0f, StoveDecayHandler.Stage.SMALL, 0f),
			Stage(StoveDecayHandler.Stage.BROKEN, 0f, StoveDecayHandler.Stage.NONE, 0f) });
		StandIn.AddAsset("AssetBundles/prefabs.hd_default/pref_stove", stove);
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

	// ---- the rebuild's hammer and saw (child 0 holds them) and its star bling ----
	private static void BuildFXPrefabs()
	{
		GameObject fx = PrefabObject("prefBuildFX", typeof(Animator), typeof(MeshFilter), typeof(ParticleEmitter));
		GameObject tools = PrefabChild("tools", fx);
		PrefabChild("saw_transform", tools, typeof(SpriteRenderer));
		PrefabChild("hammer_transform", tools, typeof(SpriteRenderer));
		StandIn.AddAsset("Prefabs/Props/prefBuildFX", fx);
		StandIn.AddAsset("Prefabs/Props/prefBuildFXBling", PrefabObject("prefBuildFXBling", typeof(MeshFilter), typeof(ParticleEmitter)));
	}
}
