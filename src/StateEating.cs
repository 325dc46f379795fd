using UnityEngine;

/// <summary>
/// The sheep eats from its target consumable (grass, apple, ...): what it eats moves into its
/// values (Consumable.Consume) until it is full or the food is gone. A lamb eats at half speed.
/// </summary>
public class StateEating : ISheepState
{
    protected const float CONSUME_PER_SECOND = 5f;
    protected const float FULL_VALUE = 75f;

    public Item target;

    protected Consumable mConsumable;
    protected bool mDone = false;
    private bool mConsumed = false;

    protected virtual AnimationData GetAnimation()
    {
        return Animations.FullEating;
    }

    /// <summary>
    /// The value this state fills.
    /// </summary>
    protected virtual SheepValue GetValue()
    {
        return mFlockSheep.food;
    }

    protected virtual float GetGain(Consumable consumable)
    {
        return consumable.foodValue;
    }

    protected override void BeginState(ISheepState previousState)
    {
        GetComponent<SheepMover>().StopMovement();
        mConsumable = (target != null) ? target.GetComponent<Consumable>() : null;
        mSheepAnimationController.PlayAnimation(GetAnimation());

        // The sheep faces what it eats.
        if (mConsumable != null)
        {
            bool faceRight = mConsumable.transform.position.x > transform.position.x;
            GetComponent<SheepMover>().TurnAround(faceRight, true);
        }

        mFlockSheep.animationConsumeFactor = mSheepAnimationController.isBaby ? 0.5f : 1f;
    }

    protected override void EndState(ISheepState nextState)
    {
        // Leftovers too small to be worth keeping disappear once a sheep has eaten from them.
        if (mConsumed && mConsumable != null && mConsumable.consumeValue > 0f)
        {
            mConsumable.DeleteIfBelowMinimumValue();
        }

        if (mDone)
        {
            // A sheep that ate its fill finishes the feeding lesson, when it is this sheep's.
            TutorialSystem.GetInstance().FinishTutorial<TutorialFeedSheep>(0, false, transform.position + Checkmark.OFFSET_SHEEP, gameObject);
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

        if (mConsumable == null || mConsumable.consumeValue <= 0f || GetGain(mConsumable) <= 0f)
        {
            // Nothing (more) to eat: a success only if the sheep got something.
            mDone = mConsumed;
            mSheepStateMachine.EndState();
            return;
        }

        mConsumable.Consume(mFlockSheep, -CONSUME_PER_SECOND * Time.deltaTime);
        mConsumed = true;

        if (GetValue().value >= FULL_VALUE)
        {
            mDone = true;
            mSheepStateMachine.EndState();
        }
    }
}
