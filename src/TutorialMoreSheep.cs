/*
 * Points at the shop chest and shows a board about a new sheep, with the sheep purchase item
 * registered as this tutorial's item.
 */
using UnityEngine;

public class TutorialMoreSheep : Tutorial {

    protected override void Init() {
        base.Init();
        mTutorialItems.Add(ItemEnum.ItemBuySheep);
    }

    protected override bool OnStart() {
        if (base.OnStart()) {
            GlobalGameObjects.ShopHud.CloseShop();

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_SHOP_01", TutorialElementArrow.Direction.kDownLeft, mTarget, true, 0.2f, true, true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_SHOP_02", "new_sheep", 0));
            return true;
        }
        return false;
    }

    public override void OnSolved() {
        base.OnSolved();
        // Replaces the state left by base.OnSolved with kStateAvailable, so this tutorial can
        // become available again.
        mState = TutorialState.kStateAvailable;
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.ShopHud.GetChest();
    }
}
