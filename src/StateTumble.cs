/*
 * Tumble state. It forces the tumble animation, counts its length down in Update and then ends.
 * EndState reports success when the timer ran out and failure when the state was cut short. Unlike
 * the other timed states, it does not stop the SheepMover, and it allows thought bubbles.
 */
using UnityEngine;

/// <summary>
/// A sheep close to death that finds no help tumbles weakly for a while.
/// </summary>
public class StateTumble : ISheepState
{
    private float mTimer;

    public override bool AllowThoughtBubble()
    {
        return true;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.ForcePlayAnimation(Animations.FullTumble);
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullTumble);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mTimer <= 0f)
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
        mTimer -= Time.deltaTime;
        if (mTimer <= 0f)
        {
            mSheepStateMachine.EndState();
        }
    }
}
