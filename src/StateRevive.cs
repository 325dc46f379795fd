using UnityEngine;

/// <summary>
/// A revived sheep hangs in the resurrection beam over its tombstone (groundPosition) until the
/// revival is over (StopState); then it drops to the ground.
/// </summary>
public class StateRevive : ISheepState
{
    private const float HOVER_HEIGHT = 1.0f;

    public Vector3 groundPosition;

    private SheepMover mMover;
    private bool mReleased = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        return mReleased;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    public override bool CanBeFlashed()
    {
        return false;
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
        transform.position = groundPosition + Vector3.up * HOVER_HEIGHT;
        mSheepAnimationController.ForcePlayAnimation(Animations.FullRevive);
    }

    /// <summary>
    /// Ends the revival: the sheep falls out of the beam.
    /// </summary>
    public void StopState()
    {
        if (HasEnded())
        {
            return;
        }
        mReleased = true;
        StateFalling falling = gameObject.AddComponent<StateFalling>();
        falling.force = new Vector3(0f, -1f, 0f);
        mSheepStateMachine.ForceState(falling);
    }

    protected override void EndState(ISheepState nextState)
    {
        mMover.useGravity = true;
        if (mReleased)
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
}
