using UnityEngine;

/// <summary>
/// The sheep rides its target swing. The swing carries it (SwingController.SetUser places it on
/// an anchor every frame) and hands it the swing's angle as an animation blend value. Taps on the
/// swing, or on the sheep, push the swing; a well-timed push is more fun for the sheep and makes
/// the ride last longer. When the sheep has played enough, or the ride time is over, it jumps off
/// along the swing's motion (SwingController.GetForce) and the empty swing slows down. A ride that
/// is broken off (the sheep is dragged away, forced into another state) stops the swing at once.
/// </summary>
public class StateUseSwing : StateUseToy
{
    private SwingController mSwing;
    private SheepMover mMover;
    private float mRideTime;
    private float mAnimationBlending = 0.5f;

    /// <summary>
    /// The swing's angle mapped to 0..1 (0 = fully back, 0.5 = at rest, 1 = fully forward).
    /// </summary>
    public float animationBlending
    {
        get { return mAnimationBlending; }
    }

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
        mSwing = target as SwingController;
        if (mSwing != null && !mSwing.CanBeUsed(transform.position))
        {
            // Another sheep got there first, or the swing broke meanwhile.
            mSwing = null;
        }
        if (mSwing == null)
        {
            // Without a swing to ride the state ends on its first Update.
            target = null;
        }

        base.BeginState(previousState);

        mMover = GetComponent<SheepMover>();
        mRideTime = 0f;
        if (mSwing != null)
        {
            // The swing holds the sheep on its anchor; gravity would pull it off between frames.
            mMover.useGravity = false;
            mSwing.SetUser(this);
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mMover != null)
        {
            mMover.useGravity = true;
        }
        transform.rotation = Quaternion.identity;

        if (mSwing != null)
        {
            if (!mDone)
            {
                mSwing.StopSwinging();
            }
            mSwing.SetUser(null);
            mSwing.StateEnded(mDone);
        }

        // The ride is logged by the swing under its own event (StateEnded), so the base does not
        // log it a second time.
        target = null;
        base.EndState(nextState);
    }

    /// <summary>
    /// A tap on the riding sheep pushes the swing like a tap on the swing itself.
    /// </summary>
    public override void Tapped(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        if (HasEnded() || mSwing == null)
        {
            return;
        }
        mSwing.OnTapped(true);
    }

    /// <summary>
    /// The swing reports every push while the sheep rides: success is a push in the direction of
    /// the swing's motion, otherwise it brakes.
    /// </summary>
    public void OnTapped(bool success)
    {
        if (HasEnded() || !success)
        {
            return;
        }
        mFlockSheep.playValue.value += TAP_PLAY_BONUS;
        mTimer = Mathf.Min(mTimer + 1f, PLAY_DURATION);
    }

    public void SetAnimationBlending(float blendValue)
    {
        mAnimationBlending = Mathf.Clamp01(blendValue);
    }

    /// <summary>
    /// Seconds the sheep has been riding.
    /// </summary>
    public float GetCurrentDuration()
    {
        return mRideTime;
    }

    protected override void Update()
    {
        if (HasEnded())
        {
            return;
        }

        if (mSwing == null)
        {
            mSheepStateMachine.EndState();
            return;
        }

        mRideTime += Time.deltaTime;
        UpdateHeadAnimation();
        mFlockSheep.playValue.value += PLAY_PER_SECOND * Time.deltaTime;
        mFlockSheep.mood += MOOD_PER_SECOND * Time.deltaTime;

        mTimer -= Time.deltaTime;
        if (mTimer <= 0f || mFlockSheep.playValue.value >= PLAYED_ENOUGH)
        {
            // The sheep jumps off with the swing's momentum.
            mDone = true;
            StateFalling falling = gameObject.AddComponent<StateFalling>();
            falling.force = mSwing.GetForce();
            mSheepStateMachine.ForceState(falling);
        }
    }
}
