/*
 * A debug MonoBehaviour that maps configurable keys to cheats. The cheats spawn or remove objects,
 * change sheep health and needs, push progression, and hide or show HUD parts. Each frame Update
 * polls those keys when mEnabled is set and then empties CheatQueue, and both paths lead into
 * RunCheat. Every cheat reaches the game through GlobalGameObjects, ObjectPool or a scene search,
 * and most do nothing when the object they need is null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug cheats. Each cheat has a key; while cheats are enabled (Config.CheatsEnabled, toggled in
/// the pause menu) a press of the key runs it. The debug cheat window queues keys in CheatQueue,
/// which runs them whether or not the keyboard cheats are enabled.
/// </summary>
public class Cheats : MonoBehaviour
{
	/// <summary>
	/// Keys can be edited in the inspector; set one to KeyCode.None to take it out of keyboard
	/// polling. When two cheats share a key, only the earlier one in RunCheat's chain runs.
	/// </summary>
	public KeyCode keyToSpawnSheep = KeyCode.S;
	public KeyCode keyToKillSheep = KeyCode.K;
	public KeyCode keyToSpawnHeart = KeyCode.H;
	public KeyCode keyToSpawnHappyStarsFromSheep = KeyCode.J;
	public KeyCode keyToSpawnEachConsumable = KeyCode.C;
	public KeyCode keyToRemoveAllConsumables = KeyCode.R;
	public KeyCode keyToSpawnThunderCloud = KeyCode.T;
	public KeyCode keyToGrowFruits = KeyCode.F;
	public KeyCode keyToStartChallenge = KeyCode.Q;
	public KeyCode keyToAddLevel = KeyCode.L;
	public KeyCode keyToUnlockAllItems = KeyCode.U;
	public KeyCode keyToIncreasePasture = KeyCode.P;
	public KeyCode keyToMakeNeedsAppear = KeyCode.N;
	public KeyCode keyToHideHud = KeyCode.G;
	public KeyCode keyToHideChallenges = KeyCode.B;

	/// <summary>
	/// Keys of cheats to run on the next frame.
	/// </summary>
	public Queue<KeyCode> CheatQueue = new Queue<KeyCode>();

	/// <summary>
	/// Consumables that SpawnEachConsumable places and RemoveAllConsumables takes away.
	/// </summary>
	private static readonly ObjectPool.ObjectType[] CONSUMABLE_TYPES = new ObjectPool.ObjectType[] {
		ObjectPool.ObjectType.kConsumableGrass,
		ObjectPool.ObjectType.kConsumableFlower,
		ObjectPool.ObjectType.kConsumableMushroom,
		ObjectPool.ObjectType.kConsumableHerb,
		ObjectPool.ObjectType.kConsumableClover
	};

	/// <summary>
	/// A need counts as pressing below this part of its value.
	/// </summary>
	private const float NEED_VALUE = 0.1f;

	/// <summary>
	/// Copied from Config once in Awake; later changes go only through EnableCheats.
	/// </summary>
	private bool mEnabled;
	/// <summary>
	/// These flags remember what ToggleHud and ToggleChallenges last applied, so each press flips
	/// them; both start shown.
	/// </summary>
	private bool mHudHidden = false;
	private bool mChallengesHidden = false;

	void Awake()
	{
		mEnabled = Config.CheatsEnabled();
	}

	public void EnableCheats(bool enable)
	{
		mEnabled = enable;
	}

	public bool AreCheatsEnabled()
	{
		return mEnabled;
	}

	void Update()
	{
		if (mEnabled)
		{
			// The array is built fresh each frame, so keys changed in the inspector at runtime
			// take effect at once.
			KeyCode[] keys = GetCheatKeys();
			for (int i = 0; i < keys.Length; i++)
			{
				// GetKeyDown is true only on the frame the key goes down, so holding a key runs
				// its cheat once.
				if (keys[i] != KeyCode.None && Input.GetKeyDown(keys[i]))
				{
					RunCheat(keys[i]);
				}
			}
		}

		// The queue is emptied completely every frame, after that frame's keyboard cheats.
		while (CheatQueue.Count > 0)
		{
			RunCheat(CheatQueue.Dequeue());
		}
	}

	private KeyCode[] GetCheatKeys()
	{
		// The order here matches RunCheat's chain, but matching uses only the key values.
		return new KeyCode[] {
			keyToSpawnSheep, keyToKillSheep, keyToSpawnHeart, keyToSpawnHappyStarsFromSheep,
			keyToSpawnEachConsumable, keyToRemoveAllConsumables, keyToSpawnThunderCloud,
			keyToGrowFruits, keyToStartChallenge, keyToAddLevel, keyToUnlockAllItems,
			keyToIncreasePasture, keyToMakeNeedsAppear, keyToHideHud, keyToHideChallenges
		};
	}

	/// <summary>
	/// Runs the cheat of the key; a key of no cheat does nothing.
	/// </summary>
	public void RunCheat(KeyCode key)
	{
		Debug.Log("Cheat: " + key);
		// Keys are compared with the current field values, so a key queued before the field is
		// changed in the inspector runs nothing.
		if (key == keyToSpawnSheep) SpawnSheep();
		else if (key == keyToKillSheep) KillSheep();
		else if (key == keyToSpawnHeart) SpawnHeart();
		else if (key == keyToSpawnHappyStarsFromSheep) SpawnHappyStarsFromSheep();
		else if (key == keyToSpawnEachConsumable) SpawnEachConsumable();
		else if (key == keyToRemoveAllConsumables) RemoveAllConsumables();
		else if (key == keyToSpawnThunderCloud) SpawnThunderCloud();
		else if (key == keyToGrowFruits) GrowFruits();
		else if (key == keyToStartChallenge) StartChallenge();
		else if (key == keyToAddLevel) AddLevel();
		else if (key == keyToUnlockAllItems) UnlockAllItems();
		else if (key == keyToIncreasePasture) IncreasePasture();
		else if (key == keyToMakeNeedsAppear) MakeNeedsAppear();
		else if (key == keyToHideHud) ToggleHud();
		else if (key == keyToHideChallenges) ToggleChallenges();
	}

	//===================================================================================
	//CHEATS
	//===================================================================================
	private static Vector3 GetRandomPositionInPasture()
	{
		// With no constraints the result is the origin; otherwise the z coordinate of the result
		// is drawn from the bounds' y components.
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		if (constraints == null)
		{
			return Vector3.zero;
		}
		// Keeps one unit away from each edge: with bounds 0 to 20, x is drawn from 1 to 19.
		float margin = 1.0f;
		Vector3 position = new Vector3(
			Random.Range(constraints.worldMin.x + margin, constraints.worldMax.x - margin),
			0.0f,
			Random.Range(constraints.worldMin.y + margin, constraints.worldMax.y - margin));
		if (GlobalGameObjects.WorldGenerator != null)
		{
			// Without a WorldGenerator the point stays at height 0.
			position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		}
		return position;
	}

	private static List<FlockSheep> GetSheep()
	{
		List<FlockSheep> sheep = new List<FlockSheep>();
		FlockManager flockManager = GlobalGameObjects.FlockManager;
		if (flockManager != null)
		{
			for (int i = 0; i < flockManager.mSheeps.Count; i++)
			{
				// Null entries are skipped, so callers can use every element without a check.
				if (flockManager.mSheeps[i] != null)
				{
					sheep.Add(flockManager.mSheeps[i]);
				}
			}
		}
		return sheep;
	}

	private static FlockSheep GetRandomSheep()
	{
		List<FlockSheep> sheep = GetSheep();
		// Random.Range with ints excludes the upper end, so the index is always valid; an empty
		// flock gives null.
		return sheep.Count > 0 ? sheep[Random.Range(0, sheep.Count)] : null;
	}

	private void SpawnSheep()
	{
		if (GlobalGameObjects.SheepSpawner != null)
		{
			GlobalGameObjects.SheepSpawner.SpawnSheep(GetRandomPositionInPasture());
		}
	}

	/// <summary>
	/// Takes all health of a random sheep, so it dies the way a neglected one does.
	/// </summary>
	private void KillSheep()
	{
		FlockSheep sheep = GetRandomSheep();
		if (sheep != null && sheep.health != null)
		{
			// Sheep without a health object are left unchanged.
			sheep.health.value = 0.0f;
		}
	}

	/// <summary>
	/// A heart above a random sheep, or in the middle of the pasture.
	/// </summary>
	private void SpawnHeart()
	{
		FlockSheep sheep = GetRandomSheep();
		// The heart goes one unit above the sheep, or above a random pasture point when the flock
		// is empty.
		Vector3 position = sheep != null ? sheep.transform.position + Vector3.up : GetRandomPositionInPasture() + Vector3.up;
		ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepHeart, 0, false, true, position);
	}

	private void SpawnHappyStarsFromSheep()
	{
		List<FlockSheep> sheep = GetSheep();
		for (int i = 0; i < sheep.Count; i++)
		{
			Vector3 position = sheep[i].transform.position + Vector3.up;
			// One star is spawned per sheep, each one unit above it.
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar, 1, false, true, position);
		}
	}

	private void SpawnEachConsumable()
	{
		ConsumablesSpawnManager spawnManager = GlobalGameObjects.ConsumablesSpawnManager;
		if (spawnManager == null)
		{
			return;
		}
		for (int i = 0; i < CONSUMABLE_TYPES.Length; i++)
		{
			// Each type's default spawn data is passed by ref to SpawnAtRandomPosition, so one of
			// each consumable appears; types with no data are skipped.
			ConsumablesSpawnManager.ConsumableSpawnData data = spawnManager.GetDefaultSpawnData(CONSUMABLE_TYPES[i]);
			if (data != null)
			{
				spawnManager.SpawnAtRandomPosition(ref data);
			}
		}
	}

	private void RemoveAllConsumables()
	{
		ObjectPool pool = ObjectPool.GetInstance();
		for (int i = 0; i < CONSUMABLE_TYPES.Length; i++)
		{
			// The loop runs over a copy, so it doesn't depend on whether PoolObject changes the
			// list GetObjectsInPasture returned.
			List<GameObject> objects = new List<GameObject>(pool.GetObjectsInPasture(CONSUMABLE_TYPES[i]));
			for (int j = 0; j < objects.Count; j++)
			{
				if (objects[j] != null)
				{
					pool.PoolObject(objects[j], CONSUMABLE_TYPES[i]);
				}
			}
		}
	}

	private void SpawnThunderCloud()
	{
		Cloud.CloudDensityController clouds = GlobalGameObjects.CloudDensityController;
		if (clouds == null)
		{
			return;
		}
		// A new cloud is spawned and then resized to the thunder size; if spawning gives null,
		// nothing else happens.
		Cloud.CloudSizeController cloud = clouds.SpawnCloud();
		if (cloud != null)
		{
			cloud.SetSize(Cloud.CloudSizeController.THUNDER_CLOUD_SIZE);
		}
	}

	private void GrowFruits()
	{
		// The scene is searched on each press, and every tree found gets InitFruits.
		FruitTree[] trees = FindObjectsOfType<FruitTree>();
		for (int i = 0; i < trees.Length; i++)
		{
			trees[i].InitFruits();
		}
	}

	private void StartChallenge()
	{
		ChallengeController challengeController = GlobalGameObjects.ChallengeController;
		if (challengeController != null)
		{
			// Gem quests are allowed on every press, right before the start call.
			challengeController.AllowGemQuests();
			challengeController.StartGemQuest();
		}
	}

	private void AddLevel()
	{
		PlayerStats playerStats = GlobalGameObjects.PlayerStats;
		if (playerStats != null)
		{
			// Adds exactly what is left for the next level, at least 1: with 40 left it adds 40,
			// and with 0 or a negative amount it adds 1.
			playerStats.Experience += Mathf.Max(1, playerStats.GetExperienceLeftForLevelUp());
		}
	}

	private void UnlockAllItems()
	{
		ShopItemHolder holder = GlobalGameObjects.ShopItemHolder;
		if (holder == null)
		{
			return;
		}
		ShopItem[] items = holder.GetAllShopItems();
		for (int i = 0; i < items.Length; i++)
		{
			if (items[i] != null)
			{
				items[i].Unlock(true);
			}
		}
		// Called once after every item has been unlocked, not once per item.
		holder.OnItemUnlocked();
	}

	private void IncreasePasture()
	{
		PastureLimitter limitter = GlobalGameObjects.PastureLimitter;
		if (limitter != null && limitter.CanIncreasePasture())
		{
			// The pasture always grows to the right; nothing happens when CanIncreasePasture is
			// false.
			limitter.IncreasePasture(PastureLimitter.PastureSide.kSideRight);
		}
	}

	/// <summary>
	/// Makes every sheep hungry and thirsty.
	/// </summary>
	private void MakeNeedsAppear()
	{
		List<FlockSheep> sheep = GetSheep();
		for (int i = 0; i < sheep.Count; i++)
		{
			if (sheep[i].food != null)
			{
				// Keeps a tenth of the current value, so food at 0.8 becomes 0.08; a value already
				// at 0 stays 0.
				sheep[i].food.value = sheep[i].food.value * NEED_VALUE;
			}
			if (sheep[i].water != null)
			{
				sheep[i].water.value = sheep[i].water.value * NEED_VALUE;
			}
		}
	}

	/// <summary>
	/// Hides the HUD (shop, resource bar, pause button) for clean screenshots, or shows it again.
	/// </summary>
	private void ToggleHud()
	{
		// The flag is flipped before use, so the first press hides all four objects together.
		mHudHidden = !mHudHidden;
		SetActive(GlobalGameObjects.ShopHud, !mHudHidden);
		SetActive(GlobalGameObjects.ResourceDisplay, !mHudHidden);
		SetActive(GlobalGameObjects.PauseButtonController, !mHudHidden);
		SetActive(GlobalGameObjects.ExperienceDisplay, !mHudHidden);
	}

	/// <summary>
	/// Hides the challenge balloons, or shows them again.
	/// </summary>
	private void ToggleChallenges()
	{
		mChallengesHidden = !mChallengesHidden;
		// Only the balloons FindObjectsOfType returns at the moment of the press are set.
		BalloonModule[] balloons = FindObjectsOfType<BalloonModule>();
		for (int i = 0; i < balloons.Length; i++)
		{
			balloons[i].gameObject.SetActive(!mChallengesHidden);
		}
	}

	private static void SetActive(Component component, bool active)
	{
		// The null check also covers destroyed Unity objects, which compare equal to null.
		if (component != null)
		{
			component.gameObject.SetActive(active);
		}
	}
}
