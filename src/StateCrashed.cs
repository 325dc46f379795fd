/*
 * Crash reaction of a sheep. On start it stops moving, forces the crash animation and loses mood
 * at once. Update counts the animation's length down and then ends the state. EndState reports
 * success only if that timer ran out, and failure if the state was cut short.
 */
using UnityEngine;

/// <summary>
/// The sheep was knocked over by a thrown or rolling sheep: it plays the crash, loses some mood
/// and gets up again.
/// </summary>
public class StateCrashed : ISheepState
{
    /// <summary>
    /// The mood is taken once in BeginState, so it is lost even if the crash is aborted later.
    /// </summary>
    private const float MOOD_LOSS = 5f;

    private float mTimer;

    /// <summary>
    /// Only an abort by another state is refused. Any other abort type ends the crash early, and
    /// EndState then reports failure.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        return abortType != AbortType.kAbortByState;
    }

    /// <summary>
    /// A sheep that is already crashed cannot be crashed again.
    /// </summary>
    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        GetComponent<SheepMover>().StopMovement();
        mSheepAnimationController.ForcePlayAnimation(Animations.FullCrashed);
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullCrashed);
        mFlockSheep.mood -= MOOD_LOSS;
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
