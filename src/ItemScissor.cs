/*
 * Shears an adult sheep's wool. ActivateItem turns away targets without a SheepInputHandler, baby
 * sheep and sheep with no wool, all before any purchase. UseItem ends the wool tutorial, forces
 * the shearing state and plays the scissor sound.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemScissor : ShopItemSheep {
	public override int GetHighlightBitMask()
	{
		// Highlights only sheep that have hair.
		return	HighlightProperties.HIGHLIGHT_SHEEP_WITH_HAIR;
	}

	public override void ActivateItem(InputHandler target,bool isForFree=false)
	{
		SheepInputHandler sheepInputHandler = target.GetComponent<SheepInputHandler>();

		if (sheepInputHandler != null && target.GetComponent<BaseAnimationController>().isBaby == false)
		{
			WoolSizeController woolSizeController = target.GetComponent<WoolSizeController>();
			
			// Sheep that are already bare are rejected here, so no purchase is attempted.
			if(woolSizeController.GetWoolSize() == WoolSizeController.WoolSize.kSizeNone)
				return;
			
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
		// Called on every use, not only the first.
		TutorialSystem.GetInstance().FinishTutorial<TutorialWool>();

		SheepStateMachine	sheepStateMachine = target.GetComponent<SheepStateMachine>();
		StateShearWool	state = target.gameObject.AddComponent<StateShearWool>();
		sheepStateMachine.ForceState(state);

		MasterAudio.PlaySound3DAtVector3AndForget("ShopItemScissors", target.transform.position);
	}
}
