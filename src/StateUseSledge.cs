using UnityEngine;

/// <summary>
/// The sheep rides its target sledge. The sledge carries it (SledgeController.SetUser puts it on
/// its anchor every frame), gives it a push in the direction it faces and decides when the ride
/// is over: on the player's input, when it slows down or turns, or at the pasture's edge it
/// throws the sheep off through StopState(force), and the sheep falls from there. Riding fills
/// the play need and lifts the mood; a tap on the sheep is a push of fun like on any toy.
/// </summary>
public class StateUseSledge : StateUseToy
{
    private SledgeController mSledge;
    private SheepMover mMover;
    private float mAnimationBlending = 0f;

    /// <summary>
    /// The sledge's speed mapped to 0..1 (0 = standing, 1 = full speed).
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
        mSledge = target as SledgeController;
        if (mSledge != null && !mSledge.CanBeUsed(transform.position))
        {
            // Another sheep got there first, or the sledge broke meanwhile.
            mSledge = null;
        }
        if (mSledge == null)
        {
            // Without a sledge to ride the state ends on its first Update.
            target = null;
        }

        base.BeginState(previousState);

        mMover = GetComponent<SheepMover>();
        if (mSledge != null)
        {
            // The sheep looks where the sledge goes: a sledge faces against the sign of its
            // localScale.x, a sheep with a negative localScale.x faces +X.
            mMover.TurnAround(mSledge.transform.localScale.x < 0f, true);
            // The sledge holds the sheep on its anchor; gravity would pull it off between frames.
            mMover.useGravity = false;
            mSledge.SetUser(this);
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mMover != null)
        {
            mMover.useGravity = true;
        }
        if (mSledge != null)
        {
            mSledge.SetUser(null);
        }
        base.EndState(nextState);
    }

    /// <summary>
    /// The sledge throws the sheep off with force; the ride counts as done.
    /// </summary>
    public void StopState(Vector3 force)
    {
        if (HasEnded())
        {
            return;
        }
        mDone = true;
        StateFalling falling = gameObject.AddComponent<StateFalling>();
        falling.force = force;
        mSheepStateMachine.ForceState(falling);
    }

    public void SetAnimationBlending(float blendValue)
    {
        mAnimationBlending = Mathf.Clamp01(blendValue);
    }

    /// <summary>
    /// The sledge ends the ride; only a sledge that is gone or switched off lets the sheep hop down.
    /// </summary>
    protected override void Update()
    {
        if (HasEnded())
        {
            return;
        }

        if (mSledge == null)
        {
            mSheepStateMachine.EndState();
            return;
        }

        if (!mSledge.isActiveAndEnabled)
        {
            StopState(new Vector3(0f, 2.5f, 0f));
            return;
        }

        UpdateHeadAnimation();
        mFlockSheep.playValue.value += PLAY_PER_SECOND * Time.deltaTime;
        mFlockSheep.mood += MOOD_PER_SECOND * Time.deltaTime;
    }
}
