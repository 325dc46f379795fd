/*
 * Makes a baby sheep grow up. ActivateItem checks only for a SheepInputHandler before running
 * UseItem through HandleSleepingSheep or BuyItem. UseItem then ignores targets with no FlockSheep
 * or that are already adult.
 */
using UnityEngine;

public class ItemPuberty : ShopItemSheep {
	
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler	sheepInputHandler = target.GetComponent<SheepInputHandler>();
		
		if (sheepInputHandler != null)
		{
			if (isForFree)
			{
				HandleSleepingSheep(target, UseItem);				
			}
			else
			{
				BuyItem
				(
					// Activation - success callback
					() =>
					{
						HandleSleepingSheep(target, UseItem);
						
						return 1;
					},
					// Activation - failure callback
					null,
					isForFree,
					target.gameObject
				);
			}
		}		
	}

	void UseItem(InputHandler target)
	{
		FlockSheep		sheep = target.GetComponent<FlockSheep>();
	
		if (sheep == null)
			return;
		
		// The baby check sits here, after the purchase path, so an adult target still goes through
		// BuyItem.
		if (!sheep.IsBaby())
			return;
		
		sheep.GrowUp();
	}
}
