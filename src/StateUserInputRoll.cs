using UnityEngine;

/// <summary>
/// The user pulls the sheep's tail like a sling: the tail follows the pull up to the maximum drag
/// length; the pull value (the opposite of the tail's offset) becomes the roll force when the tail
/// is let go (PullTail). Pulled much further, the sheep is picked up instead.
/// </summary>
public class StateUserInputRoll : ISheepState
{
    private const float MAX_DRAG_LENGTH = 1.8f;
    private const float RELEASE_FACTOR = 1.5f;

    public Transform tail;
    public bool isSnappingBack = false;

    private Vector3 mTailStart;
    private Vector3 mTailOffset = Vector3.zero;
    private Vector3 mRequestedOffset = Vector3.zero;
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
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
        if (tail != null)
        {
            mTailStart = tail.localPosition;
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (tail != null)
        {
            tail.localPosition = mTailStart;
        }

        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    public float GetMaxDragLength()
    {
        return MAX_DRAG_LENGTH;
    }

    /// <summary>
    /// The force of the sling: opposite to where the tail is pulled.
    /// </summary>
    public Vector3 GetPullValue()
    {
        return -mTailOffset;
    }

    /// <summary>
    /// Moves the tail to where it is pulled, limited to the maximum drag length; returns the offset
    /// (world units from its rest place) that was applied. A touch or mouse pull (PullTail) gives
    /// the world point, the pointer less the tail's offset from the sheep, so the offset is measured
    /// from the sheep; a gamepad's pull gives the offset itself.
    /// </summary>
    public Vector3 SetTailPosition(Vector3 position)
    {
        ModularInputHandler input = GetComponent<ModularInputHandler>();
        Vector3 offset = (input != null && input.GetClaimedControllerInputs().Count == 0) ? position - transform.position : position;
        mRequestedOffset = offset;
        mTailOffset = (offset.magnitude > MAX_DRAG_LENGTH) ? offset.normalized * MAX_DRAG_LENGTH : offset;

        if (tail != null)
        {
            Vector3 scale = transform.localScale;
            Vector3 local = new Vector3(
                (scale.x != 0f) ? mTailOffset.x / scale.x : 0f,
                (scale.y != 0f) ? mTailOffset.y / scale.y : 0f,
                0f);
            tail.localPosition = mTailStart + local;
        }
        return mTailOffset;
    }

    /// <summary>
    /// True when the user pulled far beyond the tail's reach.
    /// </summary>
    public bool ShouldBeReleased()
    {
        return mRequestedOffset.magnitude > MAX_DRAG_LENGTH * RELEASE_FACTOR;
    }
}
