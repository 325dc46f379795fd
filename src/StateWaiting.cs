using UnityEngine;

/// <summary>
/// The sheep waits (idling) until SetSuccessful is called, e.g. by an interaction partner that
/// has arrived, or a hidden lamb until its birth shows it. Without acceptInputs the user cannot
/// pick the sheep up meanwhile.
/// </summary>
public class StateWaiting : ISheepState
{
    public bool acceptInputs = true;

    private bool mSuccessful = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        if (abortType == AbortType.kAbortByInput)
        {
            return acceptInputs;
        }
        return true;
    }

    public override bool AllowThoughtBubble()
    {
        return acceptInputs;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
        mHeadAnimationTime = 0f;
    }

    /// <summary>
    /// Ends the wait as a success.
    /// </summary>
    public void SetSuccessful()
    {
        if (HasEnded())
        {
            return;
        }
        mSuccessful = true;
        mSheepStateMachine.EndState();
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mSuccessful)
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
        if (!HasEnded())
        {
            UpdateHeadAnimation();
        }
    }
}
