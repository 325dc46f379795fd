/*
 * Pool objects use type;variation as identifier, which the loader splits to take a fresh object
 * from ObjectPool; SafeObject returns the save field.
 */
using System.Linq;

using UnityEngine;

public abstract class SaveGameObjectPool : SaveGameObject
{
	public ObjectPool.ObjectType type;
	public int variation;
	public bool save;
	
	bool mIsInitialized = false;
	public bool isInitialized => mIsInitialized;
	
	public override SaveType GetObjectType ()
	{
		return SaveType.kPoolObject;
	}

	public override string GetObjectIdentifier ()
	{
		return string.Format ("{0};{1}", type, variation);
	}
	
	public override bool SafeObject ()
	{
		return save;
	}

	public void SetInitialized()
	{
		mIsInitialized = true;
	}
	
	public static GameObject GetGameObjectByUniqueId(long id)
	{
		// Scans all live pool objects that have an id and returns the first match, or null.
		SaveGameObjectPool[] objects = FindObjectsOfType<SaveGameObjectPool>().Where(x => x.hasUniqueId).ToArray();
		for(int i=0; i<objects.Length; ++i)
		{
			if(objects[i].uniqueId == id)
			{
				return objects[i].gameObject;
			}
		}
		return null;
	}
}
