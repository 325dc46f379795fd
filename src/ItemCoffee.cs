/*
 * Coffee shop item for adult sheep. It adds configured energy, water and heat, stops the sheep,
 * and forces a non-abortable state that waits for the full coffee animation. Activation follows
 * the shared free/paid path through HandleSleepingSheep and BuyItem, and babies are ignored
 * silently. Each use reports drink challenge progress, plus morning-coffee progress when the sheep
 * is still in StateWakeUp, and marks a coffee need as solved.
 */
using UnityEngine;

public class ItemCoffee : ShopItemSheep
{
    /// <summary>
    /// Added to energy, water and heat on each use; a value of 0 leaves that stat unchanged.
    /// </summary>
    public float caffeinValue = 0f;
    public float waterValue = 0f;
    public float heatValue = 0f;

    public override int GetHighlightBitMask()
    {
        // Only adult sheep are highlighted, matching the baby check in ActivateItem.
        return (HighlightProperties.HIGHLIGHT_SHEEP_ADULT) ;
    }

    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler sheep = target.GetComponent<SheepInputHandler>();
        // Unlike ItemAlpecin, a baby target is skipped with no message and no purchase.
        if (sheep != null && !target.GetComponent<BaseAnimationController>().isBaby)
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
        // Values are added with no clamping in this method.
        sheep.energy.value += caffeinValue;
        sheep.water.value += waterValue;
        sheep.heat.value += heatValue;

        SheepMover mover = target.GetComponent<SheepMover>();
        mover.StopMovement();

        StateWaitForEndOfAnimation state = target.gameObject.AddComponent<StateWaitForEndOfAnimation>();
        state.sourceItem = itemIdentifier;
        state.animationToEnd = Animations.FullCoffee;
        // Set false so other states cannot cut the coffee animation short once it is forced below.
        state.abortableByOtherState = false;

        SheepStateMachine machine = target.GetComponent<SheepStateMachine>();
        ISheepState currentState = machine.GetCurrentState();
        // Reads the sheep's state before ForceState below switches it. Only a sheep currently in
        // StateWakeUp counts toward ChallengeMorningCoffee.
        if (currentState != null && currentState is StateWakeUp)
        {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeMorningCoffee>( 1,true, ItemEnum.PlaceHolder,target.transform.position + Checkmark.OFFSET_SHEEP );
        }
        machine.ForceState(state);

        ItemEffectController itemEffect = target.GetComponent<ItemEffectController>();
        itemEffect.PlayItemEffect("item_coffee", new Vector3(0.0f, 0.0f, 0.009f));

        GlobalGameObjects.ChallengeController.OnChallengeProgress( typeof(ChallengeSheepDrink), 1,true, ItemEnum.PlaceHolder,target.transform.position + Checkmark.OFFSET_SHEEP );

        Helper.PlaySoundWhenUnpaused( target, "ShopItemCoffee", target.transform.position );

        SheepNeedHandler needHandler = target.GetComponent<SheepNeedHandler>();
        // The need handler is optional; sheep without one still get the stats and the animation.
        if (needHandler != null)
        {
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kCoffee);
        }
    }
}
