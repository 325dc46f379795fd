/*
 * Keeps one child in `objects` visible at a time, chosen by an index. Animations can step that
 * index or set it directly, and the save system stores it. When the object comes out of the pool,
 * the index is moved to the variant least used by the other pasture objects of the same pool type.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
public class RandomizableObject : MonoBehaviour, IPoolable, ISavegameSerializeable 
{
	public GameObject[] objects;
	
	private int mIndex = 0;
	/// <summary>
	/// A value of -1 means no pending start index. OnLoad uses a non-negative value once and then
	/// sets it back to -1.
	/// </summary>
	[HideInInspector][SerializeField] private int mStartIndex = -1;
	
	[DefaultSaveGameValue] public int startIndex {
		get { return mStartIndex; }
		set {mStartIndex = value; }
	}
	
	[SaveGameValue] public int currentIndex {
		get { return mIndex; }
		set {mIndex = value; }
	}
	
	/// <summary>
	/// Method called from an editor object/animation/etc
	/// </summary>
	public void ActivateNextObject() {
		//deactivate current
		objects[mIndex].SetActive(false);
		// Wraps around at the end: with three objects, index 2 goes back to 0.
		mIndex = mIndex+1 >= objects.Length ? 0 : mIndex+1;
		//activate next
		objects[mIndex].SetActive(true);
	}
	
	/// <summary>
	/// Method called from an editor object/animation/etc
	/// </summary>
	public void ActivateObjectByIndex(int index) {
		if (index < 0 || index >= objects.Length)
			return;
		//deactivate current
		objects[mIndex].SetActive(false);
		mIndex = index;
		objects[mIndex].SetActive(true);
	}
	
	public int GetIndex() {
		return mIndex;
	}
	
	public void OnActivated() {
		Item item = GetComponent<Item>();
		
		if (item != null) {
			List<GameObject> pastureObjects = ObjectPool.GetInstance().GetObjectsInPasture(item.poolType);
			
			if (pastureObjects != null) {
				// Counts how many other pasture instances show each variant. Each index from
				// GetIndex must be below objects.Length to fit this array.
				int[] cache = new int[objects.Length];
				
				for(int i = 0; i < pastureObjects.Count; i++) {
					RandomizableObject r = pastureObjects[i].GetComponent<RandomizableObject>();
			
					if (r != null && r != this)
						cache[r.GetIndex()]++;
				}
				
				List<int> smallestIndexes = new List<int>();
				
				// Collects every index tied for the lowest count. For example, counts [2,0,0]
				// clear out 0, then add 1 and 2, giving [1,2].
				for(int i = 0; i < cache.Length; i++) {
					if (smallestIndexes.Count == 0)
						smallestIndexes.Add(i);
					else {
						int index = cache[smallestIndexes[0]];
						
						if (cache[i] <= index) {
							if (cache[i] < index)
								smallestIndexes.Clear();
							smallestIndexes.Add(i);
						}
					}
				}
				
				// The integer Random.Range excludes its upper bound, so each tied index has an
				// equal chance.
				mIndex = smallestIndexes[UnityEngine.Random.Range(0, smallestIndexes.Count)];
			}
		}
			
		for (int i = 0; i < objects.Length; i++) {
			objects[i].SetActive(i == mIndex);
		}
	}
	
	public void OnDeactivated() {
		mIndex = 0;
	}
	
	public void OnCreated() {}

	public int GetPoolPriority ()
	{
		return 1;
	}
	
	public void OnLoad(List<Type> attributes) {
		// A saved start index takes priority over the restored currentIndex.
		int index = (startIndex >= 0 ?  startIndex : mIndex);
		for (int i = 0; i < objects.Length; i++) {
			objects[i].SetActive(i == index);
		}
		mIndex = index;
		startIndex = -1;
	}
}
