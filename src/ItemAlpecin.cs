/*
 * Shop item that makes an adult sheep grow wool by starting a PlanController plan in
 * StateGrowWool. Baby sheep are turned away with a message. Otherwise it uses the same free/paid
 * pattern as the other sheep items: HandleSleepingSheep runs directly, or inside the BuyItem
 * callback.
 */
using UnityEngine;

public class ItemAlpecin : ShopItemSheep
{
    public override void ActivateItem(InputHandler target, bool isForFree = false)
    {
        SheepInputHandler sheep = target.GetComponent<SheepInputHandler>();
        if (sheep != null)
        {
            // The baby check runs before BuyItem, so a baby target gets no effect and starts no
            // purchase. This holds even when the item is given for free.
            if (target.GetComponent<BaseAnimationController>().isBaby)
            {
                MessageSystem.ShowMessage<TextOnlyMessage>("increase wool");
                return;
            }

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
        PlanController planner = target.GetComponent<PlanController>();
        planner.StartNewPlanWithState(typeof(StateGrowWool));
    }
}
