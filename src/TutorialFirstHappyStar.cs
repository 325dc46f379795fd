/*
 * Points at a happy star with a single arrow, stops as solved when that arrow is passed, and then
 * queues TutorialPlay. It starts locked, so it runs only after something unlocks it, as
 * TutorialDisrupt does.
 */
using UnityEngine;

// skipping-aspect: the first happystar (after disrupt) for the tutorial
public class TutorialFirstHappyStar : Tutorial
{
    public TutorialFirstHappyStar()
    {
    }

    protected override void Init()
    {
        base.Init();
        // Assigned after base.Init, which sets Available, so the tutorial is locked again after
        // Reset too.
        mState = TutorialState.kStateLocked;
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_HAPPY_STARS";
            hintType = HintType.kHintHappystar;
            CollectableInputHandler collectable = mTarget.GetComponent<CollectableInputHandler>();
            if (collectable != null)
            {
                collectable.autoCollect = false;
            }

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_HAPPY_STARS_01", TutorialElementArrow.Direction.kDown, null, true, 0.35f, false));

            // With a single arrow queued, the next ShowNextElement call empties the queue and
            // stops the tutorial as solved.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }

    // skipping-aspect: next tutorial is triggered
    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPlay>(3f);
    }

    // skipping-aspect: we want to highlight the happy star if we skip the previous tutorial
    public override GameObject FindTarget()
    {
        HappyStarInputHandler hsh = GameObject.FindObjectOfType<HappyStarInputHandler>();
        if (hsh != null)
        {
            return hsh.gameObject;
        }
        // Logs an error and returns null when no HappyStarInputHandler exists in the scene.
        Debug.LogError("Tutorial can't find a valid target.");
        return null;
    }
}
