/*
 * Gives a sheep an injection once it is bought or given free. ActivateItem acts only on targets
 * with a SheepInputHandler. It either hands UseItem straight to HandleSleepingSheep or goes
 * through BuyItem, whose success callback does the same and reports 1. UseItem raises the sheep's
 * health and poison values and forces a non-abortable state that waits for the injection
 * animation. It then plays an effect and sound picked for baby or adult, and reports the sick need
 * as solved.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemInjection : ShopItemSheep
{
	public float	healthValue		= 20;
	public float	poisonValue		= 20;
	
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
		// Condition is read before the dose is added: a sheep with health -5 (or any poison below
		// zero) counts as bad and later plays the smiling clip, while one at or above zero on both
		// plays the angry clip.
		bool		badCondition = flockSheep.health.value < 0 || flockSheep.poison.value < 0;
		flockSheep.health.value += healthValue;
		flockSheep.poison.value += poisonValue;
		
		SheepStateMachine	sheepStateMachine = target.GetComponent<SheepStateMachine>();
		StateWaitForEndOfAnimation	state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>() as StateWaitForEndOfAnimation;
		state.sourceItem = this.itemIdentifier;
		AnimationData animationToEnd = badCondition ? Animations.FullInjectionSmile : Animations.FullInjectionAngry;
		state.animationToEnd = animationToEnd;
		state.abortableByOtherState = false;
		sheepStateMachine.ForceState(state);
		
		// start special effects, an item effect
		ItemEffectController itemEffectController = target.GetComponent<ItemEffectController>();
		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			// Baby and adult differ only in effect offset and sound name; both attach the effect
			// to the body wool part.
			itemEffectController.PlayItemEffect("item_injection", new Vector3(0.1f, 0.0f, -0.05f), WoolSizeController.WoolPart.kPartBody);
			Helper.PlaySoundWhenUnpaused(target, "ShopItemInjectionBaby", target.transform.position);
		}
		else
		{
			itemEffectController.PlayItemEffect("item_injection", new Vector3(0.15f, 0.075f, -0.05f), WoolSizeController.WoolPart.kPartBody);
			Helper.PlaySoundWhenUnpaused(target, "ShopItemInjection", target.transform.position);
		}
		
		// resolve the "I-am-sick" need
		SheepNeedHandler sheepNeedHandler = target.GetComponent<SheepNeedHandler>();
		if (sheepNeedHandler != null)
		{
			sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kInjection);
		}
	}
}
