using UnityEngine;

/// <summary>
/// The sheep bounces on its target trampoline: each time it comes down on the mat the trampoline
/// bounces (StartBounce) and throws it up again; after BOUNCES jumps it is thrown off to the side
/// and falls. Bouncing fills the play need and lifts the mood.
/// </summary>
public class StateUseTrampoline : ISheepState
{
    private const int BOUNCES = 3;
    private const float BOUNCE_SPEED = 5f;
    private const float PLAY_PER_BOUNCE = 10f;
    private const float MOOD_PER_BOUNCE = 3f;

    public TrampolineController target;

    private SheepMover mMover;
    private float mMatHeight;
    private int mBounces = 0;
    private bool mDone = false;

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    public override bool CanBeAborted(AbortType abortType)
    {
        return abortType != AbortType.kAbortByState;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mMover = GetComponent<SheepMover>();
        mSheepAnimationController.ForcePlayAnimation(Animations.FullFalling);

        Vector3 position = transform.position;
        if (target != null)
        {
            position.x = target.transform.position.x;
            position.z = target.transform.position.z;
            mMatHeight = Mathf.Max(target.transform.position.y, position.y);
        }
        else
        {
            mMatHeight = position.y;
        }
        position.y = mMatHeight;
        transform.position = position;
        Bounce();
    }

    protected override void EndState(ISheepState nextState)
    {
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

    private void Bounce()
    {
        mBounces++;
        if (target != null)
        {
            target.StartBounce();
        }
        mFlockSheep.playValue.value += PLAY_PER_BOUNCE;
        mFlockSheep.mood += MOOD_PER_BOUNCE;
        mMover.SetDirection(new Vector3(0f, BOUNCE_SPEED / Mathf.Max(mMover.speed, 0.01f), 0f));
    }

    void Update()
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

        // Coming down onto the mat (or onto the ground under a low mat, which stops the fall).
        if (mMover.direction.y <= 0f && transform.position.y <= mMatHeight)
        {
            Vector3 position = transform.position;
            position.y = mMatHeight;
            transform.position = position;

            if (mBounces < BOUNCES)
            {
                Bounce();
            }
            else
            {
                // Thrown off the trampoline to the side the sheep faces.
                mDone = true;
                StateFalling falling = gameObject.AddComponent<StateFalling>();
                float side = (transform.localScale.x < 0f) ? 1f : -1f;
                falling.force = new Vector3(side * 2f, BOUNCE_SPEED, 0f);
                mSheepStateMachine.ForceState(falling);
            }
        }
    }
}
