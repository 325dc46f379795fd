using UnityEngine;

/// <summary>
/// The user carries the sheep through the air; the input handler moves it and ends the state
/// when it lets go.
/// </summary>
public class StateUserInputMove : ISheepState
{
    private SheepMover mMover;

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    public override bool CanBeAborted(AbortType abortType)
    {
        return abortType != AbortType.kAbortByState;
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mMover = GetComponent<SheepMover>();
        mMover.StopMovement();
        mMover.useGravity = false;
        mSheepAnimationController.PlayAnimation(Animations.BodyCarry);
    }

    protected override void EndState(ISheepState nextState)
    {
        mMover.useGravity = true;
        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }
}
