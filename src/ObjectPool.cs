/*
 * Keeps a singleton pool of reusable Unity GameObjects, keyed by ObjectType and by variation
 * index, with each variation coming from one Resources path or one asset bundle asset. Initialize
 * drives Init as a step-by-step state machine: it registers every type's prefab source, some gated
 * by the current environment, then creates the root objects and dictionaries, and finally lets
 * CreateObjectPools pre-create inactive instances within a per-frame time budget. GetObject takes
 * an instance from a queue or makes a new one, places and parents it, runs reset and activation
 * callbacks and tracks it as "in pasture"; PoolObject reverses that and marks the instance as
 * needing a reset on its next use. ReloadObjectPool and RemovedUnusedObjects walk the same shared
 * enumerator to build, drop or rebuild pools after the environment or a bundle variant changes.
 * The registration step must run before any lookup, since every other dictionary is keyed by the
 * types registered there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;

public class ObjectPool
{

	/// <summary>
	/// Realtime budget in seconds: CreateObjectPools and DestroyUnusedObjects stop after the type
	/// whose processing pushes the elapsed time past it. Init also returns it as the progress value
	/// after the first registration step.
	/// </summary>
	private const
	float MAX_TIME_TO_LOAD_PER_FRAME = 0.1f;

	/// <summary>
	/// Current step of Init. It starts at kNone, the enum's default value, and advances at most one
	/// step per call.
	/// </summary>
	private LoadingState mLoadingState;

	/// <summary>
	/// Group name to a child transform of mRoot, filled lazily by GetParentForType, e.g. "sheep"
	/// for every kSheep type.
	/// </summary>
	private Dictionary<string, Transform> mParents;
	private GameObject mRoot;
	/// <summary>
	/// Registry of every type's prefab source, filled only in the registration steps. Its keys
	/// define which types get entries in all the other dictionaries, and Dictionary.Add throws if a
	/// type is registered twice.
	/// </summary>
	private Dictionary<ObjectType, TypeToPrefab> mObjectTypeToPrefab;
	/// <summary>
	/// Per type, an array holding one queue of idle instances per variation. A null array means no
	/// pool is built for that type right now, for example because its environment requirement is
	/// not met.
	/// </summary>
	private Dictionary<ObjectType, Queue<GameObject>[]> mObjectPools;
	/// <summary>
	/// Per type, the handed-out objects being tracked. The list is created at registration, so it
	/// exists even while the type's pool array is null.
	/// </summary>
	private Dictionary<ObjectType, List<GameObject>> mObjectsInPasture;
	/// <summary>
	/// Parallel to mObjectPools: each flag says whether the matching queued instance is still fresh
	/// (true, from AddObject) or has been used and returned (false, from PoolObject). GetObject
	/// calls Reset only on false.
	/// </summary>
	private Dictionary<ObjectType, Queue<bool>[]> mIsObjectReset;
	/// <summary>
	/// Number of instances CreateObject has made per variation since the type's pool was last
	/// built. DestroyObject sets it to null.
	/// </summary>
	private Dictionary<ObjectType, int[]> mObjectPoolSizes;
	/// <summary>
	/// Parent for every idle pooled instance, created in the kInitDictionaries step.
	/// </summary>
	private GameObject mDisabledRoot;

	/// <summary>
	/// The single instance; Reset sets it back to null.
	/// </summary>
	private static ObjectPool instance;

	private ObjectPool()
	{
	}


	/// <summary>
	/// Static flag that is set only in the kFinalize step. Initialize returns 1 straight away while
	/// it is true, and Reset clears it.
	/// </summary>
	public static bool isInitialized = false;

	/// <summary>
	/// Lazily creates the instance. After Reset the next call builds a fresh, unloaded pool that
	/// needs Initialize again.
	/// </summary>
	public static ObjectPool GetInstance()
	{
		if (instance == null)
		{
			instance = new ObjectPool();
		}
		return instance;
	}

	/// <summary>
	/// Brings objects that already exist in the scene with a SaveGameObjectPool component through
	/// the same OnCreated and OnActivated callbacks that pooled instances get, then marks them so a
	/// later call skips them. This reads mObjectsInPasture, so registration must have run, and each
	/// object's type must be a registered key.
	/// </summary>
	public void ProcessStartObjects()
	{
		SaveGameObjectPool[] objects = GameObject.FindObjectsOfType<SaveGameObjectPool>();

		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i].isInitialized)
			{
				continue; // already initialized
			}

			InitializeObject(objects[i].gameObject);
			Activate(objects[i].gameObject);

			SaveGameObjectPool poolObject = objects[i];
			// Marking the object before the pasture check means objects outside the pasture are
			// still skipped on the next call.
			poolObject.SetInitialized();

			PlaceableObject placeableObject = poolObject.GetComponent<PlaceableObject>();
			if (placeableObject != null)
			{
				placeableObject.AdjustHeight();
			}

			// Objects flagged as outside the pasture are initialized and activated but not
			// tracked, so GetObjectCount does not include them.
			PastureLimitCheck pastureLimitCheck = poolObject.GetComponent<PastureLimitCheck>();
			if (pastureLimitCheck != null && pastureLimitCheck.isOutsidePasture)
			{
				continue;
			}

			mObjectsInPasture[objects[i].type].Add(objects[i].gameObject);
		}
	}

	#region ---------------------------------------------- BUILDING THE OBJECT POOL --

	/// <summary>
	/// With loadInstant, Init is called repeatedly until it reports 1.0, so every step finishes in
	/// this one call. Otherwise each call does one step and returns its progress, and the caller
	/// keeps calling, e.g. once per frame, until it gets 1.0.
	/// </summary>
	public float Initialize(bool loadInstant)
	{
		if (isInitialized)
		{
			return 1.0f;
		}

		// The empty loop body is intended: each Init call advances the state machine, and the loop
		// ends once kFinalize returns 1.0.
		if (loadInstant)
		{
			while (Init() < 1.0f)
			{
			}

			return 1.0f;
		}
		else
		{
			return Init();
		}
	}

	/// <summary>
	/// Performs one loading step and returns overall progress. Over successive calls the values go
	/// 0, 0.1, 0.2, 0.4, then 0.4 to 0.95 while instances are created, and finally 1.0.
	/// </summary>
	float Init()
	{
		// The component type that CreateObject adds to every instance of a type. Most
		// registrations pass ltype, while a few sheep and balloon types pass stype.
		var stype = typeof(SaveGameObjectPoolGlobal);
		var ltype = typeof(SaveGameObjectPoolSpecific);

		switch (mLoadingState)
		{
			// The first call only moves to the first registration step and does no work, so
			// progress starts at 0.
			case LoadingState.kNone:
				mLoadingState = LoadingState.kLoadPrefabs_01;
				return 0f;

			case LoadingState.kLoadPrefabs_01:
				// The registry and the pasture lists are created here rather than in
				// kInitDictionaries, because every AddPrefab call below writes to both.
				mObjectTypeToPrefab = new Dictionary<ObjectType, TypeToPrefab>();
				mObjectsInPasture = new Dictionary<ObjectType, List<GameObject>>();

				// One requirement object can be shared by many types. Types registered with
				// farmEnv get a pool only while the current environment is kFarm.
				PoolLoadByEnvironmentRequirement farmEnv = new PoolLoadByEnvironmentRequirement(Environments.kFarm);

				// The int is how many instances each variation pre-creates, and each string after
				// the bundle name is one variation whose index is its position. Grass therefore
				// gets 4 queues holding 1 instance each.
				AddPrefabFromAssetBundle(ObjectType.kConsumableGrass, 1,
					ltype, "prefabs", "prefGrass_01", "prefGrass_02", "prefGrass_03", "prefGrass_04");
				AddPrefabFromAssetBundle(ObjectType.kPuddlePuddle, 1,
					ltype, "prefabs", "prefPuddle");
				AddPrefabFromAssetBundle(ObjectType.kConsumableClover, 1,
					ltype, "prefabs", "prefClover_01", "prefClover_02", "prefClover_03", "prefClover_04");
				AddPrefabFromAssetBundle(ObjectType.kConsumableFlower, 1,
					ltype, "prefabs", "prefFlower_01", "prefFlower_02");
				AddPrefabFromAssetBundle(ObjectType.kConsumableMushroom, 1,
					ltype, "prefabs", "prefMushroom_01", "prefMushroom_02", "prefMushroom_03");
				AddPrefabFromAssetBundle(ObjectType.kConsumableHerb, 1,
					ltype, "prefabs", "prefHerb_01", "prefHerb_02", "prefHerb_03", "prefHerb_04");
				// Resources registrations take paths under a Resources folder. Asset bundle
				// registrations take a bundle name followed by asset names.
				AddPrefabFromResources(ObjectType.kSheepAdult, 1,
					stype, "Prefabs/Sheep/prefab_sheep_man");
				AddPrefabFromResources(ObjectType.kSheepBaby, 1,
					stype, "Prefabs/Sheep/prefab_sheep_baby");
				AddPrefabFromResources(ObjectType.kSheepLightning, 1,
					ltype, "Prefabs/Sheep/prefab_sheep_man_flashed");
				AddPrefabFromResources(ObjectType.kCloudCloud, 1,
					ltype, "Prefabs/Cloud/Cloud");
				AddPrefabFromAssetBundle(ObjectType.kPropTrampoline, 1,
					ltype, "prefabs", "prefTrampolineDecay");
				AddPrefabFromAssetBundle(ObjectType.kPropSwing, 1,
					ltype, "prefabs", "prefSwingDecay");
				AddPrefabFromAssetBundle(ObjectType.kPropSeesaw, 1,
					ltype, "prefabs", "prefSeeSawDecay");
				AddPrefabFromAssetBundle(ObjectType.kPropCampfire, 1,
					ltype, "prefabs", "prefFireDecay");
				AddPrefabFromAssetBundle(ObjectType.kPropStove, 1,
					ltype, "prefabs", "pref_stove");
				AddPrefabFromAssetBundle(ObjectType.kPropAppleTree, 1,
					ltype, "prefabs", "prefTreeDecay_appletree");
				AddPrefabFromAssetBundle(ObjectType.kPropBananaTree, 1,
					ltype, "prefabs", "prefTreeDecay_bananatree");
				AddPrefabFromAssetBundle(ObjectType.kPropBlackberryBush, 1,
					ltype, "prefabs", "prefBlackberryBush");

				AddPrefabFromResources(ObjectType.kPropBlackberryBushBag, 1,
					ltype, "Prefabs/Seedlings/Bags/prefBlackberryBushBag");
				AddPrefabFromAssetBundle(ObjectType.kPropBlackberryBushSeedling, 1,
					ltype, "prefabs", "prefBlackberryBushSeedling");
				AddPrefabFromAssetBundle(ObjectType.kPropTree, 1,
					ltype, "prefabs", "prefTreeDecay_001", "prefTreeDecay_002", "prefTreeDecay_003", "prefTreeDecay_004", "prefTreeDecay_005");
				AddPrefabFromAssetBundle(ObjectType.kPropFence, 1,
					ltype, "prefabs", "prefFenceComplete");
				AddPrefabFromAssetBundle(ObjectType.kPropRamp, 1,
					ltype, "prefabs", "prefRamp");
				AddPrefabFromAssetBundle(ObjectType.kPropStone, 1,
					ltype, "prefabs", "prefStoneComplete");

				AddPrefabFromAssetBundle(ObjectType.kPropTreeSeedling, 1, ltype, "prefabs", "prefTreeSeedling");
				AddPrefabFromAssetBundle(ObjectType.kConsumableGrassSeedling, 1, ltype, "prefabs", "prefGrassSeedling");
				AddPrefabFromAssetBundle(ObjectType.kPropConiferSeedling, 1, ltype, "prefabs", "prefConiferSeedling");

				AddPrefabFromAssetBundle(ObjectType.kPropConifer, 1, ltype, "prefabs", "pref_conifer_01");
				AddPrefabFromResources(ObjectType.kPropConiferBag, 1, ltype, "Prefabs/Seedlings/Bags/prefConiferBag");

				AddPrefabFromAssetBundle(ObjectType.kConsumableFlowerSeedling, 1, ltype, "prefabs", "prefFlowerSeedling", "prefFlowerSeedlingBig");
				AddPrefabFromAssetBundle(ObjectType.kConsumableHerbSeedling, 1, ltype, "prefabs", "prefHerbSeedling");
				AddPrefabFromAssetBundle(ObjectType.kPropAppleTreeSeedling, 1, ltype, "prefabs", "prefAppleTreeSeedling");

				AddPrefabFromAssetBundle(ObjectType.kPropBananaTreeSeedling, 1, ltype, "prefabs", "prefBananaTreeSeedling");
				AddPrefabFromResources(ObjectType.kPropAppleTreeBag, 1, ltype, "Prefabs/Seedlings/Bags/prefAppleTreeBag");
				AddPrefabFromResources(ObjectType.kPropBananaTreeBag, 1, ltype, "Prefabs/Seedlings/Bags/prefBananaTreeBag");
				AddPrefabFromResources(ObjectType.kPropTreeBag, 1, ltype, "Prefabs/Seedlings/Bags/prefTreeBag");
				AddPrefabFromResources(ObjectType.kPropGrassBag, 1, ltype, "Prefabs/Seedlings/Bags/prefGrassBag");
				AddPrefabFromResources(ObjectType.kPropFlowerBag, 1, ltype, "Prefabs/Seedlings/Bags/prefFlowerBag");
				AddPrefabFromResources(ObjectType.kPropHerbBag, 1, ltype, "Prefabs/Seedlings/Bags/prefHerbBag");

				AddPrefabFromResources(ObjectType.kSheepShop, 1,
					ltype, "Prefabs/Sheep/prefBuySheep");

				AddPrefabFromResources(ObjectType.kDefaultExpBubble,
					1, ltype, "Prefabs/General/prefExpBubble");

				AddPrefabFromResources(ObjectType.kDefaultResourceGem,
					1, ltype, "Prefabs/InGameResources/GemResource");
				AddPrefabFromResources(ObjectType.kDefaultResourceStar,
					1, ltype, "Prefabs/InGameResources/StarResource", "Prefabs/InGameResources/prefabHappyStar");
				AddPrefabFromResources(ObjectType.kDefaultResourcePetal,
					1, ltype, "Prefabs/InGameResources/PetalResource");
				AddPrefabFromResources(ObjectType.kDefaultResourceWood,
					1, ltype, "Prefabs/InGameResources/WoodResource");
				AddPrefabFromResources(ObjectType.kDefaultResourceWool,
					1, ltype, "Prefabs/InGameResources/WoolResource");

				AddPrefabFromAssetBundle(ObjectType.kPropWell,
					1, ltype, "prefabs", "prefWellDecay");

				AddPrefabFromAssetBundle(ObjectType.kDefaultWaterBucket, 1,
					ltype, "prefabs", "prefBucket");

				AddPrefabFromResources(ObjectType.kParticleHitFeedback,
					1, ltype, "Prefabs/prefabFeedbackParticle");
				AddPrefabFromResources(ObjectType.kParticleHitFeedbackNegative,
					1, ltype, "Prefabs/prefabFeedbackNegativeParticle");
				AddPrefabFromResources(ObjectType.kParticleGoblet,
					1, ltype, "Prefabs/Props/pref_goblet");
				AddPrefabFromResources(ObjectType.kSheepDying,
					1, ltype, "Sheep/prefab_sheep_man_die");
				AddPrefabFromAssetBundle(ObjectType.kPropBrokenBarrel, 1,
					ltype, "prefabs", "prefBrokenBarrelComplete");

				//farm specific
				AddPrefabFromResources(ObjectType.kPropBarrow, 1,
					ltype, farmEnv, "Prefabs/Props/FarmObjects/pref_barrow");
				AddPrefabFromResources(ObjectType.kPropBirdhouse, 1,
					ltype, farmEnv, "Prefabs/Props/FarmObjects/pref_birdhouse");
				AddPrefabFromResources(ObjectType.kPropBrokenWheel, 1,
					ltype, farmEnv, "Prefabs/Props/FarmObjects/pref_brokenwheel");
				AddPrefabFromResources(ObjectType.kPropHeylevers, 1,
					ltype, farmEnv, "Prefabs/Props/FarmObjects/pref_heylevers");
				AddPrefabFromResources(ObjectType.kPropPinwheel, 1,
					ltype, farmEnv, "Prefabs/Props/FarmObjects/pref_pinwheel");
				AddPrefabFromResources(ObjectType.kPropScarecrow, 1,
					ltype, farmEnv, "Prefabs/Props/FarmObjects/pref_scarecrow");

				// Registration is split over two steps so that, when loading one step per call,
				// the work spreads over two calls.
				mLoadingState = LoadingState.kLoadPrefabs_02;
				return MAX_TIME_TO_LOAD_PER_FRAME;
			case LoadingState.kLoadPrefabs_02:
				// Types registered with one of these three are pooled only in the matching
				// environment; the others have no requirement and are pooled whenever Config
				// exists.
				PoolLoadByEnvironmentRequirement pirateEnv = new PoolLoadByEnvironmentRequirement(Environments.kPirate);
				PoolLoadByEnvironmentRequirement wildWestEnv = new PoolLoadByEnvironmentRequirement(Environments.kWildWest);
				PoolLoadByEnvironmentRequirement winterEnv = new PoolLoadByEnvironmentRequirement(Environments.kWinter);

				AddPrefabFromResources(ObjectType.kPropBottle, 1, ltype, pirateEnv, "Prefabs/Props/PirateObjects/bottle");
				AddPrefabFromResources(ObjectType.kPropSteeringWheel, 1, ltype, pirateEnv, "Prefabs/Props/PirateObjects/steering wheel");
				AddPrefabFromResources(ObjectType.kPropFigurehead, 1, ltype, pirateEnv, "Prefabs/Props/PirateObjects/figurehead");
				AddPrefabFromResources(ObjectType.kPropBarrel, 1, ltype, pirateEnv, "Prefabs/Props/PirateObjects/BarrelComplete");
				AddPrefabFromResources(ObjectType.kPropSaber, 1, ltype, pirateEnv, "Prefabs/Props/PirateObjects/SaberComplete");

				AddPrefabFromResources(ObjectType.kPropAxe, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/pref_axe");
				AddPrefabFromResources(ObjectType.kPropGold, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/pref_gold");
				AddPrefabFromResources(ObjectType.kPropLamp, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/pref_lamp");
				AddPrefabFromResources(ObjectType.kPropStake, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/pref_stake");
				AddPrefabFromResources(ObjectType.kPropSkeleton, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/prefSkeletonComplete");
				AddPrefabFromResources(ObjectType.kPropSkull, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/prefSkullComplete");

				AddPrefabFromResources(ObjectType.kPropCactus, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/Cactus/cacti");

				AddPrefabFromResources(ObjectType.kPropLeather, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/prefLeatherComplete");
				AddPrefabFromResources(ObjectType.kPropSaddle, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/pref_saddle");
				AddPrefabFromResources(ObjectType.kPropBottles, 1, ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/pref_bottles");

				AddPrefabFromResources(ObjectType.kPropCactusSeedling, 1, ltype, wildWestEnv, "Prefabs/Seedlings/prefCactusSeedling");
				AddPrefabFromResources(ObjectType.kPropCactusSeedlingBag, 1, ltype, wildWestEnv, "Prefabs/Seedlings/Bags/prefCactusBag");

				AddPrefabFromResources(ObjectType.kPropAnchor, 1, ltype, pirateEnv, "Prefabs/Props/PirateObjects/Anker");

				AddPrefabFromResources(ObjectType.kBalloonTutorial, 1,
					stype, "Prefabs/Balloons/Tutorial_Balloon");
				AddPrefabFromResources(ObjectType.kBalloonChallenge, 1,
					stype, "Prefabs/Balloons/Challenge_Balloon_01");

				AddPrefabFromResources(ObjectType.kSheepHeart, 1,
					ltype, "Prefabs/Sheep/prefab_heart_love");
				AddPrefabFromResources(ObjectType.kSheepTrampoline, 1,
					ltype, "Prefabs/Sheep/prefab_sheep_man_salto", "Prefabs/Sheep/prefab_sheep_baby_salto");

				AddPrefabFromResources(ObjectType.kPropTreasure, 1,
					ltype, pirateEnv, "Prefabs/Props/PirateObjects/pref_treasure");
				AddPrefabFromResources(ObjectType.kPropFishTrap, 1,
					ltype, pirateEnv, "Prefabs/Props/PirateObjects/pref_fishtrap");
				AddPrefabFromResources(ObjectType.kPropBottleShip, 1,
					ltype, pirateEnv, "Prefabs/Props/PirateObjects/pref_bottleship");
				AddPrefabFromResources(ObjectType.kPropReeling, 1,
					ltype, pirateEnv, "Prefabs/Props/PirateObjects/pref_reeling_complete");
				AddPrefabFromResources(ObjectType.kPropParrot, 1,
					ltype, pirateEnv, "Prefabs/Props/PirateObjects/pref_parrot");

				AddPrefabFromResources(ObjectType.kBalloonChallengeGem, 1,
					stype, "Prefabs/Balloons/Gem_Challenge_Balloon");

				AddPrefabFromAssetBundle(ObjectType.kPropTombstone, 1,
					ltype, "prefabs", "pref_tombstone_normal_01", "pref_tombstone_normal_02", "pref_tombstone_normal_03", "pref_tombstone_normal_04");
				AddPrefabFromAssetBundle(ObjectType.kPropTombstoneSpecial, 1,
					ltype, "prefabs", "pref_tombstone_special_01", "pref_tombstone_special_02", "pref_tombstone_special_03", "pref_tombstone_special_04", "pref_tombstone_special_05");
				AddPrefabFromAssetBundle(ObjectType.kConsumableWateringCan, 1,
					ltype, "prefabs", "prefab_watercan_fx");

				AddPrefabFromResources(ObjectType.kPropResurrection, 1,
					ltype, "Prefabs/tombstone/pref_ResurrectionBeam");
				AddPrefabFromResources(ObjectType.kPropTumbleweed, 1,
					ltype, wildWestEnv, "Prefabs/Props/CowboyObjects/pref_tumbleweed");

				AddPrefabFromResources(ObjectType.kRewardedVideoBalloon, 1,
					stype, "Prefabs/Balloons/Rewarded_Video_Balloon");

				// Fruit pre-creates 5 instances per variation. Extra demand beyond the queue is
				// met by CreateObject in GetObject.
				AddPrefabFromAssetBundle(ObjectType.kFruitApple, 5,
					ltype, "prefabs", "prefApple");
				AddPrefabFromAssetBundle(ObjectType.kFruitBanana, 5,
					ltype, "prefabs", "prefBanana");
				AddPrefabFromAssetBundle(ObjectType.kFruitBlackberry, 5,
					ltype, "prefabs", "prefBlackBerry");

				// Two variations with 3 instances each gives 6 snowball instances, and only in the
				// winter environment.
				AddPrefabFromResources(ObjectType.kSheepSnowball, 3,
					ltype, winterEnv, "Prefabs/Sheep/prefab_snowball_big", "Prefabs/Sheep/prefab_snowball_small");

				//limitter stones
				AddPrefabFromAssetBundle(ObjectType.kPropPastureLimitter,
					16, ltype, "prefabs", "prefStoneLimitter");
				AddPrefabFromAssetBundle(ObjectType.kPropIncreasePastureSign, 1,
					ltype, "prefabs", "IncreasePastureSign");

				AddPrefabFromResources(ObjectType.kSheepSnowballPopoutParticle, 1, ltype, winterEnv, "Prefabs/Snow_fx_01");
				AddPrefabFromResources(ObjectType.kSheepSnowballRollParticle, 1, ltype, winterEnv, "Prefabs/snow_roll_particle");

				AddPrefabFromResources(ObjectType.kPropIceSculpture, 1, ltype, winterEnv, "Prefabs/Props/WinterObjects/pref_ice_sculptures");
				AddPrefabFromResources(ObjectType.kPropSki, 1, ltype, winterEnv, "Prefabs/Props/WinterObjects/pref_ski");
				AddPrefabFromResources(ObjectType.kPropSingingSanta, 1, ltype, winterEnv, "Prefabs/Props/WinterObjects/pref_santa");
				AddPrefabFromResources(ObjectType.kPropStreetLight, 1, ltype, winterEnv, "Prefabs/Props/WinterObjects/pref_streetlights");
				AddPrefabFromResources(ObjectType.kPropIlluminatedSheep, 1, ltype, winterEnv, "Prefabs/Props/WinterObjects/pref_lightdeko");

				// These come from the "particles" bundle rather than "prefabs".
				AddPrefabFromAssetBundle(ObjectType.kCloudParticle, 3, ltype, "particles", "prefCloudParticle");
				AddPrefabFromAssetBundle(ObjectType.kSheepDustParticle, 2, ltype, "particles", "dustParticle_sheep", "dustParticle_baby");

				AddPrefabFromResources(ObjectType.kPropSledge, 1, ltype, winterEnv, "Prefabs/Props/WinterObjects/pref_sledge");

				AddPrefabFromAssetBundle(ObjectType.kPropMenuGrass, 4, ltype, "prefabs", "prefab_grass_MainMenu");

				AddPrefabFromResources(ObjectType.kSheepBabyBirth, 1, stype, "Sheep/prefab_sheep_baby_birth");
				AddPrefabFromResources(ObjectType.kSheepGobletParticle, 5, ltype, "Prefabs/prefabSheepGobletParticle");

				AddPrefabFromResources(ObjectType.kPropEasterEgg, 1, ltype, "Prefabs/prefEasterEgg");
				AddPrefabFromResources(ObjectType.kEggBreakParticle, 1, ltype, "Prefabs/EggBreakParticle");
				AddPrefabFromResources(ObjectType.kPropBunnyTree, 1, ltype, "Prefabs/Props/EasterObjects/pref_tree_bunny");
				AddPrefabFromResources(ObjectType.kPropEasterBasket, 1, ltype, "Prefabs/Props/EasterObjects/pref_basket_complete");
				AddPrefabFromResources(ObjectType.kPropEasterIslandStatue, 1, ltype, "Prefabs/Props/EasterObjects/pref_statue_easter_island");
				AddPrefabFromResources(ObjectType.kPropFabergeEgg, 1, ltype, "Prefabs/Props/EasterObjects/pref_faberge");

				// Runs after both batches are registered. Any type registered with no path or
				// asset name has zero variations, and loading stops with an exception that lists
				// those types one per line.
				if (mObjectTypeToPrefab.Values.Where(x => x.GetVariationCount() == 0).Count() > 0)
				{
					var list = mObjectTypeToPrefab.Where(x => x.Value.GetVariationCount() == 0).Select(x => x.Key).ToList();
					string res = string.Empty;
					for (int i = 0; i < list.Count; i++)
					{
						res += "\n" + list[i].ToString();
					}
					throw new MissingComponentException("Make sure all objecttypes are adding at least one prefab path!\n" + res);
				}

				// From here on the registry must not change, since kInitDictionaries captures an
				// enumerator over it.
				mLoadingState = LoadingState.kInitDictionaries;
				return 0.2f;
			case LoadingState.kInitDictionaries:
				// Reset only drops references to these two roots; it does not destroy them.
				mDisabledRoot = new GameObject("disabled_gameObjects");
				mRoot = new GameObject("pooled_objects");
				mParents = new Dictionary<string, Transform>();
				mObjectPools = new Dictionary<ObjectType, Queue<GameObject>[]>();
				mObjectPoolSizes = new Dictionary<ObjectType, int[]>();
				mIsObjectReset = new Dictionary<ObjectType, Queue<bool>[]>();

				// The enumerator is a struct stored in a field, so MoveNext progress carries
				// across separate CreateObjectPools calls. Adding to or removing from
				// mObjectTypeToPrefab while it is in use makes MoveNext throw.
				mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
				mDictIndex = 0;

				mLoadingState = LoadingState.kCreateObjects;
				return 0.4f;
			case LoadingState.kCreateObjects:
				float progress = 0f;
				if (progress < 1.0f)
				{
					// CreateObjectPools does at most one time budget of work per call and returns
					// the fraction of types processed.
					progress = CreateObjectPools();
					if (progress >= 1.0f)
					{
						mLoadingState = LoadingState.kFinalize;
					}
				}

				// Maps creation progress onto 0.4 to 0.95. For example, half the types done gives
				// 0.4 + 0.5 * 0.55 = 0.675, so 1.0 is reported only by kFinalize.
				return 0.4f + progress * 0.55f;
			// Kept as a separate step so isInitialized becomes true, and 1.0 is reported, only
			// after creation has completed.
			case LoadingState.kFinalize:
				mLoadingState = LoadingState.kLoaded;
				isInitialized = true;
				return 1.0f;
			// kLoaded has no case. Initialize avoids reaching here by returning early once
			// isInitialized is set.
			default:
				Debug.LogWarning("Undefined loading step in ObjectPool!");
				return 0.0f;
		}
	}

	//If loadrequirement returns false, it won't be loaded
	void AddPrefabFromResources(ObjectType objectType, int instances, Type saveGameType, params string[] paths)
	{
		// A null requirement makes ShouldBeLoaded depend only on GlobalGameObjects.Config being
		// present.
		AddPrefabFromResources(objectType, instances, saveGameType, null, paths);
	}

	void AddPrefabFromResources(ObjectType objectType, int instances, Type saveGameType, PoolLoadRequirement requirement, params string[] paths)
	{
		// Each registration also creates the type's pasture list, so both dictionaries always hold
		// the same keys.
		mObjectTypeToPrefab.Add(objectType, new ResourceTypeToPrefab(saveGameType, instances, requirement, paths));
		mObjectsInPasture.Add(objectType, new List<GameObject>());
	}

	//If loadrequirement returns false, it won't be loaded
	void AddPrefabFromAssetBundle(ObjectType objectType, int instances, Type saveGameType,
		string assetBundleName, params string[] assetNames)
	{
		AddPrefabFromAssetBundle(objectType, instances, saveGameType, null, assetBundleName, assetNames);
	}

	void AddPrefabFromAssetBundle(ObjectType objectType, int instances, Type saveGameType, PoolLoadRequirement requirement,
		string assetBundleName, params string[] assetNames)
	{
		mObjectTypeToPrefab.Add(objectType, new AssetBundleTypeToPrefab(saveGameType, instances, requirement, assetBundleName, assetNames));
		mObjectsInPasture.Add(objectType, new List<GameObject>());
	}
	#endregion

	#region ---------------------------------------- DESTROYING / RECREATING OBJECTPOOL --

	/// <summary>
	/// Coroutine that rebuilds pools to match the current environment and bundle variants. It
	/// restarts the shared cursor, runs CreateObjectPools one time budget per frame, and shares
	/// mDictenumerator with Init and RemovedUnusedObjects, so only one of them should run at a
	/// time.
	/// </summary>
	public IEnumerator ReloadObjectPool()
	{
		mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
		mDictIndex = 0;

		float progress = 0.0f;
		while (progress < 1.0f)
		{
			progress = CreateObjectPools();
			yield return null;
		}

		// Object.Destroy takes effect only at the end of a frame, so waiting frames lets the
		// destroyed instances go away before unused prefab assets are unloaded.
		yield return null;
		yield return null;

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The order in which Init walks its steps.
	/// </summary>
	enum LoadingState
	{
		kNone,
		kLoadPrefabs_01,
		kLoadPrefabs_02,
		kInitDictionaries,
		kCreateObjects,
		kFinalize,
		kLoaded,
	}

	/// <summary>
	/// Cursor shared by the Init creation step and both coroutines. mDictIndex counts the types
	/// processed, for progress.
	/// </summary>
	Dictionary<ObjectType, TypeToPrefab>.Enumerator mDictenumerator;
	int mDictIndex;

	/// <summary>
	/// Creates the object pool.
	/// </summary>
	/// <returns>The object pools loading progress (0..1)</returns>
	float CreateObjectPools()
	{
		// Each pass handles one type and then checks the time, so every call processes at least
		// one type. Progress is processed over total; e.g. 40 of 160 types gives 0.25. Once
		// MoveNext returns false the result stays 1.0.
		var startTime = Time.realtimeSinceStartup;
		while (mDictenumerator.MoveNext())
		{
			var current = mDictenumerator.Current;

			// Missing keys are added with null so that the indexers in AddObject and DestroyObject
			// find them. Existing entries are kept, so pools that are already built are left
			// alone.
			if (!mObjectPools.ContainsKey(current.Key))
			{
				mObjectPools.Add(current.Key, null);
			}

			if (!mIsObjectReset.ContainsKey(current.Key))
			{
				mIsObjectReset.Add(current.Key, null);
			}

			if (!mObjectPoolSizes.ContainsKey(current.Key))
			{
				mObjectPoolSizes.Add(current.Key, null);
			}

			// The reload check comes first. It is true only for asset bundle types that are loaded
			// and whose bundle changed; their instances and prefabs are dropped and then built
			// again from the new variant.
			if (mObjectTypeToPrefab[current.Key].ShouldBeReloaded())
			{
				DestroyObject(current.Key);
				AddObject(current.Key);
			}
			else if (mObjectTypeToPrefab[current.Key].ShouldBeLoaded())
			{
				// AddObject does nothing if the type's pool array already exists.
				AddObject(current.Key);
			}
			else
			{
				// A type whose requirement is no longer met loses its idle instances and prefabs,
				// and GetObject then logs an error and returns null for it.
				DestroyObject(current.Key);
			}

			++mDictIndex;

			// The break comes after mDictIndex is advanced, so the type just handled counts toward
			// progress.
			if (Time.realtimeSinceStartup > startTime + MAX_TIME_TO_LOAD_PER_FRAME)
			{
				break;
			}
		}

		return ((float)mDictIndex) / ((float)mObjectTypeToPrefab.Count);
	}

	/// <summary>
	/// Like ReloadObjectPool, but it only removes: pools that are not required or that need
	/// reloading are dropped, and nothing is built. They stay null until a CreateObjectPools pass
	/// adds them.
	/// </summary>
	public IEnumerator RemovedUnusedObjects()
	{
		mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
		mDictIndex = 0;

		float progress = 0.0f;
		while (progress < 1.0f)
		{
			progress = DestroyUnusedObjects();
			yield return null;
		}

		yield return null;
		yield return null;

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Same walk and time budget as CreateObjectPools, but with no AddObject branch.
	/// </summary>
	float DestroyUnusedObjects()
	{
		var startTime = Time.realtimeSinceStartup;
		while (mDictenumerator.MoveNext())
		{
			var current = mDictenumerator.Current;

			if (!mObjectPools.ContainsKey(current.Key))
			{
				mObjectPools.Add(current.Key, null);
			}

			if (!mIsObjectReset.ContainsKey(current.Key))
			{
				mIsObjectReset.Add(current.Key, null);
			}

			if (!mObjectPoolSizes.ContainsKey(current.Key))
			{
				mObjectPoolSizes.Add(current.Key, null);
			}

			// A reload-pending type is destroyed here too, so the next build loads it from the
			// current bundle variant.
			if (!mObjectTypeToPrefab[current.Key].ShouldBeLoaded() ||
				mObjectTypeToPrefab[current.Key].ShouldBeReloaded())
			{
				DestroyObject(current.Key);
			}

			++mDictIndex;

			if (Time.realtimeSinceStartup > startTime + MAX_TIME_TO_LOAD_PER_FRAME)
			{
				break;
			}
		}

		return ((float)mDictIndex) / ((float)mObjectTypeToPrefab.Count);
	}

	/// <summary>
	/// Adds the objects to the pools
	/// </summary>
	/// <param name="objectType">Object type.</param>
	void AddObject(ObjectType objectType)
	{
		// Builds the pool only when none exists. LoadPrefabs throws on a missing asset before
		// anything is assigned, so the type's entries stay null.
		if (mObjectPools[objectType] == null)
		{
			mObjectTypeToPrefab[objectType].LoadPrefabs();
			var variationCount = mObjectTypeToPrefab[objectType].GetVariationCount();

			// mObjectPoolSizes must be allocated before CreateObject runs, because CreateObject
			// increments it.
			mObjectPools[objectType] = new Queue<GameObject>[variationCount];
			mIsObjectReset[objectType] = new Queue<bool>[variationCount];
			mObjectPoolSizes[objectType] = new int[variationCount];

			for (int i = 0; i < variationCount; ++i)
			{
				var instancesToLoad = mObjectTypeToPrefab[objectType].instancesToLoad;

				mObjectPools[objectType][i] = new Queue<GameObject>(instancesToLoad);
				mIsObjectReset[objectType][i] = new Queue<bool>(instancesToLoad);

				// The queue is new, so j starts at 0. For kSheepDustParticle, 2 variations times 2
				// instances makes 4 objects.
				for (int j = mObjectPools[objectType][i].Count; j < instancesToLoad; j++)
				{
					GameObject obj = CreateObject(objectType, i);
					mObjectPools[objectType][i].Enqueue(obj);
					// True marks a fresh instance, so GetObject skips Reset for it.
					mIsObjectReset[objectType][i].Enqueue(true);
					obj.transform.parent = mDisabledRoot.transform;
				}
			}
		}
	}

	/// <summary>
	/// Destroys the objects
	/// </summary>
	/// <param name="objectType">Object type.</param>
	void DestroyObject(ObjectType objectType)
	{
		// Only queued idle instances are destroyed. Objects that are handed out stay in the scene
		// and in mObjectsInPasture. Calling this on a type whose pool is already null just unloads
		// its prefabs and nulls the entries again.
		if (mObjectPools[objectType] != null)
		{
			for (int j = 0; j < mObjectPools[objectType].Length; j++)
			{
				while (mObjectPools[objectType][j].Count > 0)
				{
					var obj = mObjectPools[objectType][j].Dequeue();
					UnityEngine.Object.Destroy(obj);
				}
			}
		}

		// Drops the loaded prefab references; the assets themselves are freed later by
		// Resources.UnloadUnusedAssets in the coroutines.
		mObjectTypeToPrefab[objectType].UnloadPrefabs();

		mObjectPools[objectType] = null;
		mIsObjectReset[objectType] = null;
		mObjectPoolSizes[objectType] = null;
	}

	#endregion

	#region -------------------------------------------------------- OBJECT CREATION --

	/// <summary>
	/// Makes a new instance of one variation, sets it up and hides it, and tags it with its type,
	/// variation and save component. The prefab list must be loaded and mObjectPoolSizes allocated
	/// for the type.
	/// </summary>
	GameObject CreateObject(ObjectType type, int variation)
	{
		GameObject prefab = mObjectTypeToPrefab[type].prefabs[variation];
		if (prefab == null)
		{
			Debug.Log("Prefab variation " + variation + " for type " + type + " is null.");
		}

		var obj = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		// The instance is created with identity rotation and then given the prefab's own rotation.
		obj.transform.eulerAngles = prefab.transform.rotation.eulerAngles;

		// Runs while the instance is still active, because GetComponentsInChildren skips inactive
		// objects by default and would otherwise find no IPoolable components.
		InitializeObject(obj);

		obj.SetActive(false);
		obj.transform.position = Vector3.one * 100;

		// Adds the component type chosen at registration. save starts false, and GetObject sets it
		// to true only when the instance is handed out.
		SaveGameObjectPool componentSGOP = obj.AddComponent(mObjectTypeToPrefab[type].saveGameType) as SaveGameObjectPool;
		componentSGOP.type = type;
		componentSGOP.variation = variation;
		componentSGOP.save = false;
		componentSGOP.SetInitialized();
		mObjectPoolSizes[type][variation]++;

		return obj;
	}

	/// <summary>
	/// Returns an active instance of type t, or null if the type has no pool built. When
	/// randomVariant is set, Random.Range with an int maximum excludes that maximum, so every
	/// variation index can be picked.
	/// </summary>
	public GameObject GetObject(ObjectType t, int variant = 0, bool randomVariant = false,
			bool intoPasture = true,
			Vector3? position = null, Quaternion? rotation = null)
	{
		if (randomVariant)
		{
			variant = UnityEngine.Random.Range(0, mObjectTypeToPrefab[t].GetVariationCount());
		}

		// An index past the last variation is logged and replaced by 0 instead of failing.
		if (variant >= mObjectTypeToPrefab[t].GetVariationCount())
		{
			Debug.Log("Trying to access element " + variant + " of object \"" + t + "\", but the object only has " + mObjectTypeToPrefab[t].GetVariationCount() + " elements!");
			variant = 0;
		}

		GameObject obj = null;

		if (mObjectPools[t] == null)
		{
			Environments env = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
			Debug.LogError("Tried to load object type: " + t + " (" + variant + ") in environment: " + env + ", but the list is null");
			return null;
		}

		else if (mObjectPools[t][variant].Count > 0)
		{
			// Reuses the oldest idle instance; if the queue is empty, a new one is made below.
			obj = mObjectPools[t][variant].Dequeue();
		}

		if (obj == null)
		{
			// A new instance is not added to the flag queue, so the queue is usually empty at this
			// point and Reset is skipped for it.
			obj = CreateObject(t, variant);
		}
		else
		{
			//Re-Enable all disabled MonoBehaviours and Colliders
			foreach (var behaviour in obj.GetComponentsInChildren<MonoBehaviour>())
			{
				// Deactivate disabled every MonoBehaviour, so a reused instance needs them, and
				// its colliders, enabled again.
				behaviour.enabled = true;
			}
			foreach (var collider in obj.GetComponentsInChildren<Collider>())
			{
				collider.enabled = true;
			}
		}

		// Position and rotation are set before SetActive(true), so components that run on enable
		// already see the final placement.
		if (position.HasValue)
		{
			obj.transform.position = position.Value;
		}
		if (rotation.HasValue)
		{
			obj.transform.rotation = rotation.Value;
		}

		obj.transform.parent = GetParentForType(t);
		obj.SetActive(true);
		// Count > 0 short-circuits before Dequeue. False means the instance was used and returned,
		// so IResetable components restore their state before OnActivated runs.
		if (mIsObjectReset[t][variant].Count > 0 && !mIsObjectReset[t][variant].Dequeue())
		{
			Reset(obj);
		}
		// OnActivated runs after the object is active and reset.
		Activate(obj);
		var SGOP = obj.GetComponent<SaveGameObjectPool>();

		//the object was edited and should be saved after its creation
		//last task of the object!
		SGOP.save = true;

		// Objects fetched with intoPasture false are not counted by GetObjectCount or returned by
		// GetObjectsInPasture.
		if (intoPasture)
		{
			mObjectsInPasture[t].Add(obj);
		}

		return obj;
	}

	/// <summary>
	/// Groups instances by the first capitalized word after the enum name's first letter,
	/// lowercased. For example, kSheepBaby matches "Sheep" and becomes "sheep", and kPropTree
	/// becomes "prop". If nothing is captured, the object goes directly under mRoot.
	/// </summary>
	Transform GetParentForType(ObjectType type)
	{
		var groups = Regex.Match(type.ToString(), ".{1}([A-Z]{1}[a-z]+).*").Groups;

		string sheepstring = string.Empty;
		if (groups.Count >= 2)
		{
			sheepstring = groups[1].ToString();
			sheepstring = sheepstring.ToLower();
		}

		Transform objectParent = mRoot.transform;
		if (!sheepstring.Equals(string.Empty))
		{
			// A group's parent is created the first time it is used and reused for the rest of the
			// pool's life.
			if (!mParents.ContainsKey(sheepstring))
			{
				mParents[sheepstring] = new GameObject(sheepstring).transform;
				mParents[sheepstring].parent = mRoot.transform;
			}

			objectParent = mParents[sheepstring];
		}
		return objectParent;
	}


	#endregion

	#region -------------------------------------------------------- POOLING PREFABS --

	/// <summary>
	/// Returns an instance to its type's queue. It needs the type's pool array to be built, and it
	/// ignores null and instances already queued; Contains scans the whole queue.
	/// </summary>
	public void PoolObject(GameObject go, ObjectType type, int variant = 0, bool fromPasture = true)
	{
		if (go == null || mObjectPools[type][variant].Contains(go))
		{
			return;
		}

		// Remove does nothing if the object was not tracked, e.g. one fetched with intoPasture
		// false.
		if (fromPasture)
		{
			mObjectsInPasture[type].Remove(go);
		}

		// Clears the flag that GetObject sets, so the idle instance is not saved.
		go.GetComponent<SaveGameObjectPool>().save = false;
		mObjectPools[type][variant].Enqueue(go);
		// False means GetObject will call Reset on this instance the next time it is handed out.
		mIsObjectReset[type][variant].Enqueue(false);
		// The instance is queued before its deactivation callbacks run.
		Deactivate(go);
	}

	/// <summary>
	/// Reads the type and variation from the instance's own component. Objects without one cannot
	/// be matched to a pool and are destroyed immediately instead.
	/// </summary>
	public void TryToPoolObject(GameObject poolableObject, bool fromPasture = true)
	{
		var component = poolableObject.GetComponent<SaveGameObjectPool>();
		if (component != null)
		{
			PoolObject(poolableObject, component.type, component.variation, fromPasture);
		}
		else
		{
			Debug.Log("Object could not be pooled: " + poolableObject.name);
			GameObject.DestroyImmediate(poolableObject);
		}
	}

	public void PoolAllObjects<T>() where T : SaveGameObjectPool
	{
		// Without includeInactive, FindObjectsOfType returns only active objects, so idle pooled
		// instances, which Deactivate leaves active, are also returned and skipped by PoolObject's
		// Contains check.
		var list = GameObject.FindObjectsOfType<T>();
		for (int i = 0; i < list.Length; i++)
		{
			// Every registered type has a pasture list, so this is true for any registered type.
			var fromPasture = mObjectsInPasture.ContainsKey(list[i].type);
			PoolObject(list[i].gameObject, list[i].type, list[i].variation, fromPasture);
		}
	}

	#endregion

	#region -------------------------------------------------------- INTERFACE METHODS --

	/// <summary>
	/// A duplicate add is logged and ignored, so an object is listed at most once through this
	/// method.
	/// </summary>
	public void AddObjectToObjectsInPasture(GameObject go, ObjectType type)
	{
		if (mObjectsInPasture[type].Contains(go))
		{
			Debug.LogWarning("Object is already in the pasture: " + go.name);
		}
		else
		{
			mObjectsInPasture[type].Add(go);
		}
	}

	/// <summary>
	/// Counts tracked handed-out objects, not idle ones.
	/// </summary>
	public int GetObjectCount(ObjectType type)
	{
		return mObjectsInPasture[type].Count;
	}

	/// <summary>
	/// Returns the live list itself, so changes the caller makes change the pool's tracking. It
	/// returns null, with a warning, for an unregistered type.
	/// </summary>
	public List<GameObject> GetObjectsInPasture(ObjectType type)
	{
		List<GameObject> result = null;
		if (mObjectsInPasture != null && !mObjectsInPasture.TryGetValue(type, out result))
		{
			Debug.LogWarning("type not found: " + type);
		}
		return result;
	}

	public int GetVariationCount(ObjectType type)
	{
		return mObjectTypeToPrefab[type].GetVariationCount();
	}

	#endregion

	#region -------------------------------------------------------- CORE METHODS --

	/// <summary>
	/// Calls Reset on every IResetable component of the object and its active children.
	/// </summary>
	void Reset(GameObject go)
	{
		var comp = from x in go.GetComponentsInChildren<Component>() where x is IResetable select x;

		foreach (var c in comp)
		{
			(c as IResetable).Reset();
		}
	}

	/// <summary>
	/// Calls OnCreated once on every IPoolable component of a new or scene-placed object.
	/// </summary>
	void InitializeObject(GameObject go)
	{
		var comp = from x in go.GetComponentsInChildren<Component>() where x is IPoolable select x;

		foreach (var c in comp)
		{
			(c as IPoolable).OnCreated();
		}
	}

	/// <summary>
	/// OnActivated runs from highest to lowest pool priority; Deactivate runs in the reverse order.
	/// List.Sort is not stable, so components with equal priority have no fixed order.
	/// </summary>
	void Activate(GameObject go)
	{
		var comp = from x in go.GetComponentsInChildren<Component>() where x is IPoolable select x;
		List<IPoolable> poolable = comp.Select(x => x as IPoolable).ToList();
		poolable.Sort(SortPoolableDESC);

		for (int i = 0; i < poolable.Count; i++)
		{
			poolable[i].OnActivated();
		}
	}

	/// <summary>
	/// Returned objects are not set inactive. They are hidden by moving them under mDisabledRoot to
	/// (100,100,100) and disabling every MonoBehaviour.
	/// </summary>
	void Deactivate(GameObject go)
	{
		var comp = from x in go.GetComponentsInChildren<Component>() where x is IPoolable select x;
		List<IPoolable> poolable = comp.Select(x => x as IPoolable).ToList();
		// Lowest priority first, the reverse of Activate. With priorities 5 and 1, Activate calls
		// 5 then 1, and Deactivate calls 1 then 5.
		poolable.Sort(SortPoolableASC);

		for (int i = 0; i < poolable.Count; i++)
		{
			poolable[i].OnDeactivated();
		}

		go.transform.parent = mDisabledRoot.transform;
		go.transform.position = Vector3.one * 100;

		var behaviours = go.GetComponentsInChildren<MonoBehaviour>();
		for (int i = 0; i < behaviours.Length; i++)
		{
			behaviours[i].enabled = false;
			// Disabling a MonoBehaviour does not stop its coroutines, so they are stopped
			// explicitly.
			behaviours[i].StopAllCoroutines();

			// InputHandler components get ReleaseAllInputs(false) so they do not keep inputs held
			// while idle.
			var inputHandler = behaviours[i] as InputHandler;
			if (inputHandler != null)
			{
				inputHandler.ReleaseAllInputs(false);
			}
		}
	}
	#endregion

	/// <summary>
	/// Forgets the whole pool: root objects are dropped without being destroyed, every dictionary
	/// is cleared, and the singleton and isInitialized are cleared. It expects the
	/// kInitDictionaries step to have run, since that step creates mParents and the pool
	/// dictionaries.
	/// </summary>
	public void Reset()
	{
		mRoot = null;
		mDisabledRoot = null;
		mParents.Clear();
		mObjectTypeToPrefab.Clear();

		mObjectPools.Clear();
		mObjectsInPasture.Clear();
		mIsObjectReset.Clear();
		mObjectPoolSizes.Clear();

		instance = null;
		isInitialized = false;
	}

	/// <summary>
	/// Comparison for List.Sort that puts lower pool priority first and returns 0 for equal
	/// priorities.
	/// </summary>
	public static int SortPoolableASC(IPoolable a, IPoolable b)
	{
		int priorityA = a.GetPoolPriority();
		int priorityB = b.GetPoolPriority();
		if (priorityA == priorityB)
		{
			return 0;
		}
		return priorityA > priorityB ? 1 : -1;
	}

	/// <summary>
	/// Mirror of SortPoolableASC that puts higher priority first.
	/// </summary>
	public static int SortPoolableDESC(IPoolable a, IPoolable b)
	{
		int priorityA = a.GetPoolPriority();
		int priorityB = b.GetPoolPriority();
		if (priorityA == priorityB)
		{
			return 0;
		}
		return priorityA < priorityB ? 1 : -1;
	}

	#region ------------------------------------------- SUB CLASSES AND ENUMS -----------

	/// <summary>
	/// Registry entry for one type: the save component type, an optional load requirement, the
	/// instances to pre-create per variation, and the loaded prefabs indexed by variation.
	/// </summary>
	private abstract class TypeToPrefab
	{
		public Type saveGameType;
		public PoolLoadRequirement loadRequirement;
		public int instancesToLoad;
		/// <summary>
		/// Guards LoadPrefabs and UnloadPrefabs so that repeated calls do nothing.
		/// </summary>
		protected bool mIsLoaded;

		public List<GameObject> prefabs
		{
			get;
			private set;
		}

		public abstract void LoadPrefabs();

		public abstract void UnloadPrefabs();

		public abstract int GetVariationCount();

		public TypeToPrefab(Type _saveGameType, int _instancesToLoad, PoolLoadRequirement _loadRequirement)
		{
			saveGameType = _saveGameType;
			prefabs = new List<GameObject>();
			loadRequirement = _loadRequirement;
			instancesToLoad = _instancesToLoad;
			mIsLoaded = false;
		}

		/// <summary>
		/// Missing Config blocks loading for every type. After that, a null requirement means
		/// always load; otherwise the requirement decides.
		/// </summary>
		public bool ShouldBeLoaded()
		{
			if (GlobalGameObjects.Config == null)
			{
				return false;
			}

			if (loadRequirement == null)
			{
				return true;
			}

			return loadRequirement.IsFulfilled();
		}

		/// <summary>
		/// Only asset bundle entries override this; Resources entries never need reloading.
		/// </summary>
		public virtual bool ShouldBeReloaded()
		{
			return false;
		}
	}

	/// <summary>
	/// Variation i is loaded from paths[i].
	/// </summary>
	private class ResourceTypeToPrefab : TypeToPrefab
	{
		public List<string> paths;

		public ResourceTypeToPrefab(Type _saveGameType, int _instancesToLoad, PoolLoadRequirement _loadRequirement, params string[] _paths)
			: base(_saveGameType, _instancesToLoad, _loadRequirement)
		{
			paths = new List<string>();

			for (int i = 0; i < _paths.Length; i++)
			{
				paths.Add(_paths[i]);
			}
		}

		public override int GetVariationCount()
		{
			return paths.Count;
		}

		/// <summary>
		/// Loads in path order, so prefabs[i] matches paths[i]. Any missing path throws
		/// MissingReferenceException naming that path.
		/// </summary>
		public override void LoadPrefabs()
		{
			if (!mIsLoaded)
			{
				mIsLoaded = true;

				for (int i = 0; i < paths.Count; i++)
				{
					var prefab = Resources.Load<GameObject>(paths[i]);
					if (prefab != null)
					{
						prefabs.Add(prefab);
					}
					else
					{
						throw new MissingReferenceException("No prefab found at path: " + paths[i]);
					}
				}
			}
		}

		/// <summary>
		/// Only drops references; the assets stay in memory until Resources.UnloadUnusedAssets.
		/// </summary>
		public override void UnloadPrefabs()
		{
			if (mIsLoaded)
			{
				mIsLoaded = false;
				prefabs.Clear();
			}
		}
	}

	/// <summary>
	/// Records the bundle variant in use at load time so that a later variant change can be
	/// detected and the prefabs reloaded.
	/// </summary>
	private class AssetBundleTypeToPrefab : TypeToPrefab
	{
		public string assetBundleName;
		public List<string> assetNames;
		private string mBundleVariantWhenLoaded = string.Empty;

		public AssetBundleTypeToPrefab(
			Type _saveGameType, int _instancesToLoad, PoolLoadRequirement _loadRequirement,
			string _assetBundleName, params string[] _assetNames)
			: base(_saveGameType, _instancesToLoad, _loadRequirement)
		{
			assetBundleName = _assetBundleName;
			assetNames = new List<string>();
			for (int i = 0; i < _assetNames.Length; i++)
			{
				assetNames.Add(_assetNames[i]);
			}
		}

		public override int GetVariationCount()
		{
			return assetNames.Count;
		}

		/// <summary>
		/// Loads the assets in name order from AssetBundleManager, so prefabs[i] matches
		/// assetNames[i]; a missing asset throws with the bundle and asset name.
		/// </summary>
		public override void LoadPrefabs()
		{
			if (!mIsLoaded)
			{
				mIsLoaded = true;
				// Recorded before loading, so ShouldBeReloaded compares against the variant these
				// prefabs came from.
				mBundleVariantWhenLoaded = AssetBundleManager.instance.bundleVariant;

				for (int i = 0; i < assetNames.Count; ++i)
				{
					var prefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>(assetBundleName, assetNames[i]);
					if (prefab != null)
					{
						prefabs.Add(prefab);
					}
					else
					{
						throw new MissingReferenceException("No prefab found in assetBundle: " + assetBundleName + "/" + assetNames[i]);
					}
				}
			}
		}

		public override void UnloadPrefabs()
		{
			if (mIsLoaded)
			{
				mIsLoaded = false;
				prefabs.Clear();
			}
		}

		public override bool ShouldBeReloaded()
		{
			// An unloaded entry never needs a reload, because its next LoadPrefabs picks up the
			// current variant anyway.
			return mIsLoaded && AssetBundleManager.instance.BundleChanged(assetBundleName, mBundleVariantWhenLoaded);
		}
	}

	/// <summary>
	/// Gate that TypeToPrefab.ShouldBeLoaded asks, when one is given, whether a type's pool should
	/// exist right now.
	/// </summary>
	private abstract class PoolLoadRequirement
	{
		public abstract bool IsFulfilled();
	}

	private class PoolLoadByEnvironmentRequirement : PoolLoadRequirement
	{
		private Environments mEnvironment = Environments.kUndefined;

		public PoolLoadByEnvironmentRequirement(Environments environment)
		{
			mEnvironment = environment;
		}

		/// <summary>
		/// kUndefined matches any environment. Without an EnvironmentsManager no specific
		/// environment matches, so the type is not loaded.
		/// </summary>
		public override bool IsFulfilled()
		{
			if (mEnvironment == Environments.kUndefined)
			{
				return true;
			}

			if (GlobalGameObjects.EnvironmentsManager == null)
			{
				return false;
			}

			return mEnvironment == GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
		}
	}

	/// <summary>
	/// GetParentForType derives the parent group from these member names, so renaming a member can
	/// move its instances to another parent. kNone is not registered in Init, so indexing the pool
	/// dictionaries with it throws KeyNotFoundException.
	/// </summary>
	public enum ObjectType
	{
		[Path("None")]
		kNone,
		[Path("Consumable/Grass")]
		kConsumableGrass,
		[Path("Consumable/Flower")]
		kConsumableFlower,
		[Path("Consumable/Mushroom")]
		kConsumableMushroom,
		[Path("Consumable/Herb")]
		kConsumableHerb,
		[Path("Consumable/Clover")]
		kConsumableClover,
		[Path("Puddle/Puddle")]
		kPuddlePuddle,
		[Path("Sheep/Adult")]
		kSheepAdult,
		[Path("Sheep/Baby")]
		kSheepBaby,
		[Path("Sheep/Lightning")]
		kSheepLightning,
		[Path("Sheep/Shop")]
		kSheepShop,

		[Path("Cloud/Cloud")]
		kCloudCloud,

		[Path("Prop/Toy/Trampoline")]
		kPropTrampoline,
		[Path("Prop/Toy/Swing")]
		kPropSwing,
		[Path("Prop/Toy/Seesaw")]
		kPropSeesaw,
		[Path("Prop/Global/Campfire")]
		kPropCampfire,
		[Path("Prop/Global/Stone")]
		kPropStone,
		[Path("Prop/Global/Fence")]
		kPropFence,
		[Path("Prop/Global/Tree")]
		kPropTree,
		[Path("Prop/Global/AppleTree")]
		kPropAppleTree,
		[Path("Consumable/Seedling/Grass")]
		kConsumableGrassSeedling,
		[Path("Consumable/Seedling/Flower")]
		kConsumableFlowerSeedling,
		[Path("Consumable/Seedling/Herb")]
		kConsumableHerbSeedling,
		[Path("Prop/Seedling/Tree")]
		kPropTreeSeedling,
		[Path("Prop/Seedling/AppleTree")]
		kPropAppleTreeSeedling,

		[Path("Consumable/Seedling/Bag/Grass")]
		kPropGrassBag,
		[Path("Consumable/Seedling/Bag/Flower")]
		kPropFlowerBag,
		[Path("Consumable/Seedling/Bag/Herb")]
		kPropHerbBag,
		[Path("Prop/Seedling/Bag/Tree")]
		kPropTreeBag,
		[Path("Prop/Seedling/Bag/AppleTree")]
		kPropAppleTreeBag,

		[Path("Default/ExpBubble")]
		kDefaultExpBubble,
		[Path("Resource/Gem")]
		kDefaultResourceGem,
		[Path("Resource/HappyStar")]
		kDefaultResourceStar,
		[Path("Resource/Petal")]
		kDefaultResourcePetal,
		[Path("Resource/Wood")]
		kDefaultResourceWood,
		[Path("Resource/Wool")]
		kDefaultResourceWool,

		[Path("Prop/Global/Well")]
		kPropWell,
		[Path("Consumable/WaterBucket")]
		kDefaultWaterBucket,

		[Path("Particle/Feedback/HitPositive")]
		kParticleHitFeedback,

		[Path("Sheep/Dying")]
		kSheepDying,

		[Path("Prop/Global/BananaTree")]
		kPropBananaTree,
		[Path("Prop/Seedling/Bag/BananaTree")]
		kPropBananaTreeBag,
		[Path("Prop/Seedling/BananaTree")]
		kPropBananaTreeSeedling,
		[Path("Prop/Global/BlackBerryBush")]
		kPropBlackberryBush,

		[Path("Prop/Farm/Barrow")]
		kPropBarrow,
		[Path("Prop/Farm/Birdhouse")]
		kPropBirdhouse,
		[Path("Prop/Farm/Axe")]
		kPropAxe,
		[Path("Prop/Farm/Barrel")]
		kPropBarrel,
		[Path("Prop/Pirate/Bottle")]
		kPropBottle,
		[Path("Prop/Global/BrokenBarrel")]
		kPropBrokenBarrel,
		[Path("Prop/Farm/BrokeWheel")]
		kPropBrokenWheel,
		[Path("Prop/Western/Cactus")]
		kPropCactus,
		[Path("Prop/Pirate/Figurehead")]
		kPropFigurehead,
		[Path("Prop/Western/Gold")]
		kPropGold,
		[Path("Prop/Farm/Heylevers")]
		kPropHeylevers,
		[Path("Prop/Farm/Pinwheel")]
		kPropPinwheel,
		[Path("Prop/Farm/Scarecrow")]
		kPropScarecrow,
		[Path("Prop/Western/Lamp")]
		kPropLamp,
		[Path("Prop/Western/Leather")]
		kPropLeather,
		[Path("Prop/Pirate/Saber")]
		kPropSaber,
		[Path("Prop/Western/Saddle")]
		kPropSaddle,
		[Path("Prop/Western/Skeleton")]
		kPropSkeleton,
		[Path("Prop/Western/Skull")]
		kPropSkull,
		[Path("Prop/Western/Stake")]
		kPropStake,
		[Path("Prop/Pirate/SteeringWheel")]
		kPropSteeringWheel,
		[Path("Prop/Seedling/Bag/BlackBerryBush")]
		kPropBlackberryBushBag,
		[Path("Prop/Seedling/BlackBerryBush")]
		kPropBlackberryBushSeedling,

		[Path("Prop/Pirate/Anchor")]
		kPropAnchor,

		[Path("Balloon/Tutorial")]
		kBalloonTutorial,

		[Path("Balloon/Challenge/Default")]
		kBalloonChallenge,

		[Path("Sheep/Heart")]
		kSheepHeart,

		[Path("Particle/Feedback/HitNegative")]
		kParticleHitFeedbackNegative,

		[Path("Sheep/Trampoline")]
		kSheepTrampoline,

		[Path("Prop/Pirate/Treasure")]
		kPropTreasure,
		[Path("Prop/Pirate/FishTrap")]
		kPropFishTrap,
		[Path("Prop/Pirate/BottleShip")]
		kPropBottleShip,
		[Path("Prop/Pirate/Reeling")]
		kPropReeling,
		[Path("Prop/Pirate/Parrot")]
		kPropParrot,

		[Path("Balloon/Challenge/Gem")]
		kBalloonChallengeGem,

		[Path("Prop/Global/Tombstone")]
		kPropTombstone,
		[Path("Prop/Global/TombstoneSpecial")]
		kPropTombstoneSpecial,

		[Path("Prop/Global/WateringCan")]
		kConsumableWateringCan,

		[Path("Prop/Western/Bottles")]
		kPropBottles,

		[Path("Particle/Resurrection")]
		kPropResurrection,

		[Path("Prop/Western/Tumbleweed")]
		kPropTumbleweed,

		[Path("Balloon/RewardedVideo")]
		kRewardedVideoBalloon,

		[Path("Prop/Seedling/Bag/Cactus")]
		kPropCactusSeedlingBag,
		[Path("Prop/Seedling/Cactus")]
		kPropCactusSeedling,
		[Path("Consumable/Fruit/Apple")]
		kFruitApple,
		[Path("Consumable/Fruit/Banana")]
		kFruitBanana,
		[Path("Consumable/Fruit/BlackBerry")]
		kFruitBlackberry,

		[Path("Prop/Seedling/Conifer")]
		kPropConiferSeedling,
		[Path("Prop/Global/Conifer")]
		kPropConifer,
		[Path("Prop/Seedling/Bag/Conifer")]
		kPropConiferBag,

		[Path("Prop/Toy/Ramp")]
		kPropRamp,
		[Path("Prop/Global/Stove")]
		kPropStove,

		[Path("Sheep/Snowball")]
		kSheepSnowball,
		[Path("Particle/Sheep/Snowball/Popout")]
		kSheepSnowballPopoutParticle,
		[Path("Particle/Sheep/Snowball/Roll")]
		kSheepSnowballRollParticle,

		[Path("Prop/Global/PastureLimitter")]
		kPropPastureLimitter,
		[Path("Prop/Global/PastureSign")]
		kPropIncreasePastureSign,

		[Path("Prop/Winter/IceSculpture")]
		kPropIceSculpture,
		[Path("Prop/Winter/Ski")]
		kPropSki,
		[Path("Prop/Winter/Santa")]
		kPropSingingSanta,
		[Path("Prop/Winter/StreetLight")]
		kPropStreetLight,
		[Path("Prop/Winter/IlluminatedSheep")]
		kPropIlluminatedSheep,

		[Path("Particle/Cloud")]
		kCloudParticle,
		[Path("Particle/Sheep/Dust")]
		kSheepDustParticle,

		[Path("Prop/Winter/Sledge")]
		kPropSledge,

		[Path("Particle/Goblet")]
		kParticleGoblet,

		[Path("Prop/Menu/Grass")]
		kPropMenuGrass,
		[Path("Sheep/BabyBirth")]
		kSheepBabyBirth,
		[Path("Particle/Sheep/Goblet")]
		kSheepGobletParticle,

		[Path("Prop/EasterEgg")]
		kPropEasterEgg,
		[Path("Particle/EggBreak")]
		kEggBreakParticle,
		[Path("Prop/Easter/BunnyTree")]
		kPropBunnyTree,
		[Path("Prop/Easter/Basket")]
		kPropEasterBasket,
		[Path("Prop/Easter/EasterIslandStatue")]
		kPropEasterIslandStatue,
		[Path("Prop/Easter/FabergeEgg")]
		kPropFabergeEgg
	}

	#endregion // SUB CLASSES AND ENUMS
}
