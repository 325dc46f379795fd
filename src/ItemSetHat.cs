/*
 * Puts a hat on a sheep, or removes it when hat is kHatNone. Unlike the other sheep items,
 * ActivateItem requires only a BaseAnimationController. It returns early when the sheep already
 * wears the same hat sprite, and otherwise calls UseItem directly or from BuyItem's success
 * callback. UseItem feeds challenge and achievement progress, sets the sprite and forces a
 * non-abortable hat animation. It plays an optional sound.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemSetHat : ShopItemSheep {
	public  HatSpriteProvider.Hat		hat;
	public	AnimatedSprite.HatType	type;
	public	string					soundName;

	public override void ActivateItem(InputHandler target,bool isForFree=false)
	{
		BaseAnimationController baseAnimationController = target.GetComponent<BaseAnimationController>();

		if (baseAnimationController != null)
		{
			// Only the hat sprite is compared, so the same hat with a different type value also
			// returns here.
			if (baseAnimationController != null && baseAnimationController.GetHatSprite() == hat)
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

	//-----

	void UseItem(InputHandler target)
	{
		BaseAnimationController baseAnimationController = target.GetComponent<BaseAnimationController>();

		// Removing a hat (kHatNone) still plays the animation but gives no challenge or achievement
		// progress.
		if (hat != HatSpriteProvider.Hat.kHatNone)
		{
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeHatRandom>(1,true,ItemEnum.PlaceHolder, (baseAnimationController.transform.position + Checkmark.OFFSET_SHEEP));
		
			GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.baadhatter", 1);
		}
		
		// The sprite is set before the state is forced, so the hat animation plays with the new
		// hat.
		baseAnimationController.SetHatSprite(hat, type);

		SheepStateMachine	sheepStateMachine = target.GetComponent<SheepStateMachine>();
		StateWaitForEndOfAnimation	state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>() as StateWaitForEndOfAnimation;
		state.sourceItem = this.itemIdentifier;
		state.animationToEnd = Animations.FullHat;
		state.abortableByOtherState = false;
		sheepStateMachine.ForceState(state);

		if (!string.IsNullOrEmpty(soundName))
		{
			string savedSoundName = soundName;
			// Plays the variation named by soundName from the "Hats" sound group; an empty
			// soundName plays nothing.
			MasterAudio.PlaySound3DAtVector3("Hats", baseAnimationController.transform.position, 1.0f, null, 0.0f, savedSoundName);
		}
	}

	public override int GetHighlightBitMask()
	{
		// Highlights both adult and baby sheep.
		return	HighlightProperties.HIGHLIGHT_SHEEP_ADULT|HighlightProperties.HIGHLIGHT_SHEEP_BABY;
	}
}
