/*
 * Adds winter behaviour to StateRoll. On begin it takes a roll particle from the pool; each update
 * it drives the particle from the roll force and sums horizontal distance moved near the ground,
 * and once that passes 3 units Update returns true and flags a snowball. On end, a flagged sheep
 * is replaced by a pooled snowball that receives the roll force, far-roll timer and particle while
 * the sheep returns to the pool; otherwise the particle is stopped and destroyed.
 */
using UnityEngine;
using UnityEngine.Assertions;

///////////////////
/// StateRollWinter
///
public class StateExtensionRollWinter : StateExtension<StateRoll>
{
    private ActivateParticlesByValue mRollParticle = null;
    private bool mShouldCreateSnowball = false;
    private BaseAnimationController mAnimationController;
    private SheepMover mMover;
    /// <summary>
    /// Sum of absolute x movement made while the sheep was within 0.1 of the ground.
    /// </summary>
    private float mMovedDistanceGrounded = 0f;
    private float mLastFrameX;

    public override void BeginState()
    {
        mAnimationController = mState.GetComponent<BaseAnimationController>();
        mMover = mState.GetComponent<SheepMover>();

        GameObject go = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepSnowballRollParticle, 0, false, true, mState.transform.position);
        mRollParticle = go.GetComponent<ActivateParticlesByValue>();
        go.GetComponent<SaveGameObjectPool>().save = false;
        mMovedDistanceGrounded = 0f;
        mLastFrameX = mState.transform.position.x;
    }

    public override void EndState()
    {
        if (mShouldCreateSnowball)
        {
            // Variant index 1 selects the baby snowball, 0 the adult one.
            int babyOffset = mAnimationController.isBaby ? 1 : 0;
            GameObject snowBallGO = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepSnowball, babyOffset, false, true, mState.transform.position);
            SnowballController snowball = snowBallGO.GetComponent<SnowballController>();
            snowball.InitWithSheep(mState.gameObject);
            // The particle passes to the snowball here, which is why only the other branch
            // destroys it.
            snowball.SetRollParticle(mRollParticle);
            snowBallGO.GetComponent<PhysicObject>().AddForce(mState.force);
            
            TutorialSystem.GetInstance().OnObjectRemoved(mState.gameObject);
            
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSnowball>(1, true, ItemEnum.PlaceHolder, mState.gameObject.transform.position + Checkmark.OFFSET_SHEEP);
            
            snowball.farRollTimer = mState.GetFarRollTimer();
            
            // The sheep returns to the pool under its adult or baby type once the snowball exists.
            if (mAnimationController.isBaby)
            {
                ObjectPool.GetInstance().PoolObject(mState.gameObject, ObjectPool.ObjectType.kSheepBaby, 0, true);
            }
            else
            {
                ObjectPool.GetInstance().PoolObject(mState.gameObject, ObjectPool.ObjectType.kSheepAdult, 0, true);
            }
        }
        else
        {
            mRollParticle.StopAndDestroy();
        }
    }

    public override bool Update()
    {
        if (mRollParticle != null)
        {
            // Near the ground the particle gets the x force, in the air 0. It sits 0.25 to the
            // side given by the force's sign, and since Mathf.Sign(0) is 1 it sits on the positive
            // side while airborne.
            var force = (mMover.groundDistance < 0.1f) ? mState.force.x : 0f;
            mRollParticle.SetValue(force);
            mRollParticle.transform.position = mState.transform.position + new Vector3(Mathf.Sign(force) * 0.25f, 0f, 0f);
        }

        if (mMover.groundDistance < 0.1f)
        {
            // Only x movement counts. Example: 0.05 per grounded frame needs 61 frames to pass 3.
            mMovedDistanceGrounded += Mathf.Abs(mState.transform.position.x - mLastFrameX);
        }

        // Updated every frame, so movement made in the air is skipped rather than added on
        // landing.
        mLastFrameX = mState.transform.position.x;

        if (mMovedDistanceGrounded > 3f)
        {
            mShouldCreateSnowball = true;
            return true;
        }

        return false;
    }
}
