/*
 * Sleeping state. It stops the sheep and plays the sleep animation. SetEnergyFactor gives the
 * sheep SLEEP_ENERGY_FACTOR while the state runs. Update ends the state once energy reaches the
 * satisfied limit. EndState restores the factor to 1 and reports success only if the sheep rested.
 */
using UnityEngine;

/// <summary>
/// The sheep sleeps: its energy comes back (the energy factor turns the loss into a gain) until
/// it is rested.
/// </summary>
public class StateSleeping : ISheepState
{
    private const float SLEEP_ENERGY_FACTOR = -6f;
    private const float RESTED_ENERGY = SheepValue.LIMIT_SATISFIED;

    private bool mRested = false;

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    protected override void SetEnergyFactor()
    {
        mFlockSheep.energyFactor = SLEEP_ENERGY_FACTOR;
    }

    protected override void BeginState(ISheepState previousState)
    {
        GetComponent<SheepMover>().StopMovement();
        mSheepAnimationController.PlayAnimation(Animations.FullSleeping);
    }

    protected override void EndState(ISheepState nextState)
    {
        // The reset happens on every ending, aborts included, so the sleep factor never outlasts
        // the state.
        mFlockSheep.energyFactor = 1f;

        if (mRested)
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

        // Energy is checked every frame, so the state ends on the first frame the value reaches
        // RESTED_ENERGY.
        if (mFlockSheep.energy.value >= RESTED_ENERGY)
        {
            mRested = true;
            mSheepStateMachine.EndState();
        }
    }
}
