/*
 * Fills the pasture with sheep at game start and offers helpers that take adult or baby sheep from
 * the object pool at a ground-snapped position. Start spawns the initial flock only when the game
 * was not loaded from a save. When a SaveGameManager exists, spawning waits for its loading to
 * finish. Initial positions are random pasture points, and any point whose sphere overlaps sheep
 * or collision layers is rejected.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepSpawner")]
public class SheepSpawner : MonoBehaviour
{
	protected FlockManager	mFlockManager;
    public int numSheepOnStart = 1;

    void Start()
    {
        mFlockManager = GlobalGameObjects.FlockManager;
        
        if (!SaveGameManager.loadedFromSavegame)
        {
            if (GlobalGameObjects.SaveGameManager != null)
            {
                GlobalGameObjects.SaveGameManager.OnFinishedLoading += SpawnSheepOnStart;
            }
            else
            {
                SpawnSheepOnStart();
            }
        }

    }

    private void SpawnSheepOnStart()
    {
        int i = 0;
        float sheepCheckRadius = 0.8f;
        // A positive numSheepOnStart is used as is; otherwise half of maxSheep by integer division
        // is used, for example 7 gives 3.
        int numSheeps = numSheepOnStart > 0 ? numSheepOnStart : mFlockManager.maxSheep/2;

        // i advances only when a sampled point is free, so sampling repeats until numSheeps sheep
        // are placed.
        while (i < numSheeps)
        {
            Vector3 randomPos = GetRandomPositionInPasture();
            // The test runs at y 0 with radius 0.8, before SpawnSheep snaps the sheep to the
            // ground height.
            if (!Physics.CheckSphere(randomPos, sheepCheckRadius, LayerMask.GetMask("CollideWithSheep", "CollisionObject3D")))
            {
                i++;
                GameObject current = SpawnSheep(randomPos);
                FlockSheep sheep = current.GetComponent<FlockSheep>();
                // Every starting sheep gets this same name key and the male gender.
                sheep.Name = "T_NAME_MALE_07";
                sheep.gender = FlockSheep.SheepGender.Male;

                SheepSoundController sheepSounds = current.GetComponent<SheepSoundController>();

                GlobalGameObjects.StatisticsManager.UpdateSheepAge(sheep.Name, 0.0001f);
                // The two opposite 0.0001 updates cancel, leaving the recorded age with no net
                // change.
                GlobalGameObjects.StatisticsManager.UpdateSheepAge(sheep.Name, -0.0001f);
                // Called after the gender is set, so the voice is rolled for a male sheep.
                sheepSounds.SelectVoice();
            }
        }
    }

    /// <summary>
    /// The world's 2D y bounds become the z axis, and both axes are inset by 1. For example, an x
    /// range of 0 to 20 becomes 1 to 19.
    /// </summary>
    private Vector3 GetRandomPositionInPasture()
    {
        float min = 1.0f;
        return new Vector3(
            Random.Range(GlobalGameObjects.WorldConstraints.worldMin.x + min, GlobalGameObjects.WorldConstraints.worldMax.x - min),
            0,
            Random.Range(GlobalGameObjects.WorldConstraints.worldMin.y + min, GlobalGameObjects.WorldConstraints.worldMax.y - min));
    }

	public GameObject SpawnSheep(Vector3 position, bool spawnOnGround = true)
	{
        if(spawnOnGround)
        {
            WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;

            float height = worldGenerator.GetGroundHeight(position); 
            position.y = height;
        }

		// The pooled instance is placed at the given position. Removing "(Clone)" keeps the name
		// equal to the prefab name.
		GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepAdult, 0, false, true, position, null);
		sheep.name = sheep.name.Replace("(Clone)", string.Empty);
		return sheep;
	}

    public GameObject SpawnBabySheep(Vector3 position, bool spawnOnGround = true)
	{
        if (spawnOnGround)
        {
            WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;

            float height = worldGenerator.GetGroundHeight(position);
            position.y = height;
        }

		// Same as SpawnSheep, but takes the baby sheep pool type.
		GameObject sheep = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepBaby, 0, false, true, position, null);
		sheep.name = sheep.name.Replace("(Clone)", string.Empty);
		return sheep;
	}
}
