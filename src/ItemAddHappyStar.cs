/*
 * Shop item that starts a new plan on a sheep's PlanController, beginning in StateHappyStarGain.
 * Free use passes the effect straight to HandleSleepingSheep. Paid use puts that same call inside
 * the callback handed to BuyItem.
 */
using UnityEngine;

public class ItemAddHappyStar : ShopItemSheep
{
    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler sheep = target.GetComponent<SheepInputHandler>();
        if (sheep != null)
        {
            if (isForFree)
            {
                // UseItem is wrapped in a StateWakeUp.WokeUp delegate instead of being called
                // here, so HandleSleepingSheep decides when the plan starts.
                HandleSleepingSheep(target, new StateWakeUp.WokeUp(UseItem));
            }
            else
            {
                BuyItem(() =>
                    {
                        HandleSleepingSheep(target, new StateWakeUp.WokeUp(UseItem));

                        // Returns 1 like the other sheep items' BuyItem callbacks; only
                        // ItemBuySheep's callback can return 0, when no sheep was spawned.
                        return 1;
                    }, null, isForFree, target.gameObject);
            }
        }
    }

    void UseItem(InputHandler target)
    {
        PlanController planner = target.GetComponent<PlanController>();
        planner.StartNewPlanWithState(typeof(StateHappyStarGain));
    }
}
