using UnityEngine;

/// <summary>
/// The sheep plays with its target toy: its play need and mood are filled while it plays, and
/// every tap of the user (through SheepToyModule) gives the play a push. It ends when the sheep
/// has played enough or the play time is over.
/// </summary>
public class StateUseToy : ISheepState
{
    protected const float PLAY_DURATION = 8f;
    protected const float PLAY_PER_SECOND = 10f;
    protected const float MOOD_PER_SECOND = 2f;
    protected const float TAP_PLAY_BONUS = 5f;
    protected const float PLAYED_ENOUGH = SheepValue.LIMIT_SATISFIED;

    public Toy target;

    protected float mTimer;
    protected bool mDone = false;
    private SheepToyModule mToyModule;

    protected override void BeginState(ISheepState previousState)
    {
        SheepMover mover = GetComponent<SheepMover>();
        mover.StopMovement();
        if (target != null)
        {
            mover.TurnAround(target.transform.position.x > transform.position.x, true);
        }

        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
        mTimer = PLAY_DURATION;

        mToyModule = GetComponent<SheepToyModule>();
        if (mToyModule != null)
        {
            mToyModule.Activate(this);
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mToyModule != null)
        {
            mToyModule.Deactivate(!mDone);
        }
        if (target != null)
        {
            target.LogAnalyticsEvents(GetType().Name.ToUpper(), !mDone);
        }

        if (mDone)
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

    /// <summary>
    /// A tap while the sheep plays: the play gets a push and lasts longer.
    /// </summary>
    public virtual void Tapped(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (HasEnded())
        {
            return;
        }
        if (target != null)
        {
            target.SetTapState(Toy.TapState.kSuccess);
        }
        mFlockSheep.playValue.value += TAP_PLAY_BONUS;
        mTimer = Mathf.Min(mTimer + 1f, PLAY_DURATION);
    }

    protected virtual void Update()
    {
        if (HasEnded())
        {
            return;
        }

        if (target == null)
        {
            mSheepStateMachine.EndState();
            return;
        }

        UpdateHeadAnimation();
        mFlockSheep.playValue.value += PLAY_PER_SECOND * Time.deltaTime;
        mFlockSheep.mood += MOOD_PER_SECOND * Time.deltaTime;

        mTimer -= Time.deltaTime;
        if (mTimer <= 0f || mFlockSheep.playValue.value >= PLAYED_ENOUGH)
        {
            mDone = true;
            mSheepStateMachine.EndState();
        }
    }
}
