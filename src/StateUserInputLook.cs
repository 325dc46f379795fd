using UnityEngine;

/// <summary>
/// The user holds the sheep near the ground: it stops whatever it did and looks at the user. The
/// input handler ends it (tap, drop, throw).
/// </summary>
public class StateUserInputLook : ISheepState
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

    protected override void BeginState(ISheepState previousState)
    {
        mMover = GetComponent<SheepMover>();
        mMover.StopMovement();
        mMover.useGravity = false;
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
        mSheepAnimationController.PlayHeadAnimation(mSheepAnimationController.isBaby ? Animations.BabyHeadBahShort : Animations.HeadWatchingAround);
    }

    protected override void EndState(ISheepState nextState)
    {
        mMover.useGravity = true;
        // Being let go is the end of being held.
        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }
}
