/*
 * Base for saveable objects: subclasses give the lookup type, identifier and SafeObject flag; a
 * negative uniqueId means none.
 */
using UnityEngine;

public abstract class SaveGameObject : MonoBehaviour
{
	public enum SaveType : int 
	{
		kPoolObject = 0,
		kManagerObject = 1,
		kItemObject = 2,
		kOther = 3,
	};
	
	public long uniqueId = -1;

	public bool hasUniqueId {
		get {
			return uniqueId >= 0;
		}
	}
	
	public abstract SaveType GetObjectType ();
	
	public abstract string GetObjectIdentifier ();
	
	public abstract bool SafeObject ();
}
