/*
 * Shears a sheep in time with a scissors effect. Update plays the effect until its animator
 * reports the item_scissors clip, then takes that clip's length as the duration and schedules the
 * first cut at 40 or 80 percent of it. The timer then triggers ShearWool, which removes wool
 * levels and spawns pooled wool pickups, and ends the state once the duration is reached. EndState
 * shears whatever remains, then reports success or failure depending on whether the timer reached
 * the duration.
 */
using UnityEngine;
using System.Linq;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateShearWool")]
public class StateShearWool : ISheepState {
    private float mTimer = 0.0f;
    private float mDuration = 0.0f;
    private float mNextStep = 0.0f;
    private WoolSizeController mWoolSizeController;

    /// <summary>
    /// Only other states and shop items are refused; every other abort type is allowed.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType) {
         switch (abortType) {
            case AbortType.kAbortByState:
            case AbortType.kAbortByShopItem:
                return false;
            default:
                return true;
        }
    }

    protected override void BeginState(ISheepState previousState) {
        mWoolSizeController = GetComponent<WoolSizeController>();
        /*
         This method sets up the state. This includes:
            - Retrieving initial information which is needed during the state.
              (for example retrieving a reference to a component)
            - Resetting variables (old data should not be remembered)
            - Starting animations.
         */
        mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
    }

    protected override void EndState(ISheepState nextState) {
        // Runs first, so an interrupted shear still removes all remaining wool before success or
        // failure is decided.
        ShearWool(true);
        GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.shearleader", 1);

        // State finished when timer is >= end timer.
        if (mTimer >= mDuration) {
            if (OnStateSucceded != null) {
                OnStateSucceded();
            }
        }
        else {
            if (OnStateFailed != null) {
                OnStateFailed();
            }
        }
    }

    void Update()
    {
        // A zero duration means the clip length has not been read yet, so the effect is played
        // again each frame until the animator reports the expected state.
        if (mDuration == 0.0f)
        {
            Color woolColor = GetComponent<BaseAnimationController>().GetWoolColor();
            string[] colorTags = { "fx2_sprite", "fx3_sprite", "fx4_sprite", "fx5_sprite" };
            
            ItemEffectController effectController = GetComponent<ItemEffectController>();
            effectController.PlayItemEffect("item_scissors", new Vector3(0,0,-0.05f), WoolSizeController.WoolPart.kPartBody, woolColor, colorTags);
            
            GameObject scissorsEffect = effectController.GetEffectInstance();
            Animator itemEffectAnimator = scissorsEffect.GetComponent<Animator>();
            AnimatorStateInfo state = itemEffectAnimator.GetCurrentAnimatorStateInfo(0);

            if (state.IsName("item_scissors"))
            {
                mDuration = state.length;
                // Wool thicker than kSize1 gets its first cut earlier, at 40 percent of the clip.
                if (mWoolSizeController.GetWoolSize() > WoolSizeController.WoolSize.kSize1)
                {
                    mNextStep = mDuration * 0.4f;
                }
                else
                {
                    mNextStep = mDuration * 0.8f;
                }                
            }
        }
        else
        {
            mTimer += Time.deltaTime;

            // Once past the step, this check repeats every frame while wool remains. ShearWool
            // moves the step to 80 percent, so the next cut waits until then.
            if (mTimer >= mNextStep)
            {
                if (mWoolSizeController.GetWoolSize() != WoolSizeController.WoolSize.kSizeNone)
                {
                    ShearWool(false);
                }
            }

            if (mTimer >= mDuration)
            {
                mSheepStateMachine.EndState();
            }
        }
    }

    private void ShearWool(bool forceShearAll)
    {
        int count = (int)mWoolSizeController.GetWoolSize();
        if (count > 0)
        {
            // A timed cut removes at most three levels. Example: a wool value of 4 loses 3 at the
            // first step, and the last one goes at the 80 percent step.
            int num = forceShearAll ? count : Mathf.Min(count, 3);
            for (int i = 0; i < num; i++)
            {
                mWoolSizeController.DecreaseWoolsize(isKeepingWoolStrength: false);
                GameObject wool = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceWool);
                wool.transform.position = transform.position;
                ResourceInputHandler resourceInputHandler = wool.GetComponent<ResourceInputHandler>();
                if (resourceInputHandler != null)
                {
                    // Each spawned wool pickup collects itself after 0.1 seconds.
                    resourceInputHandler.autoCollectTimer = 0.1f;
                }
                count--;
            }

            // If wool is left, the next cut is set to 80 percent; otherwise the shear-all
            // challenge and the scissors need are reported.
            if (count > 0)
            {
                mNextStep = mDuration * 0.8f;
            }
            else
            {
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeShearAllSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
                if (needHandler != null)
                {
                    needHandler.OnNeedSolved(SheepNeedSolution.Solution.kScissors);
                }
            }
        }
    }
}
