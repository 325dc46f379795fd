/*
 * Saved as kManagerObject and found on load by name under GlobalManager; SafeObject always returns
 * true.
 */
using UnityEngine;

public class SaveGameObjectManager : SaveGameObject
{
	public override SaveType GetObjectType ()
	{
		return SaveType.kManagerObject;
	}

	public override string GetObjectIdentifier ()
	{
		return name;
	}
	
	public override bool SafeObject ()
	{
		return true;
	}
}
