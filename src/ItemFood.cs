/*
 * Food shop item: raises a sheep's food stat by foodValue and forces a non-abortable eating
 * animation state. It plays an effect chosen by the sheep's age and reports eating challenge
 * progress. Apple, banana and blackberry also mark the matching sheep need as solved. Activation
 * uses the shared free/paid path through HandleSleepingSheep and BuyItem, for babies and adults
 * alike.
 */
using UnityEngine;

public class ItemFood : ShopItemSheep
{
    /// <summary>
    /// Added to the food stat on each use.
    /// </summary>
    public float foodValue = 0f;
    /// <summary>
    /// Effect names per age; an empty string means no effect is played for that age.
    /// </summary>
    public string fxAnimationAdult = string.Empty;

    public string fxAnimationBaby = string.Empty;

    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler sheep = target.GetComponent<SheepInputHandler>();
        if( sheep != null )
        {
            if (isForFree)
            {
                HandleSleepingSheep(target, new StateWakeUp.WokeUp(UseItem));
            }
            else
            {
                BuyItem(() =>
                    {
                        HandleSleepingSheep(target, new StateWakeUp.WokeUp(UseItem));

                        return 1;
                    }, null, isForFree, target.gameObject);
            }
        }
    }

    void UseItem(InputHandler target)
    {
        FlockSheep sheep = target.GetComponent<FlockSheep>();
        sheep.food.value += foodValue;

        SheepMover mover = target.GetComponent<SheepMover>();
        mover.StopMovement();

        StateWaitForEndOfAnimation state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
        state.sourceItem = itemIdentifier;
        state.animationToEnd = Animations.FullEatingHeadUp;
        state.abortableByOtherState = false;

        SheepStateMachine machine = target.GetComponent<SheepStateMachine>();
        machine.ForceState(state);

        BaseAnimationController animControl = target.GetComponent<BaseAnimationController>();

        // The age picks the branch before the name is checked. A baby with an empty
        // fxAnimationBaby gets no effect, even if fxAnimationAdult is set.
        if (animControl.isBaby && !string.IsNullOrEmpty(fxAnimationBaby))
        {
            ItemEffectController itemEffect = target.GetComponent<ItemEffectController>();
            itemEffect.PlayItemEffect(fxAnimationBaby, new Vector3(0.0f, 0.0f, 0.05f));
        }
        else if (!animControl.isBaby && !string.IsNullOrEmpty(fxAnimationAdult))
        {
            ItemEffectController itemEffect = target.GetComponent<ItemEffectController>();
            itemEffect.PlayItemEffect(fxAnimationAdult, new Vector3(0.0f, 0.0f, 0.05f));
        }

        // The checkmark offset here is one unit straight up, not Checkmark.OFFSET_SHEEP as in the
        // coffee item.
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepEat>( 1,true, ItemEnum.PlaceHolder,target.transform.position + new Vector3(0f, 1f, 0) );

        SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
        if( needHandler != null )
        {
            // Only these three identifiers map to a need solution. Any other food item changes
            // stats but calls OnNeedSolved for nothing.
            switch( itemIdentifier )
            {
                case ItemEnum.ItemApple:
                    needHandler.OnNeedSolved( SheepNeedSolution.Solution.kApple );
                    break;
                case ItemEnum.ItemBanana:
                    needHandler.OnNeedSolved( SheepNeedSolution.Solution.kBanana );
                    break;
                case ItemEnum.ItemBlackberry:
                    needHandler.OnNeedSolved( SheepNeedSolution.Solution.kBlackberry );
                    break;
            }
        }
    }
}
