using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Generates the ground of the world out of chunked quad meshes and spawns objects on it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/WorldGenerator")]
public class WorldGenerator : MonoBehaviour {
	private const string GROUND_ROOT_NAME = "Floor";
	public float maxHeight;
	public Vector2 floorNoise = Vector2.zero;
	public int floorSeed;
	public int chunksX = 16;
	public int chunksZ = 16;
	public int quadsX = 4;
	public int quadsZ = 4;
	public Material floorMaterial;

	//mesh stuff goes here
	private Vector3[,] mVerts;	//all (vertical) vertices; X-Z order!
	private Vector3 mGroundOrigin;
	private Vector2 mQuadSize;
	private WorldConstraints mConstraints;

	//name of chunks
	private string mChunkName = "Chunk_";
	//dictionary of all root objects
	private Dictionary<string, GameObject> mRoot = new Dictionary<string, GameObject>();
	//flag to determine whether the root objects were initialized
	private bool mRootInitialized = false;

	//custom types and structs

	//edges of the world
	private enum Edge
	{
		kLeft,
		kRight,
		kTop,
		kBottom
	};

	/// Our quad corner points.
	private struct Point
	{
		public Vector3 position;    //world position of this quad corner
		public Vector3 normal;      //normal of this corner

		public Point(Vector3 _pos,Vector3 _nrm)
		{
			position = _pos;
			normal = _nrm;
		}
	};

	/// <summary>
	/// A structure describing the width and height of vertices per row and column of a given chunk's mesh
	/// </summary>
	public struct VertexData 
	{
		//column of the first vertice
		public int quadXStart;
		//column of the last vertice
		public int quadXEnd;
		//row of the first vertice
		public int quadYStart;	
		//row of the last vertice
		public int quadYEnd;

		/// <summary>
		/// Width of the selected array of vertices 
		/// </summary>
		public int vertsPerRow
		{
			get { return (quadXEnd - quadXStart) + 1; }
		}

		/// <summary>
		/// Height of the selected array of vertices
		/// </summary>
		public int vertsPerColumn
		{
			get { return (quadYEnd - quadYStart) + 1; }
		}

		/// <summary>
		/// Number of vertices in the chunk
		/// </summary>
		public int numVertices
		{
			get { return (this.vertsPerRow * this.vertsPerColumn); }
		}

		/// <summary>
		/// Check a VertexData object against another
		/// </summary>
		/// <param name="obj">VertexData</param>
		/// <returns>a flag</returns>
		public override bool Equals(object obj)
		{
			if(obj == null)
				return false;

			VertexData v = (VertexData)obj;
			return (v.quadXStart == this.quadXStart && v.quadXEnd == this.quadXEnd 
			        && v.quadYStart == this.quadYStart && v.quadYEnd == this.quadYEnd);
		}
		
		/// <summary>
		/// Check a VertexData object against another
		/// </summary>
		/// <param name="data">VertexData</param>
		/// <returns>a flag</returns>
		public bool Equals(VertexData data)
		{
			return (data.quadXStart == this.quadXStart && data.quadXEnd == this.quadXEnd 
			        && data.quadYStart == this.quadYStart && data.quadYEnd == this.quadYEnd);
		}
		
		/// <summary>
		/// Returns a hash value for the VertexData object
		/// </summary>
		/// <returns>hash code</returns>
		public override int GetHashCode()
		{
			int hash = 17;
			// Hash mixing with multipliers 17 and 23 over all four bounds, consistent with Equals.
			hash = hash * 23 + this.quadXStart.GetHashCode();
			hash = hash * 23 + this.quadXEnd.GetHashCode();
			hash = hash * 23 + this.quadYStart.GetHashCode();
			hash = hash * 23 + this.quadYEnd.GetHashCode();
			
			return hash;
		}
		
		/// <summary>
		/// Compare two VertexData values
		/// </summary>
		/// <param name="a">first value to compare</param>
		/// <param name="b">second value to compare</param>
		/// <returns>truth value on whether both values are the same</returns>
		public static bool operator ==(VertexData a, VertexData b)
		{
			return (a.quadXStart == b.quadXStart && a.quadXEnd == b.quadXEnd 
			        && a.quadYStart == b.quadYStart && a.quadYEnd == b.quadYEnd);
		}
		
		/// <summary>
		/// Compare two VertexData values
		/// </summary>
		/// <param name="a">first value to compare</param>
		/// <param name="b">second value to compare</param>
		/// <returns>truth value on whether both values are the same</returns>
		public static bool operator !=(VertexData a, VertexData b)
		{
			return (a.quadXStart != b.quadXStart || a.quadXEnd != b.quadXEnd 
			        || a.quadYStart != b.quadYStart || a.quadYEnd != b.quadYEnd);
		}
	}

	/// <summary>
	/// Initializes the generator.
	/// </summary>
	void Awake() 
	{
		//Initialize-Functions
		InitializeRootObjects();	//we generate all the root objects here
		// Order matters. Init sets the origin and quad size the queries use. GetVertexData reads
		// the per-chunk MeshFilters, and CombineGroundMesh then destroys those filters, so vertex
		// data must be read first.
		Init();
		GetVertexData();
		CombineGroundMesh();

		// With a save manager present, deko grass waits until loading has finished. SpawnDekoGrass
		// unsubscribes itself, so it runs only once.
		if(GlobalGameObjects.SaveGameManager!=null)
			GlobalGameObjects.SaveGameManager.OnFinishedLoading+=SpawnDekoGrass;
		else
		{
			SpawnDekoGrass();
		}
	}

	/// <summary>
	/// Initializes the WorldGenerator object.
	/// </summary>
	private void Init()
	{
		mConstraints = GlobalGameObjects.WorldConstraints;
		mGroundOrigin = GetGroundOrigin();
		mQuadSize = GetQuadSize();
	}

	/// <summary>
	/// Initializes the root objects.
	/// </summary>
	private void InitializeRootObjects()
	{
		// Runs its body only once while the dictionary holds entries, so repeated calls keep
		// existing roots.
		if(mRootInitialized && mRoot.Count > 0)
			return;

		mRootInitialized = true;
		mRoot.Clear();

		mRoot.Add(GROUND_ROOT_NAME, null);
	}

	/// <summary>
	/// Determines whether if world position is in bounds.
	/// </summary>
	/// <returns><c>true</c> if is in bounds the specified worldPos; otherwise, <c>false</c>.</returns>
	/// <param name="worldPos">World position.</param>
	private bool IsInBounds(Vector3 worldPos)
	{
		Vector2 _worldMin = GlobalGameObjects.WorldConstraints.worldMin;
		Vector2 _worldMax = GlobalGameObjects.WorldConstraints.worldMax;

		// Bounds are inclusive. The constraint's y component is compared against world z.
		if(worldPos.x < _worldMin.x || worldPos.x > _worldMax.x || worldPos.z < _worldMin.y || worldPos.z > _worldMax.y)
			return false;

		return true;
	}

	/// <summary>
	/// Spawns the grass pieces.
	/// It's used for two contexts: Making up the initial distribution of grass pieces 
	/// and respawning when the sheep consumes any of the scene grass instance (this only happens with one grass piece at a time).
	/// </summary>
	/// <returns>grass object.</returns>
	/// <param name="worldPos">World position of the scene that should be instanciated at.</param>
	/// <param name="forcePlacement">forces the placement even outside the bounds of the scene
	/// (useful for loading consumables from a save state)</param>
	public GameObject SpawnGrass(Vector3 worldPos, bool forcePlacement = false)
	{
		if(!forcePlacement)
		{
			if(!IsInBounds(worldPos))
				return null;
		}
		GameObject _obj = ObjectPool.GetInstance().
			GetObject(ObjectPool.ObjectType.kConsumableGrass, 0, true, true, worldPos, null);
		_obj.name = "prefConsumable";
		_obj.GetComponent<ObjectConsumable>().consumeValue
			= _obj.GetComponent<ObjectConsumable>().maxConsumeValue 
				* (0.25f + Random.Range(1, 4) * 0.25f);

		_obj.AddComponent<Grow>();

		return _obj;
	}

	/// <summary>
	/// Spawns the mushroom pieces.
	/// It's used for two contexts: Making up the initial distribution of mushroom pieces 
	/// and respawning when the sheep consumes any of the scene mushroom instance (this only happens with one mushroom piece at a time).
	/// </summary>
	/// <returns>mushroom object.</returns>
	/// <param name="worldPos">World position of the scene that should be instanciated at.</param>
	/// <param name="forcePlacement">forces the placement even outside the bounds of the scene
	/// (useful for loading consumables from a save state)</param>
	public GameObject SpawnMushroom(Vector3 worldPos, bool forcePlacement = false)
	{
		Tutorial.TutorialState tutorialState = TutorialSystem.GetInstance()
			.GetTutorialState<TutorialMushroom>();
		
		if(!forcePlacement)
		{
			// Mushrooms stay hidden while the mushroom tutorial is in its available state. Forced
			// placement from saves skips this gate.
			if(!IsInBounds(worldPos) 
			   || tutorialState == Tutorial.TutorialState.kStateAvailable
			)
				return null;
		}
		GameObject _obj = ObjectPool.GetInstance().
			GetObject(ObjectPool.ObjectType.kConsumableMushroom, 0, true, true, worldPos, null);
		_obj.name = "prefConsumable";
		_obj.GetComponent<ObjectConsumable>().consumeValue
			= _obj.GetComponent<ObjectConsumable>().maxConsumeValue 
				* (0.25f + Random.Range(1, 4) * 0.25f);

		_obj.AddComponent<Grow>();

		return _obj;
	}

	/// <summary>
	/// Spawns the herb pieces.
	/// It's used for two contexts: Making up the initial distribution of herb pieces 
	/// and respawning when the sheep consumes any of the scene herb instance (this only happens with one herb piece at a time).
	/// </summary>
	/// <returns>herb object.</returns>
	/// <param name="worldPos">World position of the scene that should be instanciated at.</param>
	/// <param name="forcePlacement">forces the placement even outside the bounds of the scene
	/// (useful for loading consumables from a save state)</param>
	public GameObject SpawnHerb(Vector3 worldPos, bool forcePlacement = false)
	{
		if(!forcePlacement)
		{
			// Herbs appear only once the mushroom tutorial is finished, or while the poison
			// tutorial is active.
			if(!IsInBounds(worldPos)
			   || (!TutorialSystem.GetInstance().IsTutorialFinished<TutorialMushroom>()
				   && !TutorialSystem.GetInstance().IsTutorialActive<TutorialPoison>())
			)
				return null;
		}
		GameObject _obj = ObjectPool.GetInstance().
			GetObject(ObjectPool.ObjectType.kConsumableHerb, 0, true, true, worldPos, null);
		_obj.name = "prefConsumable";
		_obj.GetComponent<ObjectConsumable>().consumeValue
			= _obj.GetComponent<ObjectConsumable>().maxConsumeValue;

		_obj.AddComponent<Grow>();

		return _obj;
	}

	/// <summary>
	/// Spawns the clover pieces.
	/// It's used for two contexts: Making up the initial distribution of clover pieces 
	/// and respawning when the sheep consumes any of the scene clover instance (this only happens with one clover piece at a time).
	/// </summary>
	/// <returns>clover object.</returns>
	/// <param name="worldPos">World position of the scene that should be instanciated at.</param>
	/// <param name="forcePlacement">forces the placement even outside the bounds of the scene
	/// (useful for loading consumables from a save state)</param>
	public GameObject SpawnClover(Vector3 worldPos, bool forcePlacement = false)
	{
		if(!forcePlacement)
		{
			// Clover requires the mushroom tutorial to be finished.
			if(!IsInBounds(worldPos) 
			   || !TutorialSystem.GetInstance().IsTutorialFinished<TutorialMushroom>()
			)
				return null;
		}
		GameObject _obj = ObjectPool.GetInstance().
			GetObject(ObjectPool.ObjectType.kConsumableClover, 0, true, true, worldPos, null);
		_obj.name = "prefConsumable";
		_obj.GetComponent<ObjectConsumable>().consumeValue
			= _obj.GetComponent<ObjectConsumable>().maxConsumeValue 
				* (0.25f + Random.Range(1, 4) * 0.25f);

		_obj.AddComponent<Grow>();
		
		return _obj;
	}

	/// <summary>
	/// Spawns the flower pieces.
	/// It's used for two contexts: Making up the initial distribution of flower pieces 
	/// and respawning when the sheep consumes any of the scene flower instance (this only happens with one flower piece at a time).
	/// </summary>
	/// <returns>flower object.</returns>
	/// <param name="worldPos">World position of the scene that should be instanciated at.</param>
	/// <param name="forcePlacement">forces the placement even outside the bounds of the scene
	/// (useful for loading consumables from a save state)</param>
	public GameObject SpawnFlower(Vector3 worldPos, bool forcePlacement = false)
	{
		if(!forcePlacement)
		{
			// Flowers require the plant-flowers tutorial to be finished.
			if(!IsInBounds(worldPos)
			   || !TutorialSystem.GetInstance().IsTutorialFinished<TutorialPlantFlowers>()
			)
				return null;
		}
		GameObject _obj = ObjectPool.GetInstance().
			GetObject(ObjectPool.ObjectType.kConsumableFlower, 0, true, true, worldPos, null);
		_obj.name = "prefConsumable";
		_obj.GetComponent<ObjectConsumable>().consumeValue
			= _obj.GetComponent<ObjectConsumable>().maxConsumeValue 
				* (0.5f + Random.Range(1, 2) * 0.5f);

		_obj.AddComponent<Grow>();

		return _obj;
	}

	/// <summary>
	/// Spawns a consumable.
	/// This is used when saves states are being reloaded; we need to specify the attributes of the each consumables' saved values.
	/// </summary>
	/// <returns>The consumable object.</returns>
	/// <param name="worldPos">World position of the scene that should be instanciated at.</param>
	/// <param name="consumableType">consumable type.</param>
	/// <param name="consumeValue">consumable value.</param>
	/// <param name="foodFactor">food factor.</param>
	/// <param name="waterFactor">water factor.</param>
	/// <param name="loveFactor">love factor.</param>
	/// <param name="poisonFactor">poison factor.</param>
	public GameObject SpawnConsumableWithFactors(Vector3 worldPos, 
	                                             string consumableType, 
	                                             float consumeValue = 0f, 
	                                             float foodFactor = 0f, 
	                                             float waterFactor = 0f, 
	                                             float loveFactor = 0f, 
	                                             float poisonFactor = 0f)
	{
		ObjectPool.ObjectType _type = ObjectPool.ObjectType.kNone;
		int _variation = -1;

		// Fills _type and _variation from the saved type name. An unknown name leaves _type as
		// kNone and leads to the log below.
		Consumable.GetObjectTypeAndVariationFromConsumableType(consumableType, 
		                                                       ref _type, 
		                                                       ref _variation);
		if(_type != ObjectPool.ObjectType.kNone)
		{
			GameObject _obj = ObjectPool.GetInstance().GetObject(_type, 
			                                                     _variation > -1 ? _variation : 0, 
			                                                     false, 
			                                                     true, 
			                                                     worldPos, 
			                                                     null);
			SaveableConsumable _consumable = _obj.GetComponent<SaveableConsumable>();

			_consumable.consumableTypeName = consumableType;
			_consumable.consumeValue = consumeValue;
			_consumable.foodFactor = foodFactor;
			_consumable.waterFactor = waterFactor;
			_consumable.loveFactor = loveFactor;
			_consumable.poisonFactor = poisonFactor;
			// The saved type name becomes the object name, unlike the fixed name given by the
			// other spawn methods.
			_obj.name = consumableType;

			return _obj;
		}

		this.Log(true, "something went wrong loading a consumable");

		return null;
	}

	/// <summary>
	/// Spawns a puddle consumable.
	/// </summary>
	/// <returns>The puddle object.</returns>
	/// <param name="worldPos">World position of the scene that should be instanciated at.</param>
	public GameObject SpawnPuddle(Vector3 worldPos)
	{
		// Puddles have no forcePlacement, so out-of-bounds positions are always rejected.
		if(!IsInBounds(worldPos))
			return null;
		
		GameObject _obj = ObjectPool.GetInstance().
			GetObject(ObjectPool.ObjectType.kPuddlePuddle, 0, true, true, 
			          new Vector3(worldPos.x, 0.01f, worldPos.z));

		return _obj;
	}

	/// <summary>
	/// Spawns the deko grass pieces.
	/// </summary>
	private void SpawnDekoGrass()
	{
		if(mVerts == null || mVerts.Length == 0)
		{
			Init();
			GetVertexData();
		}
		
		Transform trans = GetRootFromObject(GROUND_ROOT_NAME).transform;
		GameObject _parent = new GameObject();
		_parent.name = "Deko-Grass";
		_parent.transform.position = Vector3.zero;
		_parent.transform.parent = trans;

		List<GameObject> _objs = new List<GameObject>();

		_objs.Add(AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefGras_deko_01"));
		_objs.Add(AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefGras_deko_02"));
		_objs.Add(AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefGras_deko_03"));
		_objs.Add(AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefGras_deko_04"));
		_objs.Add(AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefGras_deko_05"));
		_objs.Add(AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefGras_deko_06"));

		//randomize a 100 times for the initial scene of grass
		for(int i = 0; i < 100; i++)
		{
			GameObject _obj = (GameObject)Instantiate(_objs[Random.Range(0,_objs.Count)]);
			// Grass x is drawn from the ground range and z from the world range, with height taken
			// from the terrain.
			float _x = Random.Range(mConstraints.groundMin.x, mConstraints.groundMax.x);
			// Positions outside the ground give height 0 from GetGroundHeight.
			float _z = Random.Range(mConstraints.worldMin.y, mConstraints.worldMax.y);
			Vector3 _pos = new Vector3(_x,0,_z);
			_pos.y = GetGroundHeight(_pos);
			_obj.transform.position = _pos;
			_obj.transform.parent = _parent.transform;
		}

		// Unsubscribe so that a later load does not scatter a second set of 100 grass pieces.
		if(GlobalGameObjects.SaveGameManager!=null)
			GlobalGameObjects.SaveGameManager.OnFinishedLoading-=SpawnDekoGrass;
	}

	/// <summary>
	/// Generates the world: creates a new floor and limits the pasture.
	/// </summary>
	public void GenerateWorld() 
	{
		CreateNewFloor();
		LimitPasture();
	}

	/// <summary>
	/// Generates a new limit (wall).
	/// </summary>
	public void GenerateNewLimit()
	{
		if(mVerts == null || mVerts.Length == 0)
		{
			Init();
			GetVertexData();
		}
		
		RemovePastureLimits();
		LimitPasture();
	}

	/// <summary>
	/// Generates the floor without limiting the pasture.
	/// </summary>
	public void GenerateFloor()
	{
		CreateNewFloor();
	}

	/// <summary>
	/// Creates the new floor.
	/// </summary>
	private void CreateNewFloor()
	{
		Transform trans = GetRootFromObject(GROUND_ROOT_NAME).transform;
		// Iterates backwards because DestroyImmediate removes children at once, which would shift
		// forward indices.
		for(int i = trans.childCount - 1; i >= 0; i--) 
		{
			DestroyImmediate (trans.GetChild(i).gameObject);
		}
		
		//create new floor mesh by splitting it up into smaller chunk meshes
		GenerateFloorMesh ();

		// Vertex data is only rebuilt when empty, so a floor regenerated after mVerts was filled
		// keeps the earlier vertex data.
		if(mVerts == null || mVerts.Length == 0)
		{
			Init();
			GetVertexData();
		}
	}

	/// <summary>
	/// Gets the root object container by its name.
	/// </summary>
	/// <returns>The root transform.</returns>
	/// <param name="objRootName">Object's root name</param>
	public GameObject GetRootFromObject(string objRootName)
	{
		//initialize the root objects
		InitializeRootObjects();

		//try to find the root object in the scene first
		GameObject _objRoot = GameObject.Find(objRootName);
		if(_objRoot == null)
		{
			mRoot[objRootName] = new GameObject();
			mRoot[objRootName].name = objRootName;
			mRoot[objRootName].transform.position = Vector3.zero;
		}
		else 
		{
			mRoot[objRootName] = _objRoot;
		}

		return mRoot[objRootName];
	}

	/// <summary>
	/// Removes the pasture limits.
	/// </summary>
	private void RemovePastureLimits()
	{
		this.GetComponent<PastureLimitter>().RemovePastureLimits();
	}

	/// <summary>
	/// Limits the pasture.
	/// </summary>
	private void LimitPasture()
	{
		PastureLimitter _limiter = this.GetComponent<PastureLimitter>();
		//first remove old gates and wall, we should only have one of each in hierarchie
		_limiter.RemovePastureLimits();
		_limiter.LimitPasture(mConstraints);
	}

	/// <summary>
	/// Generates the floor mesh.
	/// </summary>
	public void GenerateFloorMesh() 
	{
		if(mConstraints == null)
		{
			mConstraints = GlobalGameObjects.WorldConstraints;
		}

		if(mConstraints == null)
		{
			Debug.LogError("Creating a new ground needs the WorldsConstraints.\nGround can not be created.");
			return;
		}

		//ground dimensions
		Vector3 _dim = new Vector3(
			mConstraints.groundMax.x - mConstraints.groundMin.x,
			this.maxHeight,
			mConstraints.groundMax.y - mConstraints.groundMin.y
			);

		float _chunkSizeX = _dim.x / chunksX;	// map dimension in x direction (width of one chunk)
		float _chunkSizeZ = _dim.z / chunksZ;	// map dimension in z direction (depth of one chunk)
		
		//translation vector of the whole mesh
		Vector3 _trans = new Vector3(mConstraints.groundMin.x, maxHeight*.5f, mConstraints.groundMin.y);
		//store vertices
		Vector3[,][,] _mapV = new Vector3[chunksX,chunksZ][,];	// vertex array of each chunk

		Vector3 _mapBase = Vector3.zero;	// base coordinates of each chunk
		
		for(int _cz = 0; _cz < chunksZ; _cz++) 
		{
			for(int _cx = 0; _cx < chunksX; _cx++) 
			{
				_mapBase = new Vector3(
					_trans.x + _chunkSizeX*_cx,
					_trans.y,
					_trans.z + _chunkSizeZ*_cz);

				_mapV[_cx, _cz] = new Vector3[quadsX + 1, quadsZ + 1];	// initilaize chunk's vertex array		
				
				for(int qy = 0; qy < quadsZ + 1; qy++) 
				{
					for(int qx = 0; qx < quadsX + 1; qx++) 
					{
						float _dx = (float)qx/quadsX;
						float _dy = (float)qy/quadsZ;

						//correct vertex coordinates for World->Chunk->Quad order
						float _x = _mapBase.x + _dx*_chunkSizeX;
						float _z = _mapBase.z + _dy*_chunkSizeZ;
						//generate height with perlin noise field
						float _u = ((_x-_trans.x)/_dim.x+this.floorSeed)*this.floorNoise.x;
						float _v = ((_z-_trans.z)/_dim.z+this.floorSeed)*this.floorNoise.y;
						float _y = Mathf.PerlinNoise(_u, _v) * _dim.y;
						//adjust mesh below the horizon
						float _horizonBuffer = 0.5f;
						//zero means the sheep will go no further than the horizon (at plateau)
						//one means the sheep can basically go wherever he wants (ground at plateau)
						float _horizonExtend = 1.75f;
						// Fraction of the way through all vertex rows. With chunksZ=16 and
						// quadsZ=4 there are 64 rows. Row 48 gives 0.75 and a blend t of
						// (0.75-0.5)/0.5 = 0.5. The height becomes -0.875 plus half the noise
						// height, clamped to groundMin.y..groundMax.y. Rows at or below the
						// halfway point keep the plain noise height.
						float _rowIndex = ((float)_cz*quadsZ + qy)/((float)chunksZ*quadsZ);
						if(_rowIndex > _horizonBuffer)
						{
							_y = (_rowIndex-_horizonBuffer)/(1-_horizonBuffer)*-_horizonExtend + Mathf.Clamp(_y * (1 - (_rowIndex-_horizonBuffer)/(1-_horizonBuffer)), this.mConstraints.groundMin.y, this.mConstraints.groundMax.y);
						}
						
						//stretch the last row towards the horizon and lower it
						if (_cz == chunksZ-1 && qy == quadsZ)
						{
							// Only the very last vertex row is pushed 15 units further in z and
							// lowered. Quads in that row are therefore deeper than mQuadSize, but
							// height lookups interpolate from the real vertex z values.
							_z += 15;
							_y -= 3.16666686534882f;
						}
						
						// Flattens the outer half of the first and last chunk columns to height 0.
						// With quadsX=4, the first chunk flattens qx 0 and 1 and the last chunk
						// flattens qx 2 to 4.
						if((_cx == 0 && qx < (quadsX*.5)) || (_cx == chunksX-1 && qx >= (quadsX*.5f)))
							_y = 0;
							
						Vector3 _newV = new Vector3(_x, _y, _z);
						_mapV[_cx, _cz][qx, qy] = _newV;
					} // for qx .. 
				} // for qy .. 
			} // for chunksX ... 
		} // for chunksZ ...

		//create meshes and polygons from given coordinates
		// i) create one mesh per chunk with seperate u and v values for correct texture mapping
		int _numVerts = (quadsX+1)*(quadsZ+1);

		for(int _cz = 0; _cz < chunksZ; _cz++) 
		{
			for(int _cx = 0; _cx < chunksX; _cx++) 
			{
				//create Mesh
				Mesh _mesh = new Mesh();
				_mesh.name = "FloorMesh";
				//normals, uvs and colors of the chunk's vertices
				Vector3[] _normals = new Vector3[_numVerts];
				Vector2[] _uvs = new Vector2[_numVerts];
				Color[] _cols = new Color[_numVerts];
				for(int qy = 0; qy < quadsZ + 1; qy++) 
				{
					for(int qx = 0; qx < quadsX + 1; qx++) 
					{
						//ptr for each point in array
						int _ptr = qx + qy*(quadsX+1);

						//normalized values for local space
						float _dx = (float)qx/quadsX;
						float _dy = (float)qy/quadsZ;

						//32bit uv values for local space
						float _uTmp = 1 - _dx;
						float _vTmp = 1 - _dy;
						//limit UV radius, so textures wont stick out 
						//for x there are two options depending 
						//on the chunk's uv position
						_uvs[_ptr].x = ((_uTmp-.5f) * 1.0f) + .5f;
						_uvs[_ptr].y = ((_vTmp-.5f) * 1.0f) + .5f;
						
						//calculate vertex normal (direction):
						//normal = cross(b-a,c-a).normalized
						//get neighbor points for normal calculation
						Vector3 _a = _mapV[_cx,_cz][qx,qy];	//neighbors
						Vector3 _b = _mapV[_cx,_cz][qx,qy];	//neighbors
						Vector3 _c = _mapV[_cx,_cz][qx,qy];	//neighbors
						Vector3 _d = _mapV[_cx,_cz][qx,qy];	//neighbors
						// Chunk borders duplicate their edge vertex. Across a border, index 1 (or
						// quadsX-1) of the neighbour chunk is therefore the next distinct vertex.
						// At the outer world edge the neighbour falls back to the vertex itself,
						// giving a one-sided difference.
						if (qx < quadsX)
							_b = _mapV[_cx,_cz][qx+1,qy];
						else if (_cx < chunksX-1)
							_b = _mapV[_cx+1,_cz][1,qy];		//chunk bounds
						if (qx>0)
							_a = _mapV[_cx,_cz][qx-1,qy];
						else if (_cx>0)
							_a = _mapV[_cx-1,_cz][quadsX-1,qy];//chunk bounds
						if (qy<quadsZ)
							_d = _mapV[_cx,_cz][qx,qy+1];
						else if (_cz<chunksZ-1)
							_d = _mapV[_cx,_cz+1][qx,1];	//chunk bounds
						if (qy>0)
							_c = _mapV[_cx,_cz][qx,qy-1];
						else if (_cz>0)
							_c = _mapV[_cx,_cz-1][qx,quadsZ-1];//chunk bounds
						
						Vector3 _ab = _b - _a;
						Vector3 _cd = _d - _c;
						// The result is negated because this cross order of the x and z tangents
						// points downward.
						Vector3 _nrm = -Vector3.Cross(_ab,_cd).normalized;
						_normals[_ptr] = _nrm;

						//take perlin noise of the vertex position as alpha
						float _v = Mathf.PerlinNoise(_mapV[_cx,_cz][qx, qy].x*.3f, _mapV[_cx,_cz][qx, qy].z*.3f)*.4f;
						//noise to have a bit of variation in the color/darkness
						_cols[_ptr] = new Color(1, 1, 1, _v);
					} // for qx 
				} // qy 

				// iii) cache triangle array references
				int _numIndices = (quadsX*quadsZ)*6;
				int[] _tris = new int[_numIndices];
				//loop variables
				int _t = 0;
				int _j = 0;
				// Two triangles per quad, six indices each. With quadsX=4, the first quad uses
				// 0,5,6 and 0,6,1. After every quadsX quads, _t skips one more so the last column
				// vertex never starts a quad.
				for(int _i = 0; _i < _numIndices; _i += 6) 
				{
					_tris[_i+0] = _t + 0;
					_tris[_i+1] = _t + quadsX+1;
					_tris[_i+2] = _t + quadsX+2;
					_tris[_i+3] = _t + 0;
					_tris[_i+4] = _t + quadsX+2;
					_tris[_i+5] = _t + 1;
					_t++;
					_j++;
					if (_j == quadsX)
					{
						_t++;
						_j = 0;
					}
				}

				//set translation Vectors for chunk meshes
				Vector3 _locOffs = Vector3.zero;
				// Offsets the chunk so its vertices are centred on the chunk pivot. For example, a
				// chunk whose first corner is at x=10 with a chunk size of 4 gets offset x = -10 -
				// 2 = -12, so local x runs from -2 to 2.
				_locOffs.x = - _mapV[_cx,_cz][0,0].x - _chunkSizeX*.5f;
				_locOffs.z = - _mapV[_cx,_cz][0,0].z - _chunkSizeZ*.5f;

				//set new vertex array in local space
				Vector3[] _newVert = new Vector3[_numVerts];
				for(int qy = 0; qy < quadsZ + 1; qy++) 
				{
					for(int qx = 0; qx < quadsX + 1; qx++) 
					{
						_newVert[qx + qy*(quadsX+1)] = _mapV[_cx,_cz][qx, qy] + _locOffs;
					}
				}
				//set local vertices
				_mesh.vertices = _newVert;
				_mesh.triangles = _tris;
				_mesh.uv = _uvs;
				_mesh.colors = _cols;
				_mesh.normals = _normals;
				_mesh.RecalculateBounds();

				//create chunk object
				GameObject _mapChunk = new GameObject();
				_mapChunk.name = mChunkName + (_cx + _cz * chunksX);
				_mapChunk.tag = "Terrain";
				_mapChunk.layer = LayerMask.NameToLayer ("Terrain");
				
				_mapChunk.AddComponent<MeshRenderer>();
				_mapChunk.AddComponent<MeshFilter>().mesh = _mesh;
				_mapChunk.AddComponent<MeshCollider>().sharedMesh = _mesh;
				Transform _trans_mC = GetRootFromObject(GROUND_ROOT_NAME).transform;
				_mapChunk.GetComponent<Renderer>().material = floorMaterial;
				_mapChunk.transform.parent = _trans_mC;
				//translate back to origin
				_mapChunk.transform.Translate(-_locOffs);
			} // for chunkX
		} // for chunkZ
	}

	/// <summary>
	/// Gets the height of the ground.
	/// </summary>
	/// <returns>The ground height at the specified coordinates (of the z-axis).</returns>
	/// <param name="xValue">X value.</param>
	/// <param name="zValue">Z value.</param>
	public float GetGroundHeight(float xValue, float zValue) 
	{
		return GetGroundHeight(new Vector2(xValue, zValue));
	}

	/// <summary>
	/// Gets the ground height at the specified coordinates (of the z-axis).
	/// We do not calculate for coords out of our world bounds.
	/// </summary>
	/// <returns>The ground height.</returns>
	/// <param name="pos">Vector3</param>
	public float GetGroundHeight(Vector3 pos) 
	{
		return GetGroundHeight(new Vector2(pos.x, pos.z));
	}

	/// <summary>
	/// Gets the ground height at the specified coordinates (of the z-axis).
	/// We do not calculate for coords out of our world bounds.
	/// </summary>
	/// <returns>The ground height.</returns>
	/// <param name="pos">Vector2: x and z of a Vector3</param>
	public float GetGroundHeight(Vector2 pos) 
	{	
		if(mVerts == null || mVerts.Length == 0)
		{
			Init();
			GetVertexData();
		}

		// get position relative to our origin
		Vector2 _relPos = new Vector2(pos.x - mGroundOrigin.x, pos.y - mGroundOrigin.z);
		// get quad which holds our position
		int _quadX = Mathf.FloorToInt(Mathf.Clamp(_relPos.x / mQuadSize.x, 0, quadsX * chunksX));
		int _quadZ = Mathf.FloorToInt(Mathf.Clamp(_relPos.y / mQuadSize.y, 0, quadsZ * chunksZ));

		// do bounds check
		if(_quadX < 0 || _quadX + 1 >= mVerts.GetLength(0) || _quadZ < 0 || _quadZ + 1 >= mVerts.GetLength(1))
		{
			return 0.0f;
		}

		// get corner heights of the quad
		Vector3 _bl = mVerts[_quadX, _quadZ];		// bottom left vertice
		Vector3 _br = mVerts[_quadX + 1, _quadZ];	// bottom right vertice
		Vector3 _tl = mVerts[_quadX, _quadZ + 1];	// top left vertice
		Vector3 _tr = mVerts[_quadX + 1, _quadZ + 1];	// top right vertice
		// calculate mRatio of quad sides
		float _ratio = mQuadSize.y / mQuadSize.x;

		// check in which triangle we are
		if((pos.x - _bl.x) * _ratio >= pos.y - _bl.z)
		{
			// in top left triangle
			_tl = _bl + (_tr - _br);
		}
		else
		{
			// in bottom right triangle
			_br = _tr + (_bl - _tl);
		}

		// interpolate quad's height based on our position on the quad
		float _stepX = (pos.x - _bl.x) / (_br.x - _bl.x);
		float _stepZ = (pos.y - _bl.z) / (_tr.z - _bl.z);
		Vector3 _left = _bl + (_br - _bl) * _stepX;
		Vector3 _right = _tl + (_tr - _tl) * _stepX;
		// return the interpolated height
		return (_left + (_right - _left) * _stepZ).y;
	}

	/// <summary>
	/// Gets the normal of the terrain given a point;
	/// All four sides of the triangle are sharing the same normal position.
	/// </summary>
	/// <returns>normal vector</returns>
	/// <param name="pos">point requested on the terrain</param>
	public Vector3 GetNormal(Vector3 pos)
	{
		return GetNormal(new Vector2(pos.x, pos.z));
	}

	/// <summary>
	/// Gets the normal of the terrain given a point;
	/// All four sides of the triangle are sharing the same normal position.
	/// </summary>
	/// <returns>normal vector</returns>
	/// <param name="pos">point requested on the terrain</param>
	public Vector3 GetNormal(Vector2 pos)
	{		
		// get position relative to our origin
		Vector2 _relPos = new Vector2(pos.x - mGroundOrigin.x, pos.y - mGroundOrigin.z);

		// get quad which holds our position
		int _quadX = Mathf.FloorToInt(_relPos.x / mQuadSize.x);
		int _quadZ = Mathf.FloorToInt(_relPos.y / mQuadSize.y);
		
		// get corner heights of the quad
		Vector3 _tl = mVerts[_quadX,_quadZ];	// top left vertice
		Vector3 _lr = mVerts[_quadX + 1, _quadZ + 1];	// bottom right vertice
		Vector3 _norm1 = Vector3.zero;	//This is the point from the left side
		
		// calculate mRatio of quad sides
		float _ratio = mQuadSize.y / mQuadSize.x;
		
		// check in which triangle we are
		if((pos.x - _tl.x) * _ratio >= pos.y - _tl.z)
		{
			// in bottom left triangle
			_norm1 = mVerts[_quadX + 1, _quadZ];
			// The normal of the triangle that holds the point; both branches are oriented to point
			// up.
			return Vector3.Cross(_norm1 - _tl,_norm1 - _lr).normalized;
		}
		else
		{
			// in upper right triangle
			_norm1 = mVerts[_quadX, _quadZ + 1];
			return Vector3.Cross(_tl - _norm1, _lr - _norm1).normalized * -1;
		}
	}

	/// <summary>
	/// Gets and stores world/envrionment vertex data in an array.
	/// The vertices of all chunk meshes are collected in world space;
	/// neighbouring chunks share their border vertices.
	/// </summary>
	private void GetVertexData() 
	{
		InitializeRootObjects();

		// First we initialize the vertex array
		mVerts = new Vector3[chunksX * quadsX + 1, chunksZ * quadsZ + 1];

		// loop trough the terrain chunks on the scene, store their vertices in world space
		for(int _cy = 0; _cy < chunksZ; ++_cy)
		{
			for(int cx = 0; cx < chunksX; ++cx)
			{
				//the current chunk's ID
				int _cz = _cy * chunksX + cx;
				//the child of the terrain chunk we're currently on in the root of Terrain objects.
				Transform _cz0 = GetRootFromObject(GROUND_ROOT_NAME).transform.GetChild(_cz);
				//store the current chunk's set of vertices in an array
				Vector3[] _verts = _cz0.GetComponent<MeshFilter>().sharedMesh.vertices;
				for(int qy = 0; qy <= quadsZ; ++qy)
				{
					for(int qx = 0; qx <= quadsX; ++qx)
					{
						// Chunk id (cx + cy*chunksX) matches the name index given in
						// GenerateFloorMesh, so this relies on the Floor root's children staying
						// in creation order. Border vertices of neighbouring chunks land on the
						// same cell and the later chunk overwrites them. Adding the chunk position
						// turns local mesh vertices back into world space.
						mVerts[cx * quadsX + qx, _cy * quadsZ + qy] = _verts[(qy * (quadsX+1)) + qx] + _cz0.position;
					}
				}
			}
		}
	}

	/// <summary>
	/// Gets the origin of the ground based on the world constraints' origin. 
	/// It's normalized, so it matches the height that will be inserted into world
	/// </summary>
	/// <returns>origin</returns>
	public Vector3 GetGroundOrigin()
	{
		if(mConstraints == null)
		{
			mConstraints = GlobalGameObjects.WorldConstraints;

			if(mConstraints == null)
				return Vector3.zero;
		}
		// Same origin as the mesh translation in GenerateFloorMesh, including the half maxHeight
		// lift, so queries match the built mesh.
		return new Vector3(mConstraints.groundMin.x, maxHeight*.5f, mConstraints.groundMin.y);
	}

	/// <summary>
	/// Calculates the size of a chunk from world constraints given values.
	/// </summary>
	/// <returns>size</returns>
	public Vector2 GetChunkSize()
	{
		if(mConstraints == null)
		{
			mConstraints = GlobalGameObjects.WorldConstraints;

			// Without constraints this returns one unit per chunk, so the quad size becomes
			// 1/quadsX.
			if(mConstraints == null)
				return Vector2.one;
		}

		Vector2 _size = Vector2.zero;
		// With 16 chunks over a 64-unit ground, each chunk is 4 units wide and, with quadsX=4,
		// each quad is 1 unit wide.
		_size.x = (mConstraints.groundMax.x - mConstraints.groundMin.x) / chunksX;
		_size.y = (mConstraints.groundMax.y - mConstraints.groundMin.y) / chunksZ;

		return _size;
	}

	/// <summary>
	/// Calculates the size of a quad.
	/// </summary>
	/// <returns>The size of a quad.</returns>
	public Vector2 GetQuadSize()
	{
		Vector2 _size = Vector2.zero;
		Vector2 _cSize = GetChunkSize();

		_size.x = _cSize.x / (float)quadsX;
		_size.y = _cSize.y / (float)quadsZ;

		return _size;
	}

	/// <summary>
	/// Draws the scene areas, so the designer can see our game field (world, ground).
	/// </summary>
	void OnDrawGizmosSelected()
	{
		// Also fetches the constraints in the editor, so gizmos show before Awake has run.
		if(mConstraints == null)
		{
			mConstraints = GlobalGameObjects.WorldConstraints;
		}

		if(mConstraints == null)
			return;

		//draw world bounds
		Vector3 _worldPos = new Vector3(
			(mConstraints.worldMax.x+mConstraints.worldMin.x)*.5f,
			mConstraints.worldHeight*.5f,
			(mConstraints.worldMax.y+mConstraints.worldMin.y)*.5f
			);
		Vector3 _worldScale = new Vector3(
			mConstraints.worldMax.x - mConstraints.worldMin.x,
			mConstraints.worldHeight,
			mConstraints.worldMax.y - mConstraints.worldMin.y
			);
		Gizmos.color = new Color(1,1,1,.25f);
		Gizmos.DrawCube(_worldPos, _worldScale);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(_worldPos, _worldScale);
		
		//draw ground bounds
		Vector3 _groundPos = new Vector3(
			(mConstraints.groundMax.x+mConstraints.groundMin.x)*.5f,
			this.maxHeight*.5f,
			(mConstraints.groundMax.y+mConstraints.groundMin.y)*.5f
			);
		Vector3 _groundScale = new Vector3(
			mConstraints.groundMax.x - mConstraints.groundMin.x,
			this.maxHeight,
			mConstraints.groundMax.y - mConstraints.groundMin.y
			);
		Gizmos.color = new Color(1,1,1,.25f);
		Gizmos.DrawCube(_groundPos, _groundScale);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(_groundPos, _groundScale);
	}

	/// <summary>
	/// Fills an array of world positions for the vertices of the quad mesh.
	/// </summary>
	/// <returns>the verticeArray that is assigned to a mesh object</returns>
	/// <param name="bounds">a rectangle area</param>
	/// <param name="anchor">the anchor point of the rectangle</param>
	/// <param name="data">the vertex range to copy</param>
	/// <param name="vertexArray">an array of vertices</param>
	public Vector3[] GetVerticesInRect(Rect bounds, Vector2 anchor, VertexData data, Vector3[] vertexArray) {
		Vector3 _position = new Vector3(bounds.x + (bounds.width * anchor.x), 0, 
		                               bounds.y + (bounds.height * anchor.y));
		int _ptr = 0;
		int _z = mVerts.GetLength(1);

		// Copies x-major with z inner, which differs from the row-major layout of the chunk
		// meshes. vertexArray must hold at least data.numVertices entries.
		for(int _x = data.quadXStart; _x <= data.quadXEnd; ++_x)
			for(int _y = data.quadYStart; _y <= data.quadYEnd; ++_y)
			{
				vertexArray[_ptr] = mVerts[_x, _y];
				vertexArray[_ptr].x -= _position.x;
				vertexArray[_ptr].z -= _position.z;

				//fix looking on the floor and present a wall instead
				//a better aligment of the visuals with sheep movement paths
				if(_y == _z - 1)
				{
					Vector3 _corner1 = mVerts[_x, _y - 1];
					Vector3 _corner2 = mVerts[_x, _y];

					vertexArray[_ptr].z = bounds.yMax - _position.z;
					vertexArray[_ptr].y = _corner1.y + ((_corner2.y - _corner1.y) * ((bounds.yMax - _corner1.z) / (_corner2.z - _corner1.z)));
				}
				//infinitesimal height of the 'wall', adjusted to reach the invisible border of the map
				//so the model will not 'jump' two-times by the end of the row
				else if(_y == data.quadYStart && _y == _z - 2)
				{
					Vector3 _corner1 = mVerts[_x, _y];
					Vector3 _corner2 = mVerts[_x, _y + 1];
				
					vertexArray[_ptr].z = bounds.y - _position.z;
					vertexArray[_ptr].y = _corner1.y + ((_corner2.y - _corner1.y) * ((bounds.y - _corner1.z) / (_corner2.z - _corner1.z)));
				}

				_ptr++;
			}
		//fill rest of the array with zero vertices, so we do not get a mesh error
		Vector3 _vecZero = Vector3.zero;
		// Unused trailing slots are zeroed, so an array sized for a larger rect stays valid.
		for(; _ptr < vertexArray.Length; _ptr++)
		{
			vertexArray[_ptr] = _vecZero;
		}

		return vertexArray;
	}

	/// <summary>
	/// Gets the data of the vertex in the given rect.
	/// </summary>
	/// <returns>The data of the vertex in the rect.</returns>
	/// <param name="bounds">given rect.</param>
	/// <param name="anchor">given anchor.</param>
	public VertexData GetVertexDataInRect(Rect bounds, Vector2 anchor)
	{
		Vector2 _p0 = new Vector2(bounds.xMin - mGroundOrigin.x, bounds.yMin - mGroundOrigin.z);
		Vector2 _p1 = new Vector2(bounds.xMax - mGroundOrigin.x, bounds.yMax - mGroundOrigin.z);

		VertexData _data;
		// Start indices round down and end indices round up, so the range fully covers the rect.
		_data.quadXStart = Mathf.FloorToInt(_p0.x / mQuadSize.x);			// quad start x
		_data.quadYStart = Mathf.FloorToInt(_p0.y / mQuadSize.y);			// quad start y
		_data.quadXEnd = Mathf.CeilToInt(_p1.x / mQuadSize.x);				// quad end x
		_data.quadYEnd = Mathf.CeilToInt(_p1.y / mQuadSize.y);				// quad end y
		if(_data.quadXStart < 0)
			_data.quadXStart = 0;
		if(_data.quadYStart < 0)											// avoid -1 for nicer looking border
			_data.quadYStart = 0;
		// Keeps the start below the last row so at least two rows are always included.
		if(_data.quadYStart > quadsZ * chunksZ - 1)
			_data.quadYStart = quadsZ * chunksZ - 1;
		if(_data.quadXEnd > quadsX * chunksX)
			_data.quadXEnd = quadsX * chunksX;
		if(_data.quadYEnd > quadsZ * chunksZ)
			_data.quadYEnd = quadsZ * chunksZ;
		return _data;
	}

	/// <summary>
	/// Put the small chunk meshes into one combined mesh.
	/// Ideally this will raise performance greatly, as the engine can see it all as one mesh.
	/// </summary>
	private void CombineGroundMesh()
	{
		//find the ground mesh
		GameObject _floor = GameObject.Find(GROUND_ROOT_NAME);

		if(_floor != null)
		{
			MeshFilter[] _meshes = _floor.GetComponentsInChildren<MeshFilter>();
			CombineInstance[] _combine = new CombineInstance[_meshes.Length];

			//loop through and combine the small chunk meshes
			for(int _cz = _meshes.Length-1; _cz >= 0; _cz--)
			{
				//Add the combine instance
				_combine[_cz].mesh = _meshes[_cz].mesh;
				_combine[_cz].transform = _meshes[_cz].transform.localToWorldMatrix;
				//remove mesh renderer and mesh filter
				Destroy (_meshes[_cz].GetComponent<MeshRenderer>());
				Destroy (_meshes[_cz]);
			}
			
			//add mesh renderer back onto floor, assign floor material to it
			_floor.AddComponent<MeshRenderer>().sharedMaterial = floorMaterial;
			//create mesh filter on floor
			_floor.AddComponent<MeshFilter>().mesh = new Mesh();
			//fill in the combine list into our floor object's mesh
			_floor.GetComponent<MeshFilter>().mesh.CombineMeshes(_combine, true, true);
			_floor.SetActive(true);
		}
	}

	/// <summary>
	/// Sets the new material of the ground flood.
	/// </summary>
	/// <param name="newMaterial">New material.</param>
	public void SetGroundMaterial(Material newMaterial)
	{
		floorMaterial = newMaterial;

		GameObject _floor = GetRootFromObject(GROUND_ROOT_NAME);
		// Needs the MeshRenderer that CombineGroundMesh adds to the floor root.
		_floor.GetComponent<MeshRenderer>().sharedMaterial = floorMaterial;
	}
}
