/*
 * Saved as kOther and found on load by a scene-wide name search; SafeObject always returns true.
 */
using UnityEngine;

public class SaveGameObjectOther : SaveGameObject
{
	public override SaveType GetObjectType ()
	{
		return SaveType.kOther;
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
