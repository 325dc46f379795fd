using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Itemscript of the "hot water bottle" item
/// </summary>

public class ItemHotWaterBottle : ShopItemSheep
{
	/// <summary>
	/// Heat added to the sheep per use; no clamp is applied here, so the sheep's heat handler must
	/// bound it.
	/// </summary>
	public float	heatValue;
	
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
		// Stays true when the target itself freezes, or when no sheep in the flock freezes; false
		// only when a healthy sheep is warmed while another one freezes.
		bool have_cold_sheep = true;
		
		FlockSheep flockSheep = target.GetComponent<FlockSheep>();
		
		if (!flockSheep.heat.isFreezing) // if "target" is not freezing
		{
			List<FlockSheep> sheepList;
			sheepList = GlobalGameObjects.FlockManager.mSheeps;
			for (int i = 0; i < sheepList.Count; i++)
			{
				if (sheepList[i].heat.isFreezing) 
				{
					have_cold_sheep = false;
					break;
				}
			}
		}
		
		// The challenge counts a warm-up only when the bottle did not go to a warm sheep while a
		// freezing one was waiting.
		if (have_cold_sheep)
		{
			// Heats Up a Freezing Sheep
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeUseHotWaterBottle>(
				1,true,ItemEnum.PlaceHolder,(target.transform.position));
		}		
		
		flockSheep.heat.value += heatValue; // adds value to sheep's "heat"
			
		// The forced state is not abortable, so the drinking animation always plays out before the
		// sheep takes another state.
		StateWaitForEndOfAnimation	state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>() as StateWaitForEndOfAnimation;
		state.sourceItem = this.itemIdentifier;
		state.animationToEnd = Animations.FullWaterbottle; // give sheep the "drinkingWaterbottle" animation
		state.abortableByOtherState = false;
		SheepStateMachine sheepStateMachine = target.GetComponent<SheepStateMachine>();
		sheepStateMachine.ForceState(state);// Force this animation

		// start special effects, an item effect
		ItemEffectController spriteItemEffectController = target.GetComponent<ItemEffectController>();

		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			spriteItemEffectController.PlayItemEffect("item_waterbottle_baby", new Vector3(0.0f, 0.0f, 0.00005f));
		}
		else
		{
			float breastOffsetZ = 0.5f;
			WoolSizeController woolSizeController = target.GetComponent<WoolSizeController>();
			if (woolSizeController != null)
			{	
				// get breast offset in Z via woolSize range (0~5)
				int woolSizeValue = (int)woolSizeController.GetWoolSize();
				int woolSizeRange = 5;
				breastOffsetZ = (float)( (float)woolSizeValue/(float)woolSizeRange );
			}
			
			// With breastOffsetZ 0.6 the bottle sits at about (0.078, 0.09, 0.0292), further out
			// for woollier sheep.
			Vector3 position = Vector3.Lerp(new Vector3(0.0f, 0.0f, 0.01f), new Vector3(0.13f, 0.15f, 0.042f), breastOffsetZ); // put the bottle on sheep's chest according to sheep's wool size
			
			spriteItemEffectController.PlayItemEffect("item_waterbottle_man", position);
		}
		
		Helper.PlaySoundWhenUnpaused(target, "ShopItemHotWaterBottle", target.transform.position);
		
		// resolve the "I-am-cold" need
		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
		if (sheepNeedHandler != null)
		{
			sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kHotWaterBottle);
		}
	}
}
