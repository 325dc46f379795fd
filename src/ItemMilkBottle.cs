/*
 * Gives a sheep a milk bottle for water, adult or baby, once it is bought or given free.
 * ActivateItem checks for a SheepInputHandler, then runs UseItem through HandleSleepingSheep,
 * either directly or from BuyItem's success callback, which reports 1. UseItem adds waterValue to
 * the sheep's water meter and forces a non-abortable wait for the bottle animation. It plays a
 * baby or adult effect and sound, feeds challenge progress and marks the thirst need as solved.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemMilkBottle : ShopItem {
	public 	float	waterValue;
	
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
		FlockSheep	flockSheep = target.GetComponent<FlockSheep>();
		
		flockSheep.water.value += waterValue;
		
		StateWaitForEndOfAnimation	state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>() as StateWaitForEndOfAnimation;
		state.sourceItem = this.itemIdentifier;
		state.animationToEnd = Animations.FullMilkbottle;
		state.abortableByOtherState = false;
		SheepStateMachine	sheepStateMachine = target.GetComponent<SheepStateMachine>();
		sheepStateMachine.ForceState(state);
		
		// start special effects, an item effect
		ItemEffectController	itemEffectController = target.GetComponent<ItemEffectController>();

		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			itemEffectController.PlayItemEffect("item_milkbottle_baby", new Vector3(0.0f, 0.0f, 0.05f));
			// The baby sound goes straight to MasterAudio, while the adult branch uses
			// Helper.PlaySoundWhenUnpaused.
			MasterAudio.PlaySound3DAtVector3AndForget("ShopItemMilkBottleBaby", target.transform.position);
			
			// Babies also advance ChallengeBabyMilk, so feeding a baby gives progress to two
			// challenges: this one and ChallengeSheepDrink below.
			GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeBabyMilk),1,true,ItemEnum.PlaceHolder,(target.transform.position+Checkmark.OFFSET_SHEEP));
		}
		else
		{
			itemEffectController.PlayItemEffect("item_milkbottle_man", new Vector3(0.0f, 0.0f, 0.05f));
			Helper.PlaySoundWhenUnpaused(target, "ShopItemMilkBottle", target.transform.position);
		}
		
		// challenge
		GlobalGameObjects.ChallengeController.OnChallengeProgress(typeof(ChallengeSheepDrink),1,true,ItemEnum.PlaceHolder,(target.transform.position+Checkmark.OFFSET_SHEEP));

		// resolve the "I-am-thirsty" need
		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
		if (sheepNeedHandler != null)
		{
			sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kMilk);
		}
	}
	
	/// <summary>
	/// Highlights both adult and baby sheep as valid targets.
	/// </summary>
	public override int GetHighlightBitMask()
	{
		return	HighlightProperties.HIGHLIGHT_SHEEP_ADULT|HighlightProperties.HIGHLIGHT_SHEEP_BABY;
	}
}
