using UnityEngine;

// skipping-aspect: the tutorial that appears after playing with a sheep to make it produce the first happystar
public class TutorialHappyStars : Tutorial
{
    public TutorialHappyStars()
    {
    }

    protected override void Init()
    {
        base.Init();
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
                // Auto collect is turned off so the star waits for a tap under the arrow.
                collectable.autoCollect = false;
            }
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_HAPPY_STARS_01", TutorialElementArrow.Direction.kDown, null, true, 0.35f, false));

            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }

    // skipping-aspect: next tutorial is triggered
    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialShop>(3f);
    }

    // skipping-aspect: we want to highlight the happy star if we skip the previous tutorial
    public override GameObject FindTarget()
    {
        HappyStarInputHandler hsh = GameObject.FindObjectOfType<HappyStarInputHandler>();
        if (hsh != null)
        {
            return hsh.gameObject;
        }
        Debug.LogError("Tutorial can't find a valid target.");
        return null;
    }
}
