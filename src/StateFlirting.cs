/*
 * Plays the love-talk head animation for the sheep's gender over a separated body idle. The state
 * ends once that clip's length has passed, and the remaining time decides success or failure in
 * EndState.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFlirting")]
public class StateFlirting : ISheepState
{
    private float mTimer = 0.0f;

    /// <summary>
    /// Forced aborts are refused and every other abort type is accepted.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        if (abortType == AbortType.kAbortForced)
        {
            return false;
        }
        return true;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
        
        if (mFlockSheep.gender == FlockSheep.SheepGender.Female)
        { 
            mSheepAnimationController.PlayHeadAnimation(Animations.HeadLoveTalkFemale);
            // The timer is set to the clip length, so the state lasts one play of the chosen clip.
            mTimer = mSheepAnimationController.GetAnimationDuration(Animations.HeadLoveTalkFemale);
        }
        else
        {
            mSheepAnimationController.PlayHeadAnimation(Animations.HeadLoveTalkMale);
            mTimer = mSheepAnimationController.GetAnimationDuration(Animations.HeadLoveTalkMale);
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        // A flirt that was cut short fails; one that ran out its time succeeds.
        if (mTimer > 0.0f && OnStateFailed != null)
        {
            OnStateFailed();
        }
        if (mTimer <= 0.0f && OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    void Update()
    {
        if (HasEnded() == false)
        {
            // Counts down only while the state is active, and asks the state machine to end it
            // when time is up.
            mTimer -= Time.deltaTime;
            if (mTimer <= 0.0f)
            {
                mSheepStateMachine.EndState();
            }
        }
    }
}
