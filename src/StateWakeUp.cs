using UnityEngine;

/// <summary>
/// A sleeping sheep is woken up, e.g. because a shop item is used on it: it gets up, and once
/// it is awake OnWokeUp is called with the sheep's input handler (the item then takes effect),
/// while this state is still the current one. If no callback sets a new state, the state ends.
/// </summary>
public class StateWakeUp : ISheepState
{
    public delegate void WokeUp(InputHandler target);

    private const float WAKE_UP_DURATION = 1.0f;

    public WokeUp OnWokeUp;

    private float mTimer = 0.0f;
    private bool mAwake = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        return abortType == AbortType.kAbortForced;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        SheepMover mover = GetComponent<SheepMover>();
        if (mover != null)
        {
            mover.StopMovement();
        }

        mTimer = 0.0f;
        mAwake = false;
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mAwake)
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

        mTimer += Time.deltaTime;
        if (mTimer < WAKE_UP_DURATION)
        {
            return;
        }

        mAwake = true;

        WokeUp callback = OnWokeUp;
        OnWokeUp = null;
        if (callback != null)
        {
            callback(GetComponent<InputHandler>());
        }

        // The callback may already have replaced this state (and ended it).
        if (!HasEnded() && mSheepStateMachine.GetCurrentState() == this)
        {
            mSheepStateMachine.EndState();
        }
    }
}
