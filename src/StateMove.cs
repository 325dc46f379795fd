/*
 * Walking state. BeginState sets a time budget and faces the sheep toward the target. Update
 * steers the mover each frame on the ground plane and snaps the sheep onto the target when it is
 * close. The state ends on arrival, on lack of progress, or when the budget is used up. EndState
 * stops the mover and reports success only after arrival.
 */
using UnityEngine;

/// <summary>
/// The sheep walks to target (on the ground, turned to its way). It succeeds on arrival and fails
/// when it is blocked (no progress for BLOCKED_TIME) or takes far longer than the way needs.
/// </summary>
public class StateMove : ISheepState
{
    private const float ARRIVAL_DISTANCE = 0.05f;
    private const float BLOCKED_TIME = 1.0f;
    private const float BABY_SPEED_FACTOR = 0.75f;

    public Vector3 target;

    private SheepMover mMover;
    private bool mArrived = false;
    private float mTimeLeft;
    private float mBlockedTimer = 0f;
    private float mLastDistance;

    protected override void BeginState(ISheepState previousState)
    {
        mMover = GetComponent<SheepMover>();
        mSheepAnimationController.PlayAnimation(Animations.BodyWalk);
        mHeadAnimationTime = 0f;

        // For example, 3 units at speed 1.5 give a budget of 3/1.5*2+2 = 6 seconds. The Max keeps
        // a zero speed from dividing by zero.
        mLastDistance = GetFlatDistance();
        // Twice the time the way needs at walking speed, and two seconds more.
        mTimeLeft = mLastDistance / Mathf.Max(GetSpeed(), 0.01f) * 2f + 2f;

        Vector3 way = target - transform.position;
        // When the target is within ARRIVAL_DISTANCE sideways, the sheep keeps its current facing.
        if (Mathf.Abs(way.x) > ARRIVAL_DISTANCE)
        {
            mMover.TurnAround(way.x > 0f, false);
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mMover != null)
        {
            mMover.StopMovement();
        }

        if (mArrived)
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

    private float GetSpeed()
    {
        float speed = GetWalkSpeed();
        // Babies walk at 75% of the walk speed.
        if (mSheepAnimationController != null && mSheepAnimationController.isBaby)
        {
            speed *= BABY_SPEED_FACTOR;
        }
        return speed;
    }

    private float GetFlatDistance()
    {
        Vector3 way = target - transform.position;
        way.y = 0f;
        return way.magnitude;
    }

    void Update()
    {
        if (HasEnded())
        {
            return;
        }

        UpdateHeadAnimation();

        Vector3 way = target - transform.position;
        way.y = 0f;
        float distance = way.magnitude;
        float step = GetSpeed() * Time.deltaTime;

        // Arrival uses the larger of ARRIVAL_DISTANCE and this frame's step. For example, speed 2
        // at 0.05 s per frame gives a step of 0.1, so a sheep 0.08 away arrives instead of
        // stepping past. Only x and z are snapped; y is left as it is.
        if (distance <= Mathf.Max(ARRIVAL_DISTANCE, step))
        {
            Vector3 position = transform.position;
            position.x = target.x;
            position.z = target.z;
            transform.position = position;
            mArrived = true;
            mSheepStateMachine.EndState();
            return;
        }

        // A negative localScale.x is treated as facing +x. A turn starts only when the facing and
        // the way disagree and no turn is already running, so a turn is not restarted every frame.
        if (Mathf.Abs(way.x) > ARRIVAL_DISTANCE && (way.x > 0f) != (transform.localScale.x < 0f) && !mMover.IsTurning())
        {
            mMover.TurnAround(way.x > 0f, false);
        }

        // The vector is the unit direction scaled by this state's speed over the mover's own
        // speed. For example, walk speed 2 with mover speed 2 gives length 1, and a baby gets
        // 0.75.
        Vector3 direction = way / distance * GetSpeed() / Mathf.Max(mMover.speed, 0.01f);
        direction.y = 0f;
        mMover.SetDirection(direction);

        // Blocked: the distance has not shrunk for a while.
        if (distance < mLastDistance - 0.001f)
        {
            mBlockedTimer = 0f;
            mLastDistance = distance;
        }
        else
        {
            mBlockedTimer += Time.deltaTime;
        }

        mTimeLeft -= Time.deltaTime;
        // Both of these endings leave mArrived false, so EndState reports failure.
        if (mBlockedTimer > BLOCKED_TIME || mTimeLeft <= 0f)
        {
            mSheepStateMachine.EndState();
        }
    }
}
