/*
 * Repaints a sheep's wool in the chosen color. ActivateItem needs a SheepInputHandler and a
 * BaseAnimationController. It returns early if the wool already has the target color. Otherwise it
 * runs UseItem directly, not through HandleSleepingSheep, either free or from BuyItem's success
 * callback. UseItem forces a color-change state and plays a tinted brush effect. PayForItem adds
 * achievement progress before the normal payment.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemSetColor : ShopItemSheep {
	public	SheepColor	color;

	public override void ActivateItem(InputHandler target,bool isForFree=false)
	{
		SheepInputHandler	sheepInputHandler = target.GetComponent<SheepInputHandler>();
		
		if (sheepInputHandler != null)
		{
			BaseAnimationController	baseAnimationController = target.GetComponent<BaseAnimationController>();
			
			if (baseAnimationController != null)
			{
				// check if target sheep is already color target, if it is, nothing happens
				if (baseAnimationController.GetWoolColor() == CustomColor.GetColor(color))
					return;
		
				if (isForFree)
				{
					UseItem(target);
				}
				else
				{
					BuyItem(
						// Activation - success callback
						() =>
						{
							UseItem(target);
							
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
	}

	//-----

	void UseItem(InputHandler target)
	{
		StateChangeColor	state = target.gameObject.AddComponent<StateChangeColor>();
		state.targetColor = color;
		
		SheepStateMachine	sheepStateMachine = target.GetComponent<SheepStateMachine>();
		sheepStateMachine.ForceState(state);

		// Only this sprite is tinted with the target color when the brush effect plays.
		string[] bodyPartList = new string[]{"fx7_sprite"};

		ItemEffectController	itemEffectController = target.GetComponent<ItemEffectController>();

		Helper.PlaySoundWhenUnpaused(target, "ShopItemPaintbrush", target.transform.position);
		
		if (target.GetComponent<BaseAnimationController>().isBaby)
		{
			itemEffectController.PlayItemEffect("item_brush_baby", new Vector3(0.0f, 0.0f, -0.05f), CustomColor.GetColor(color), bodyPartList);
		}
		else
		{
			itemEffectController.PlayItemEffect("item_brush_man", new Vector3(0.0f, 0.0f, -0.05f), CustomColor.GetColor(color), bodyPartList);
		}
	}

	/// <summary>
	/// Adds the wool paid toward an achievement, capped at the wool currently held: a price of 30
	/// wool while holding 20 counts 20. It reads the stock before base.PayForItem deducts it.
	/// </summary>
	protected override int PayForItem()
	{
		int	woolTotal = 0;

		for (int i = 0; i < itemPrice.Count; ++i)
		{
			if (itemPrice[i].resource == Resource.Wool)
			{
				woolTotal += Mathf.Min(GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool], itemPrice[i].amount);
			}
		}
		
		GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.paintingbynumbers",woolTotal);
		
		return base.PayForItem();
	}
}
