/*
 * Keeps one spawn configuration each for grass, flowers, mushrooms, herbs and clovers and spawns
 * them through the world generator. Start binds each spawnAction, runs spawnAtStart rounds of one
 * spawn per kind, then snapshots each configuration by objectType. Each Update in the Game state
 * counts down the timers and spawns a kind whose timer expired. Positions come from near a point
 * or from a grid over the world bounds, and are rejected when colliders are too close.
 * PreventSpawnOfConsumables pauses the timers and EnableSpawnOfConsumables restores them from the
 * snapshots.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used for spawn of consumables via spawning environment objects. 
/// </summary>
public class ConsumablesSpawnManager : MonoBehaviour {

	// Variables

	public int spawnAtStart = 0;
	public ConsumableSpawnData grass;
	public ConsumableSpawnData flowers;
	public ConsumableSpawnData mushrooms;
	public ConsumableSpawnData herbs;
	public ConsumableSpawnData clovers;

	private WorldGenerator mWorldGen;
	private WorldConstraints mWorldConstraints;
	private int mLayerMask;
	private Dictionary<ObjectPool.ObjectType, ConsumableSpawnData> mDefaultConsumableSpawnData = new Dictionary<ObjectPool.ObjectType, ConsumableSpawnData>();
	/// <summary>
	/// Starts true, so the first EnableSpawnOfConsumables call resets every configuration from the
	/// defaults.
	/// </summary>
	private bool mConsumableSpawnDisabled = true;


	// Functions

	private void Start()
	{
		mWorldGen = GlobalGameObjects.WorldGenerator;
		mWorldConstraints = GlobalGameObjects.WorldConstraints;

		// Bound before the snapshot below, so the stored defaults carry these delegates and resets
		// keep them.
		grass.spawnAction 		= mWorldGen.SpawnGrass;
		clovers.spawnAction 	= mWorldGen.SpawnClover;
		flowers.spawnAction 	= mWorldGen.SpawnFlower;
		herbs.spawnAction 		= mWorldGen.SpawnHerb;
		mushrooms.spawnAction 	= mWorldGen.SpawnMushroom;

		mLayerMask = LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D");

		while (spawnAtStart > 0)
		{
			spawnAtStart--;
			SpawnAtRandomPosition(ref grass);
			SpawnAtRandomPosition(ref mushrooms);
			SpawnAtRandomPosition(ref herbs);
			SpawnAtRandomPosition(ref flowers);
			SpawnAtRandomPosition(ref clovers);
		}

		// Snapshots are copies taken after the start-up spawns. Each objectType must be distinct
		// or Add throws, and ResetConsumableSpawnData fails if Start has not run.
		ConsumableSpawnData[] datasArray = { grass, flowers, mushrooms, herbs, clovers };

		for (int i = 0; i < datasArray.Length; i++)
		{
			ConsumableSpawnData newDefaultData = new ConsumableSpawnData();
			newDefaultData.copyValuesFrom(datasArray[i]);
			mDefaultConsumableSpawnData.Add(newDefaultData.objectType, newDefaultData);
		}
	}

	private void Update()
	{
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			if(UpdateConsumable(ref grass))
			{
				SpawnAtRandomPosition(ref grass);
			}

			if(UpdateConsumable(ref flowers))
			{
				SpawnAtRandomPosition(ref flowers);
			}

			if(UpdateConsumable(ref mushrooms))
			{
				SpawnAtRandomPosition(ref mushrooms);
			}

			if(UpdateConsumable(ref herbs))
			{
				SpawnAtRandomPosition(ref herbs);
			}

			if(UpdateConsumable(ref clovers))
			{
				SpawnAtRandomPosition(ref clovers);
			}
		}
	}

	/// <summary>
	/// On expiry, t averages the sheep count normalised between minSheepForSpawnRate and
	/// maxSheepForSpawnRate with a random value. The next interval then runs from
	/// maxTimeBetweenSpawns toward minTimeBetweenSpawns. With defaults 1, 10, 60 and 30, ten sheep
	/// and random 0.4 give t 0.7 and a 39-second interval.
	/// </summary>
	private bool UpdateConsumable(ref ConsumableSpawnData data)
	{
		data.timer -= Time.deltaTime;

		if(data.timer <= 0.0f)
		{
			int sheepCount = GlobalGameObjects.FlockManager.GetSheepCount();

			float t = ((float)(sheepCount - data.minSheepForSpawnRate)/(float)(data.maxSheepForSpawnRate - data.minSheepForSpawnRate) + Random.value)/2f;

			// Adding carries this frame's overshoot into the next interval; the timer is
			// rescheduled even when the checks below refuse the spawn.
			data.timer += Mathf.Lerp(data.maxTimeBetweenSpawns, data.minTimeBetweenSpawns, t);

			// A negative maxObjects means no cap; with no sheep nothing spawns.
			if(sheepCount > 0 && (data.maxObjects < 0 || ObjectPool.GetInstance().GetObjectCount(data.objectType) < data.maxObjects))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Offsets of 1 to 2 units with random signs on both x and z put candidates in a square band
	/// around location. If every try is blocked, it falls back to a random position anywhere in the
	/// world.
	/// </summary>
	public GameObject SpawnAtClosePosition(ref ConsumableSpawnData data, Vector3 location, bool forcePlacement = false)
	{
		int tries = 0;
		float minSpawnDist = 1.0f;
		float maxSpawnDist = 2.0f;
		while (tries < data.triesBeforeAbort)
		{
			tries++;
			Vector3 position = new Vector3( ((Random.value > 0.5f ? -1 : 1) * Random.Range(minSpawnDist, maxSpawnDist)),
											0,
											((Random.value > 0.5f ? -1 : 1) * Random.Range(minSpawnDist, maxSpawnDist)) );
			position += location;
			position.y = mWorldGen.GetGroundHeight(position);

			if(CheckPosition(position, data.minDistanceToObject))
			{
				return data.spawnAction(position, forcePlacement);
			}
		}

		return SpawnAtRandomPosition(ref data, 1, null, forcePlacement);
	}

	public GameObject SpawnAtRandomPosition(ref ConsumableSpawnData data, int sectorCountZ = 1, Transform awayFrom = null, bool forcePlacement = false)
    {
        int tries = 0;
		int checks = 0;
		Vector3 position = Vector3.zero;
		// northwest and southeast hold the x range, southwest and northeast the z range, each
		// moved inward by minDistnaceToBorder; worldMin.y and worldMax.y serve as z.
		float northwest = mWorldConstraints.worldMin.x + data.minDistnaceToBorder;
		float southwest = mWorldConstraints.worldMin.y + data.minDistnaceToBorder;
        float southeast = mWorldConstraints.worldMax.x - data.minDistnaceToBorder;
        float northeast = mWorldConstraints.worldMax.y - data.minDistnaceToBorder;
		
		// Splits x into thirds. If awayFrom lies in an outer third, the search uses the middle
		// third; otherwise it uses the right third, or the left third only exactly on the upper
		// divider. The z maximum becomes awayFrom's z, halved when positive.
		if(awayFrom != null)
		{
			float sectorDivider = (southeast - northwest) / 3f;
			float awayX = awayFrom.position.x;
			float awayZ = awayFrom.position.z;
			northeast = awayZ;
			if (northeast > 0f)
			{
				northeast /= 2f;
			}
			if (awayX > (northwest + 2f * sectorDivider) || awayX < (northwest + sectorDivider))
			{
				northwest += sectorDivider;
				southeast = northwest + sectorDivider;
			}
			else if (awayX < (northwest + 2f * sectorDivider))
			{
				northwest += 2 * sectorDivider;
			}
			else if (awayX > (northwest + sectorDivider))
			{
				southeast -= 2f * sectorDivider;
			}
		}
		
		float rectHeight = 0;
		// FloorToInt returns an int, so dividing by sectorCountZ is whole-number division; while
		// that yields 0 the sector count is lowered and retried.
		while (rectHeight < 0.5f && sectorCountZ > 0)
		{
			rectHeight = Mathf.FloorToInt(northeast - southwest) / sectorCountZ;
			sectorCountZ--;
		}

		// Cells tile x evenly. A 40 by 9.6 area with one sector gives rectHeight 9 and ratio 4.17,
		// scaled to 1.04. That makes cells 9.375 wide, in 4 columns and 1 row.
		float rectWidth = (southeast - northwest) / (northeast - southwest);
		rectWidth = rectWidth / Mathf.Max(1f, Mathf.Floor(rectWidth));
        
        float rectSizeX = rectHeight * rectWidth;
        float rectSizeY = rectHeight;

        int rectCountX = Mathf.FloorToInt((southeast - northwest) / rectSizeX);
        int rectCountY = Mathf.FloorToInt((northeast - southwest) / rectSizeY);

        int maxRects = rectCountX * rectCountY;
		
		List<int> rectIndices = new List<int>();
        
        // Each try visits every cell once in random order with a uniform point inside it, so at
        // most triesBeforeAbort times maxRects positions are checked.
        while (tries < data.triesBeforeAbort)
        {
			rectIndices.Clear();
			rectIndices.Capacity = maxRects;
			for (int i = 0; i < maxRects; i++)
			{
				rectIndices.Add(i);
			}

			while(rectIndices.Count > 0)
			{
				int idx = Random.Range(0, rectIndices.Count);
				int rectBigIdx = rectIndices[idx];
				rectIndices.RemoveAt(idx);

				// Indices run row by row: index 5 with 4 columns is column 1, row 1.
				int rectX = rectBigIdx % rectCountX, rectY = rectBigIdx / rectCountX;
				float xPos = northwest + (rectX + Random.value) * rectSizeX;
				float zPos = southwest + (rectY + Random.value) * rectSizeY;

				position = new Vector3(xPos, mWorldGen.GetGroundHeight(xPos,zPos), zPos);
				checks++;
				if (CheckPosition(position, data.minDistanceToObject))
				{
					return data.spawnAction(position, forcePlacement);
				}
			}

            tries++;
        }
        
		// With forcePlacement the item goes to the world origin on the ground without a clearance
		// check; otherwise null means nothing spawned.
		if(forcePlacement)
		{
			position = new Vector3(0f, mWorldGen.GetGroundHeight(0f, 0f), 0f);
			return data.spawnAction(position, forcePlacement);
		}
		
		return null;
	}

	/// <summary>
	/// True when no collider on the three layers set in Start lies within minDistToObject.
	/// </summary>
	private bool CheckPosition(Vector3 position, float minDistToObject)
	{
		return !Physics.CheckSphere(position, minDistToObject, mLayerMask);
	}

	public void EnableSpawnOfConsumables()
	{
		if(mConsumableSpawnDisabled)
		{
			mConsumableSpawnDisabled = false;
			ResetConsumableSpawnData();
		}
	}

	/// <summary>
	/// Timers at float.MaxValue never reach zero by subtracting frame times, so spawning stops
	/// until the data is reset.
	/// </summary>
	public void PreventSpawnOfConsumables()
	{
		mConsumableSpawnDisabled = true;
		grass.timer = float.MaxValue;
		flowers.timer = float.MaxValue;
		mushrooms.timer = float.MaxValue;
		herbs.timer = float.MaxValue;
		clovers.timer = float.MaxValue;
	}

	/// <summary>
	/// Restores each setting from the snapshot, then caps each timer at minTimeBetweenSpawns.
	/// </summary>
	public void ResetConsumableSpawnData()
	{
		grass.copyValuesFrom(mDefaultConsumableSpawnData[ObjectPool.ObjectType.kConsumableGrass]);
		grass.timer = Mathf.Min(grass.timer, grass.minTimeBetweenSpawns);
		
		flowers.copyValuesFrom(mDefaultConsumableSpawnData[ObjectPool.ObjectType.kConsumableFlower]);
		flowers.timer = Mathf.Min(flowers.timer, flowers.minTimeBetweenSpawns);
		
		mushrooms.copyValuesFrom(mDefaultConsumableSpawnData[ObjectPool.ObjectType.kConsumableMushroom]);
		mushrooms.timer = Mathf.Min(mushrooms.timer, mushrooms.minTimeBetweenSpawns);

		herbs.copyValuesFrom(mDefaultConsumableSpawnData[ObjectPool.ObjectType.kConsumableHerb]);
		herbs.timer = Mathf.Min(herbs.timer, herbs.minTimeBetweenSpawns);
		
		clovers.copyValuesFrom(mDefaultConsumableSpawnData[ObjectPool.ObjectType.kConsumableClover]);
		clovers.timer = Mathf.Min(clovers.timer, clovers.minTimeBetweenSpawns);
	}

	/// <summary>
	/// Returns the stored snapshot itself, so changing it alters later resets; unknown types give
	/// null.
	/// </summary>
	public ConsumableSpawnData GetDefaultSpawnData(ObjectPool.ObjectType type)
	{
		ConsumableSpawnData data = null;
		mDefaultConsumableSpawnData.TryGetValue(type, out data);
		return data;
	}

	/// <summary>
	/// Per-kind settings set in the Inspector; timer counts down seconds to the next spawn attempt.
	/// </summary>
	[System.Serializable]
	public class ConsumableSpawnData
	{
		// Variables
		public float minTimeBetweenSpawns = 30f;
		public float maxTimeBetweenSpawns = 60f;
		public int triesBeforeAbort = 5;
		public float minDistanceToObject = 0.5f;
		public float minDistnaceToBorder = 0.5f;
		public float timer;
		public int minSheepForSpawnRate = 1;
		public int maxSheepForSpawnRate = 10;
		public ConsumablesSpawnManager.SpawnAction spawnAction;
		public ObjectPool.ObjectType objectType;
		public int maxObjects;

		/// <summary>
		/// Copies every field, including timer, spawnAction and objectType.
		/// </summary>
		public void copyValuesFrom(ConsumableSpawnData source)
		{
			minTimeBetweenSpawns = source.minTimeBetweenSpawns;
			maxTimeBetweenSpawns = source.maxTimeBetweenSpawns;
			triesBeforeAbort = source.triesBeforeAbort;
			minDistanceToObject = source.minDistanceToObject;
			minDistnaceToBorder = source.minDistnaceToBorder;
			timer = source.timer;
			minSheepForSpawnRate = source.minSheepForSpawnRate;
			maxSheepForSpawnRate = source.maxSheepForSpawnRate;
			spawnAction = source.spawnAction;
			objectType = source.objectType;
			maxObjects = source.maxObjects;
		}
	}

	public delegate GameObject SpawnAction(Vector3 obj, bool forcePlacement = false);
}
