/*
 * Talking state. The sheep stops, plays an idle body animation and a talking head animation, then
 * checks each frame for its SheepSpeechbubbleModule. Once that module is missing or disabled, the
 * talk counts as finished and ends with success. An abort before then reports failure.
 */
using UnityEngine;

/// <summary>
/// The sheep talks while a speech bubble of it is open; it ends when the bubble's input module
/// (SheepSpeechbubbleModule) is gone.
/// </summary>
public class StateTutorialTalk : ISheepState
{
    private bool mFinished = false;

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    public override bool CanBeAborted(AbortType abortType)
    {
        // Only forced aborts and shop item aborts can end the talk; every other abort type is
        // refused.
        return abortType == AbortType.kAbortForced || abortType == AbortType.kAbortByShopItem;
    }

    protected override void BeginState(ISheepState previousState)
    {
        GetComponent<SheepMover>().StopMovement();
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
        mSheepAnimationController.PlayHeadAnimation(Animations.HeadTalk);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mFinished)
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else if (OnStateFailed != null)
        {
            OnStateFailed();
        }
    }

    void Update()
    {
        if (HasEnded())
        {
            return;
        }

        SheepSpeechbubbleModule module = GetComponent<SheepSpeechbubbleModule>();
        // A disabled module counts the same as a removed one, so the bubble can end the talk
        // without destroying its component.
        if (module == null || !module.enabled)
        {
            mFinished = true;
            mSheepStateMachine.EndState();
        }
    }
}
