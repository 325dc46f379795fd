/*
 * Sprays perfume on an adult sheep to raise its love value. ActivateItem rejects targets without a
 * SheepInputHandler and baby sheep before any purchase. It then runs UseItem through
 * HandleSleepingSheep, directly when free or from BuyItem's success callback. UseItem adds
 * loveValue and forces the sheep into a fixed-length idle state while the perfume effect and sound
 * play.
 */
using UnityEngine;

public class ItemPerfume : ShopItemSheep {
	public	float	loveValue;
	
	public override int GetHighlightBitMask()
	{
		// Only adults are highlighted, matching the baby check in ActivateItem.
		return	HighlightProperties.HIGHLIGHT_SHEEP_ADULT;
	}
	
	public override void ActivateItem(InputHandler target,bool isForFree=false)
	{
		SheepInputHandler	sheepInputHandler = target.GetComponent<SheepInputHandler>();
		
		if (sheepInputHandler != null && target.GetComponent<BaseAnimationController>().isBaby == false)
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
		
		flockSheep.love.value += loveValue;
	
		// A timed idle of 5.5 seconds is used here rather than waiting for an animation to end,
		// and it cannot be cut short by another state.
		StateIdleForSeconds	state = target.gameObject.AddComponent<StateIdleForSeconds>() as StateIdleForSeconds;
		state.duration = 5.5f;
		state.abortableByOtherState = false;
		SheepStateMachine	sheepStateMachine = target.GetComponent<SheepStateMachine>();
		sheepStateMachine.ForceState(state);
		
		// start special effects, an item effect
		ItemEffectController spriteItemEffectController = target.GetComponent<ItemEffectController>();
		spriteItemEffectController.PlayItemEffect("item_perfume 1", new Vector3(0.7f, 0.9f, -0.05f), WoolSizeController.WoolPart.kPartBody);
		Helper.PlaySoundWhenUnpaused(target, "ShopItemPerfume", target.transform.position);
	}
}
