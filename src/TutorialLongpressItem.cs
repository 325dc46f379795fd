/*
 * Teaches long-pressing a shop item. It closes the shop, points at the shop chest, then shows a
 * board whose callback opens the shop again and queues the cloud-merging tutorial.
 */
using UnityEngine;

public class TutorialLongpressItem : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            hintText = "T_HINT_LONGPRESS_ITEM";
            hintType = HintType.kHintSpecific;
            GlobalGameObjects.ShopHud.CloseShop();

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_SHOP_01", TutorialElementArrow.Direction.kDownLeft, mTarget, true, 0.2f, true, true));
            TutorialElementBoard board = new TutorialElementBoard(this, "T_TUTORIAL_ITEM_01", "tut_longpress_item", 3);
            board.SetCallback(OpenShop);
            mTutorialElements.Enqueue(board);
            return true;
        }
        return false;
    }

    private void OpenShop() {
        GlobalGameObjects.ShopHud.OpenShopLater(null);

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialMergeClouds>(3.0f);
    }

    /// <summary>
    /// Queues the same follow-up as the board callback, so the cloud-merging tutorial also follows
    /// when this tutorial is restored through OnLoaded.
    /// </summary>
    public override void OnLoaded() {
        // start next tutorial after this one
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialMergeClouds>(3.0f);
    }

    public override GameObject FindTarget() {
        return GlobalGameObjects.ShopHud.GetChest();
    }
}
