/*
 * Sniffing reaction of a sheep. It stops, faces its target if there is one, and plays the
 * investigate animation. Update counts down that animation's length, adds mood and ends the state.
 * EndState reports success only when the countdown finished.
 */
using UnityEngine;

/// <summary>
/// The sheep sniffs at its target object once; curiosity lifts its mood a little.
/// </summary>
public class StateInvestigateObject : ISheepState
{
    private const float MOOD_GAIN = 2f;

    public Item target;

    private float mTimer;

    protected override void BeginState(ISheepState previousState)
    {
        SheepMover mover = GetComponent<SheepMover>();
        mover.StopMovement();
        // A null target skips the turn, but the animation still plays.
        if (target != null)
        {
            // The first argument is whether the target lies at a larger x than the sheep.
            mover.TurnAround(target.transform.position.x > transform.position.x, true);
        }
        mSheepAnimationController.PlayAnimation(Animations.FullInvestigate);
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.FullInvestigate);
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
            // The gain is given only when the animation ran to the end. An aborted investigation
            // gives no mood.
            mFlockSheep.mood += MOOD_GAIN;
            mSheepStateMachine.EndState();
        }
    }
}
