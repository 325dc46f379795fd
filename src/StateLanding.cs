using UnityEngine;

/// <summary>
/// The sheep lands after a fall or roll: it slides out the horizontal force it still has
/// (forceX) and plays the landing, or the landing after a lightning strike. When the user had
/// dragged it (guessIntentionWhenLanded), it then guesses what the user meant.
/// </summary>
public class StateLanding : ISheepState
{
    private const float FRICTION = 6f;

    public float forceX = 0f;
    public bool guessIntentionWhenLanded = false;
    public bool playLightningAnimation = false;

    private SheepMover mMover;
    private float mTimer;
    private bool mLanded = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        return abortType != AbortType.kAbortByState;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mMover = GetComponent<SheepMover>();
        AnimationData animation = playLightningAnimation ? Animations.FullLandingFlashed : Animations.FullLanding;
        mSheepAnimationController.ForcePlayAnimation(animation);
        mTimer = mSheepAnimationController.GetAnimationDuration(animation);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mMover != null)
        {
            mMover.StopMovement();
        }

        if (mLanded)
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

        // The slide slows by FRICTION per second down to a stop.
        if (forceX != 0f)
        {
            float slowdown = FRICTION * Time.deltaTime;
            forceX = (Mathf.Abs(forceX) <= slowdown) ? 0f : forceX - Mathf.Sign(forceX) * slowdown;
            mMover.SetDirection(new Vector3(forceX / Mathf.Max(mMover.speed, 0.01f), 0f, 0f));
        }

        mTimer -= Time.deltaTime;
        if (mTimer <= 0f && forceX == 0f)
        {
            mLanded = true;
            if (guessIntentionWhenLanded)
            {
                PlanController planController = GetComponent<PlanController>();
                if (planController != null)
                {
                    planController.StartGuessIntention(null);
                }
            }

            if (!HasEnded())
            {
                mSheepStateMachine.EndState();
            }
        }
    }
}
