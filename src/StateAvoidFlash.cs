/*
 * Makes a sheep jump away from lightning: it plays the dodge animation, launches the sheep in a
 * random horizontal direction with an upward push under raised gravity, and ends itself once the
 * dodge clip's length has passed. Running the timer out reports success, while being ended earlier
 * reports failure. Only aborts requested by another state are refused.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateAvoidFlash")]
public class StateAvoidFlash : ISheepState
{
    private SheepMover mMover;
    private float mTimer;
    
    public override bool CanBeAborted(AbortType abortType)
    {
        switch(abortType)
        {
            case AbortType.kAbortByState:
                return false;
            default:
                return true;
        }
    }
    
    protected override void BeginState(ISheepState previousState)
    {
        mMover = GetComponent<SheepMover>();
        mMover.StopMovement();

        Vector3 pos = transform.position;
        pos.y += 0.05f;
        transform.position = pos;
        
        GetComponent<Animator>().Play("StartDodge");
        mSheepAnimationController.ForcePlayAnimation(Animations.BabyFullDodgeLightning);
       
        // The direction is normalised before scaling, so horizontal speed is 5 whatever the
        // direction, and vertical speed is set to 6.
        Vector3 impulse = new Vector3(UnityEngine.Random.Range(-1.0f,1.0f),0,UnityEngine.Random.Range(-1.0f,1.0f)).normalized;
        
        impulse.x *= 5.0f;
        impulse.y = 6.0f;
        impulse.z *= 5.0f;
        
        mMover.SetDirection(impulse);
        mMover.SetGravityModifier(6f);
        
        mSheepEventController.Throw("OnSheepFlashed");
        // Clip length minus 0.1 s, so the state ends just before the clip finishes.
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullDodgeLightning) - 0.1f;
        
        GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.idontgivealamb", 1);
    }

    protected override void EndState(ISheepState nextState)
    {
        mMover.StopMovement();
        // Gravity goes back to normal whether the dodge finished or was cut short.
        mMover.SetGravityModifier(1f);
        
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
    
    private void LateUpdate()
    {
        // Stops any sliding once the sheep is back on the ground, while the timer keeps running
        // until the clip is over.
        if (mMover.isGrounded)
        {
            mMover.StopMovement();
        }
        mTimer -= Time.deltaTime;
        if (mTimer <= 0f)
        {
            mSheepStateMachine.EndState();
        }
    }
}
