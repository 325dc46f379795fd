/*
 * Shows a lightning strike on a sheep for 0.75 seconds. The body part is hidden, a pooled
 * lightning object playing one of two random animations takes its place, and long-press stays off.
 * When the time runs out, LateUpdate returns the object to the pool and then either starts a dying
 * plan, if health is at or below the lethal limit, or forces StateLanding. EndState restores the
 * body and long-press, returns the object if it is still held, and reports failure when the strike
 * was cut short.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFlashed")]
public class StateFlashed : ISheepState
{
    /// <summary>
    /// Remaining strike time; if it is above zero at EndState, the strike ended early.
    /// </summary>
    private float mTimeFlashed = 0.0f;
    /// <summary>
    /// Held from the pool during the strike and set to null once it is returned, so it is not
    /// pooled twice.
    /// </summary>
    private GameObject flashedGameObject = null;

    private GameObject mChild;
    private LongPressable mLongPress = null;
    
    /// <summary>
    /// Only a forced abort can interrupt the strike.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        if (abortType == AbortType.kAbortForced)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// A sheep that is already being struck cannot be struck again.
    /// </summary>
    public override bool CanBeFlashed()
    {
        return false;
    }

    void OnDestroy()
    {
        // Handles destruction while the lightning object is still held.
        if (flashedGameObject != null)
        {
            Object.DestroyImmediate(flashedGameObject);
        }
    }

    protected override void BeginState(ISheepState previousState)
    {
        mTimeFlashed = 0.75f;

        mLongPress = GetComponent<LongPressable>();
        mLongPress.EnableLongpress(false);

        SheepMover mover = GetComponent<SheepMover>();
        mover.StopMovement();

        SheepPartBody body = GetComponentInChildren<SheepPartBody>();
        if (body != null)
        {
            mChild = body.gameObject;
            mChild.SetActive(false);
        }
        mSheepAnimationController.ForcePlayAnimation(Animations.BodyIdleSeparated);

        flashedGameObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepLightning, 0, false, true, transform.position);
        // Copies the sheep's scale so the lightning faces the same way.
        flashedGameObject.transform.localScale = transform.localScale;

        float rand = Random.value;
        Animator anim = flashedGameObject.GetComponent<Animator>();

        mSheepEventController.Throw("OnSheepFlashed");
        // Each animation is picked with roughly even odds.
        if (rand > 0.5)
        {
            anim.Play("man_flashed_01");
        }
        else
        {
            anim.Play("man_flashed_02");
        }

        GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.godofthunder", 1);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mChild != null)
        {
            mChild.SetActive(true);
        }

        if (mLongPress != null)
		{
		    mLongPress.EnableLongpress(true);
		}

        if (flashedGameObject != null)
        {
            ObjectPool.GetInstance().PoolObject(flashedGameObject, ObjectPool.ObjectType.kSheepLightning, 0, true);
            flashedGameObject = null;
        }

        if (mTimeFlashed > 0)
        {
            if (OnStateFailed != null)
            {
                OnStateFailed();
            }
        }
        else
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
    }

    void LateUpdate()
    {
        if (HasEnded())
            return;

        // Disabled again every frame, so long-press stays off for the whole strike.
        mLongPress.EnableLongpress(false);

        mTimeFlashed -= Time.deltaTime;
        if (mTimeFlashed <= 0.0f)
        {
            ObjectPool.GetInstance().PoolObject(flashedGameObject, ObjectPool.ObjectType.kSheepLightning, 0, true);
            flashedGameObject = null;

            ColorizableSheep colorizableSheep = GetComponent<ColorizableSheep>();
            if (colorizableSheep != null)
            {
                colorizableSheep.UpdateColor (true);
            }

            // Health at or below SheepValue.LIMIT_LETHAL makes the strike fatal, and the flag
            // records the cause before the dying plan starts.
            if (mFlockSheep.health.value <= SheepValue.LIMIT_LETHAL)
            {
                mFlockSheep.wasKilledByFlash = true;

                PlanController planController = GetComponent<PlanController>();
                planController.StartNewPlanWithState(typeof(StateDying), null);
            }
            else
            {
                StateLanding stateLanding = gameObject.AddComponent<StateLanding>();
                stateLanding.playLightningAnimation = true;
                mSheepStateMachine.ForceState(stateLanding);
            }
        }
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }
}
