/// <summary>
/// Introduces the shop chest: the shop is enabled, an arrow points at the chest, a board follows,
/// and the cloud target amount drops to 15. ItemBuySheep is unlocked when the queue ends or on
/// skip, and solving queues TutorialLevelUp.
/// </summary>
public class TutorialShop : Tutorial
{
    public TutorialShop()
    {
    }

    protected override void Init()
    {
        base.Init();
        // Added in Init, so it is in place before the queue end or OnSkip unlocks the items.
        mTutorialItems.Add( ItemEnum.ItemBuySheep );
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            GlobalGameObjects.ShopHud.EnableShop();

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_SHOP_01", TutorialElementArrow.Direction.kDownLeft, mTarget, true, 0.2f, true, true));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_SHOP_02", "new_sheep", 3));

            Cloud.CloudDensityController cloudCtrl = GlobalGameObjects.CloudDensityController;
            if (cloudCtrl != null)
            {
                cloudCtrl.cloudTargetAmount = 15;
            }

            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialLevelUp>(3f);
    }
    
    public override UnityEngine.GameObject FindTarget()
    {
        return GlobalGameObjects.ShopHud.GetChest();
    }

    public override void OnSkip()
    {
        base.OnSkip();
        // A skipped run still leaves the shop enabled.
        GlobalGameObjects.ShopHud.EnableShop();
    }
}
