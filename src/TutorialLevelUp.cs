/*
 * Walks through an arrow and two speech bubbles, the last of which closes the shop through its
 * callback, and stops as solved when the queue ends.
 */
using UnityEngine;
public class TutorialLevelUp : Tutorial
{
    public TutorialLevelUp()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            mSolveOnQueueEnd = true;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LEVELUP_01"));

            TutorialElement boardElem = new TutorialElementSpeechBubble(this, "T_TUTORIAL_LEVELUP_02");
            boardElem.SetCallback(CloseShop);
            mTutorialElements.Enqueue(boardElem);

            return true;
        }

        return false;
    }

    void CloseShop()
    {
        GlobalGameObjects.ShopHud.CloseShop();
    }

    public override void OnSolved()
    {
        base.OnSolved();

        Vector3 worldPos = mTarget != null ? mTarget.transform.position : Vector3.zero;

        // Spawns one more experience than the next level still needs, at the target or at the
        // world origin if the target is gone, then queues TutorialLongpressItem with 10f.
        ExpBubbles.Spawn(GlobalGameObjects.PlayerStats.GetExperienceLeftForLevelUp() + 1, worldPos);

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialLongpressItem>(10f);
    }
}
