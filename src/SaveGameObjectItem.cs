/*
 * Saved as kItemObject and found on load by name under ShopItemHolder; SafeObject always returns
 * true.
 */
using UnityEngine;

public class SaveGameObjectItem : SaveGameObject
{
	public override SaveType GetObjectType ()
	{
		return SaveType.kItemObject;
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
