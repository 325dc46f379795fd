/*
 * Changes a sheep's sex. ActivateItem checks for a SheepInputHandler and runs UseItem through
 * HandleSleepingSheep, directly or from BuyItem's success callback. UseItem adds a sex-change
 * state to the sheep and forces the state machine into it.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemSexChange : ShopItemSheep {
	public override void ActivateItem(InputHandler target,bool isForFree=false)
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
				BuyItem(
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
	
	//-----
	
	void UseItem(InputHandler target)
	{
		SheepStateMachine	sheepStateMachine = target.GetComponent<SheepStateMachine>();
		// All of the change itself is left to this state; the item sets no fields on it.
		StateSexChange	state = target.gameObject.AddComponent<StateSexChange>() as StateSexChange;
			
		sheepStateMachine.ForceState(state);
	}
}
