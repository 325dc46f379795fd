/*
 * Grows, animates and harvests the fruits on a tree. Each Fruit encodes its state in mNumHarvests:
 * -1 means growing, 0 up to maxAmount-1 means grown, and maxAmount or more means harvested.
 * FruitTree advances one shared timer while a fruit is growing and grows a random growing fruit
 * when the timer expires. A tap harvests a random grown fruit, spawns a pooled item with a force,
 * and unpauses the ItemSpawner once all fruits are harvested. Harvest counts are saved through
 * fruitHarvests, and OnLoad keeps the spawner paused until saving has finished loading.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class Fruit
{
	public enum FruitState
	{
		kGrowing = 0,
		kGrown = 1,
		kHarvested = 2
	}

	public Vector3 position
	{
		get { return spriteRenderer == null ? Vector3.zero : spriteRenderer.transform.position; }
	}
	
	[SerializeField] private SpriteRenderer spriteRenderer;
	[SerializeField] private Sprite growing;
	[SerializeField] private Sprite final;
	[SerializeField] private int maxAmount = 1;

	private float mTimer = 0f;
	
	/// <summary>
	/// Example with maxAmount 3: Grow sets 0, two harvests give 1 and 2, and the third reaches 3,
	/// which means harvested (or -1 again if regrowing).
	/// </summary>
	private int mNumHarvests = -1;

	public FruitState GetState()
	{
		if(mNumHarvests < 0)
			return FruitState.kGrowing;
		else if(mNumHarvests < maxAmount)
			return FruitState.kGrown;
		else
			return FruitState.kHarvested;
	}

	/// <summary>
	/// A count at or above maxAmount goes through Harvest. The count is not incremented then, but
	/// the harvested visuals are applied, and with regrow the fruit returns to -1, which means
	/// growing.
	/// </summary>
	public void Init(bool animateParent, bool regrow, int numHarvests = -1)
	{
		mNumHarvests = numHarvests;
	    if (numHarvests < 0) {
	        spriteRenderer.enabled = true;
            spriteRenderer.sprite = growing;
	    }
        else if(numHarvests < maxAmount) {
	        Grow(0.01f);
	    }
        else {
			Harvest(animateParent, regrow);
		}
	}

	public void UpdateAnimation(float dt, bool animateParent, float maxRotation)
	{
		// A negative timer is the idle delay and runs at real time. From 0 it runs 1/0.15 times
		// faster, so the 6-unit wobble takes 0.9 seconds.
		float blink = mTimer >= 0f ? 0.15f : 1.0f;
		mTimer += dt / blink;
		if(mTimer >= 0f)
		{
		    float prefactor = 0f;
		    if(mTimer >= 6f) {
		        // On reaching 6 the timer is reset to a delay of 3 to 5 seconds. The prefactor
		        // stays 0, so this frame writes rotation 0.
		        mTimer = GetAnimationDelay();
		    }
		    else if(mTimer < 1f || mTimer > 5f) {
		        // Outside 1..5 the value eases between 0 and -1. Inside that range it swings on
		        // the full cosine, so the fruit sways both ways.
		        prefactor = (Mathf.Cos(mTimer * Mathf.PI) - 1f) / 2f;
		    } else {
		        prefactor = Mathf.Cos(mTimer * Mathf.PI);
		    }

		    // The envelope rises from 0 at t=0 to 1 at t=3 and falls back to 0 at t=6. Example at
		    // t=3: cos(3π) is -1, so the rotation is -maxRotation.
		    prefactor *= maxRotation * (1f - Mathf.Cos(mTimer * Mathf.PI / 3f)) / 2f;
			if(animateParent)
				spriteRenderer.transform.parent.localRotation = Quaternion.Euler(0, 0, prefactor);
			else
				spriteRenderer.transform.localRotation = Quaternion.Euler(0, 0, prefactor);
		}
	}

	private float GetAnimationDelay()
	{
	    return UnityEngine.Random.Range(-5f, -3f);
	}

	public void Grow(float depth)
	{
		spriteRenderer.enabled = true;
		spriteRenderer.sprite = final;
		mTimer = GetAnimationDelay();
		// The count is raised from -1 to 0, and a count that is already positive, as restored from
		// a save, is kept.
		mNumHarvests = Mathf.Max(0, mNumHarvests);
		Vector3 pos = spriteRenderer.transform.localPosition;
		// The depth offset of 0.01 set by FruitTree is reset to 0 when the fruit is fully
		// harvested.
		pos.z = depth;
		spriteRenderer.transform.localPosition = pos;
	}

	public bool Harvest(bool animateParent, bool regrow)
	{
		// The increment stops at maxAmount, so calling it from Init with a saved full count does
		// not exceed it.
		if(mNumHarvests < maxAmount)
			++mNumHarvests;

		if(mNumHarvests >= maxAmount)
		{
			if(regrow)
			{
				spriteRenderer.sprite = growing;
				mNumHarvests = -1;
			}
			else
				spriteRenderer.enabled = false;
			
			if(animateParent)
				spriteRenderer.transform.parent.localRotation = Quaternion.identity;
			else
				spriteRenderer.transform.localRotation = Quaternion.identity;

			Vector3 pos = spriteRenderer.transform.localPosition;
			pos.z = 0;
			spriteRenderer.transform.localPosition = pos;

	        // Returns true only on the harvest that reaches maxAmount.
	        return true;
		}
	    return false;
	}

	public int GetNumHarvests()
	{
		return mNumHarvests;
	}

	public int GetMaxAmount()
	{
		return maxAmount;
	}
}

public class FruitTree : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable
{
	public Fruit[] fruits;
	public ObjectPool.ObjectType poolType;
	public float timeToGrowFruit = 1f;
	public Vector3 randomSpawnForceMin = Vector3.zero;
	public Vector3 randomSpawnForceMax = Vector3.zero;
	public bool animateRendererParent = false;
	public bool regrowFruit;
	public float maxRotationWhenGrown = 25;

	private ItemSpawner mSpawner;
	private float mTimer;
	private bool mLoadedFromSavegame;
	private InputHandler mInputHandler;
	private float mDefaultInputPriority;

	/// <summary>
	/// One entry per fruit in array order. On set, fruits past the end of the saved list start
	/// growing.
	/// </summary>
	[SaveGameValue] public List<int> fruitHarvests
	{
		get
		{
			var harvests = new List<int>();
			for(int i = 0; i < fruits.Length; i++)
				harvests.Add(fruits[i].GetNumHarvests());
			return harvests;
		}
		set
		{
			for(int i = 0; i < fruits.Length; i++)
			{
				if(i < value.Count)
					fruits[i].Init(animateRendererParent, regrowFruit, value[i]);
				else
					fruits[i].Init(animateRendererParent, regrowFruit);
			}
		}
	}

	private IEnumerator InitOnLoadDelayed()
	{
		mSpawner = GetComponent<ItemSpawner>();
		// Paused while waiting, so nothing spawns before the restored harvest counts are known.
		// Without a SaveGameManager it waits one frame.
		mSpawner.paused = true;
		if(GlobalGameObjects.SaveGameManager != null)
		{
			while(!GlobalGameObjects.SaveGameManager.FinishedLoading())
				yield return null;
		}
		else
			yield return null;
		mSpawner.paused = false;
		for(int i = 0; i < fruits.Length; i++)
			mSpawner.paused |= fruits[i].GetState() != Fruit.FruitState.kHarvested;
	}

	private void Start()
	{
		mSpawner = GetComponent<ItemSpawner>();

		// OnLoad runs before Start in the load path, so saved fruit states are not overwritten by
		// InitFruits.
		if(!mLoadedFromSavegame)
			InitFruits();
		
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
			activateOnTap.RegisterActivatable(this);
		
		mInputHandler = GetComponent<InputHandler>();
		// Stored so SpawnFruit can restore it after GrowFruit raises the priority.
		mDefaultInputPriority = mInputHandler.GetPriority();
	}

	public void InitFruits()
	{
		for(int i = 0; i < fruits.Length; i++)
			fruits[i].Init(animateRendererParent, regrowFruit, -1);
		if(mSpawner != null)
			mSpawner.paused = true;
	}

	private void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
			activateOnTap.UnregisterActivatable(this);
	}
	
	private void Update()
	{
		bool hasGrowingFruit = false;
		for(int i = 0; i < fruits.Length; i++)
		{
			// Only the first growing fruit advances the shared timer each frame, so at most one
			// fruit grows per timeToGrowFruit. The fruit that grows is picked at random from all
			// growing fruits.
			if(!hasGrowingFruit && fruits[i].GetState() == Fruit.FruitState.kGrowing)
			{
				hasGrowingFruit = true;
				
				mTimer += Time.deltaTime;
				if(mTimer >= timeToGrowFruit)
					GrowFruit();
			}
			else if(fruits[i].GetState() == Fruit.FruitState.kGrown)
			{
				fruits[i].UpdateAnimation(Time.deltaTime, animateRendererParent, maxRotationWhenGrown);
			}
		}
	}

	private void OnTapped(Vector3 screenPosition)
	{
		var grownFruits = GetFruitsWithState(Fruit.FruitState.kGrown);
	    var decayhandler = GetComponent<TreeDecayHandler>();
		// Decayed trees give no fruit; the tree is expected to carry a TreeDecayHandler.
		if(grownFruits.Count > 0 && !decayhandler.isDecayed)
			SpawnFruit(grownFruits[UnityEngine.Random.Range(0, grownFruits.Count)]);
	}

	private List<int> GetFruitsWithState(Fruit.FruitState state)
	{
		List<int> fruitsWithState = new List<int>();
		for(int i = 0; i < fruits.Length; i++)
			if(fruits[i].GetState() == state)
				fruitsWithState.Add(i);
		return fruitsWithState;
	}

	private void GrowFruit()
	{
		// The reset makes the next growth wait a full timeToGrowFruit.
		mTimer = 0f;
		
		var growingFruits = GetFruitsWithState(Fruit.FruitState.kGrowing);
		var growFruitIndex = growingFruits[UnityEngine.Random.Range(0, growingFruits.Count)];
		fruits[growFruitIndex].Grow(0.01f);

		// disable input propagation below tree, since the user can harvest a fruit
		mInputHandler.SetPriority(1000);
	}

	private void SpawnFruit(int index)
	{
		Fruit fruit = fruits[index];
		bool allFruitsHarvested = fruit.Harvest(animateRendererParent, regrowFruit);
		
		if(allFruitsHarvested)
		{
			// A regrowing fruit is back at -1 here, which counts as growing, so the spawner
			// unpauses only when every fruit has reached the harvested state.
			bool allFruitsAreHarvested = true;

			for(int i = 0; i < fruits.Length; i++)
			{
				if(fruits[i].GetState() != Fruit.FruitState.kHarvested)
				{
					allFruitsAreHarvested = false;
					break;
				}
			}
			
			if(allFruitsAreHarvested && mSpawner != null)
				mSpawner.paused = false;
		}

		if(GetFruitsWithState(Fruit.FruitState.kGrown).Count == 0)
		{
			// re-enable input propagation of tree if no fruit can be harvested
			mInputHandler.SetPriority(mDefaultInputPriority);
		}
		
		ObjectPool objectPool = ObjectPool.GetInstance();
		GameObject obj = objectPool.GetObject(poolType, 0, false, true, fruit.position);
		obj.transform.localScale = Vector3.one;

		PhysicObject physicObj = obj.GetComponent<PhysicObject>();
		if(physicObj != null)
		{
			float z = base.transform.position.z - GlobalGameObjects.WorldConstraints.worldMin.y;
			// z is the tree's depth above the world's minimum y. Below 3 the push runs linearly
			// from -1.5 to -2 (z=1.5 gives -1.75); from 3 up it is random in -3.5..-2.
			z = z < 3f ? -1.5f - 0.5f * z / 3f : UnityEngine.Random.Range(-3.5f, -2f);
			
			// map x force range to given number of harvests, starting with -x and ending with +x force
			float xstep = (randomSpawnForceMax.x - randomSpawnForceMin.x) / fruit.GetMaxAmount();
			// Uses the count after this harvest. Example: min -2, max 2, maxAmount 4 gives xstep
			// 1, and the first harvest (count 1) draws x from -1 to 0.
			float xmin = randomSpawnForceMin.x + fruit.GetNumHarvests() * xstep;
			float xmax = xmin + xstep;
			
			float x = UnityEngine.Random.Range(xmin, xmax);
			float y = UnityEngine.Random.Range(randomSpawnForceMin.y, randomSpawnForceMax.y);
			float zz = UnityEngine.Random.Range(randomSpawnForceMin.z, randomSpawnForceMax.z);
			// The spawned item's x offset from the tree trunk is added to the push, so items that
			// appear to one side are pushed further out that way.
			physicObj.AddForce(new Vector3(obj.transform.position.x - base.transform.position.x + x, y, z + zz));
		}
		else
		{
			// A fruit from the pool that has the component was started by the pool already.
			if (obj.GetComponent<JumpOutOfEmitter>() == null)
				obj.AddComponent<JumpOutOfEmitter>().OnActivated();
		}

		Consumable consumable = obj.GetComponent<Consumable>();
		if(consumable != null)
			consumable.consumeValue = consumable.maxConsumeValue;

		TossableItem item = obj.GetComponent<TossableItem>();
		
		if(item != null)
		{
			switch(item.itemType)
			{
			case ItemEnum.ItemApple:
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePickApples>(1, true, ItemEnum.PlaceHolder, base.transform.position + new Vector3(0, 1, 0));
				break;
			}
		}
	}

	public void OnLoad(List<System.Type> attributes)
	{
		mLoadedFromSavegame = true;
		StartCoroutine(InitOnLoadDelayed());
	}
	
	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}
	
	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// A cleanup call harvests nothing.
		if(!justCleanUp)
			OnTapped(screenPosition);
		return false;
	}
	
	public int GetPriority()
	{
		return 0;
	}
	
	public bool ReceiveHitEvents()
	{
		return true;
	}
	
	public void OnDeactivated()
	{
		// Returning to the pool resets every fruit to growing and pauses the spawner.
		InitFruits();
	}

	public void OnActivated()
	{}

	public void OnCreated()
	{}

	public int GetPoolPriority()
	{
		return 1;
	}
}
