/*
 * Guides the player with an arrow, a speech bubble and a board. The board's callback unlocks
 * TutorialFirstHappyStar and calls forceHappyStar on the target's PlanController, and skipping
 * runs the same callback, so the next tutorial becomes reachable either way. The tutorial can be
 * solved while highlighted, is never solved by the queue ending, and shows no checkmark.
 */
using UnityEngine;

public class TutorialDisrupt : Tutorial
{
    public TutorialDisrupt()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_DISRUPT";
            hintType = HintType.kHintSpecific;
            canBeSolvedDuringHighlight = true;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_DISRUPT_01"));

            TutorialElement boardElem = new TutorialElementBoard(this, "T_TUTORIAL_DISRUPT_02", "tut_happystar", 0);
            boardElem.SetCallback(ForceHappyStar);
            mTutorialElements.Enqueue(boardElem);

            return true;
        }

        return false;
    }

    public override void OnSkip()
    {
        base.OnSkip();
        ForceHappyStar();
    }

    void ForceHappyStar()
    {
        // we need to manually unlock the 1st happystar tutorial, otherwise it won't be enqueued correctly
        TutorialSystem.GetInstance().UnlockTutorial<TutorialFirstHappyStar>();

        // On skip the target may be gone, and it need not carry a PlanController.
        if (mTarget != null)
        {
            PlanController planc = mTarget.GetComponent<PlanController>();

            if (planc != null)
            {
                planc.forceHappyStar();
            }
        }
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }
}
