using UnityEngine;

/// <summary>
/// The sheep stands and plays head animations by its needs and mood until something else
/// happens; it never ends by itself.
/// </summary>
public class StateIdle : ISheepState
{
    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
        mHeadAnimationTime = 0f;
    }

    protected override void EndState(ISheepState nextState)
    {
        // Idling has no goal: being replaced is its normal end.
        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    void Update()
    {
        if (!HasEnded())
        {
            UpdateHeadAnimation();
        }
    }
}
