using UnityEngine;

/// <summary>
/// The sheep stands idle for duration seconds (e.g. while the perfume effect plays), then the
/// state ends. Unless abortableByOtherState is set, only a forced abort ends it early.
/// </summary>
public class StateIdleForSeconds : ISheepState
{
    public float duration = 1.0f;
    public bool abortableByOtherState = true;

    private float mTimer = 0.0f;
    private bool mTimeUp = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        if (abortType == AbortType.kAbortForced)
        {
            return true;
        }
        return abortableByOtherState;
    }

    protected override void BeginState(ISheepState previousState)
    {
        SheepMover mover = GetComponent<SheepMover>();
        if (mover != null)
        {
            mover.StopMovement();
        }

        mTimer = 0.0f;
        mTimeUp = false;
        mHeadAnimationTime = 0f;
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mTimeUp)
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

        UpdateHeadAnimation();

        mTimer += Time.deltaTime;
        if (mTimer >= duration)
        {
            mTimeUp = true;
            mSheepStateMachine.EndState();
        }
    }
}
