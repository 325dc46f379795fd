using UnityEngine;

/// <summary>
/// The sheep turns to the other side and succeeds when the turn is done.
/// </summary>
public class StateTurnAround : ISheepState
{
    private SheepMover mMover;
    private bool mTurned = false;

    protected override void BeginState(ISheepState previousState)
    {
        mMover = GetComponent<SheepMover>();
        mSheepAnimationController.PlayAnimation(Animations.FullTurnAround);
        // A negative scale faces +X, so the sheep turns to +X when it faces -X now.
        mMover.TurnAround(transform.localScale.x > 0f, false);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mMover != null && mMover.IsTurning())
        {
            mMover.StopTurn();
        }

        if (mTurned)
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
        if (!HasEnded() && !mMover.IsTurning())
        {
            mTurned = true;
            mSheepStateMachine.EndState();
        }
    }
}
