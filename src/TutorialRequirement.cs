/*
 * Holds the items that stay locked as tutorial items. GetRequirement fills a static list on its
 * first call and returns a requirement only for items in that list. Because IsFulfilled always
 * returns false, such an item never counts as unlocked through this requirement.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fake requirement to lock items the user had to wait for in the tutorial.
/// </summary>
public class TutorialRequirement : Requirement
{
	private static List<ItemEnum> mTutorialItems = null;
    public static TutorialRequirement GetRequirement(ItemEnum itemIdentifier)
    {
		// The list is filled only on the first call; later calls reuse it.
		if (mTutorialItems == null)
		{
			mTutorialItems = new List<ItemEnum>();
			
			mTutorialItems.Add(ItemEnum.ItemBuySheep);
			mTutorialItems.Add(ItemEnum.ItemScissors);
			mTutorialItems.Add(ItemEnum.ItemFlowerSeedling);
			mTutorialItems.Add(ItemEnum.ItemHerbSeedling);
			
			mTutorialItems.Add(ItemEnum.ItemCampFire);
			mTutorialItems.Add(ItemEnum.ItemHatBasecap);
			mTutorialItems.Add(ItemEnum.ItemHatFemale05);
			mTutorialItems.Add(ItemEnum.ItemHotWaterBottle);
		}

		// A linear search that returns a new instance for any item in the list and null for all
		// others.
		for (int i = 0; i < mTutorialItems.Count; ++i)
		{
			if (mTutorialItems[i] == itemIdentifier)
			{
				return new TutorialRequirement();
			}
		}
		
		return null;
    }
	
    /// <summary>
    /// Always false, so the tutorial message from GetUnlockMessage is the one shown.
    /// </summary>
    public override bool IsFulfilled()
    {
        return false;
    }
	
    public override string GetUnlockMessage()
    {
		string result = galrerel.Language.Get("T_ITEM_UNLOCK_BY_TUTORIAL");
        return result;
	}
}
