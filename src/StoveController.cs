/*
 * Runs a stove, drawn from a pool, through the stages BIG, SMALL, EMBER and OFF. On activation it
 * looks up the start stage's parameters and starts two coroutines: one eases the light mesh to
 * that stage's size, and one waits a random time for a timed stage, fires the animator exit
 * trigger and chains into the exit stage. Every input handler calls HandleInput. In OFF, while
 * rebuilds remain, it offers a rebuild for 5 wood, paid in gems for any shortfall. The rebuild
 * restarts the chain at the stage that follows OFF.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(LightMeshGenerator))]
public class StoveController : IInputModule, IPoolable
{
    public enum Stage
    {
        BIG,
        SMALL,
        EMBER,
        OFF
    }

    /// <summary>
    /// One inspector entry per stage: whether it ends on its own after a random time between min
    /// and max, which animator trigger fires when it ends, which stage follows, and how large the
    /// light mesh is.
    /// </summary>
    [Serializable]
    public class StageParams
    {
        public Stage stage { get { return mStage; } }
        public bool isTimed { get { return mIsTimed; } }
        public float stageMinTime { get { return mStageMinTime; } }
        public float stageMaxTime { get { return mStageMaxTime; } }
        public string stageExitTrigger { get { return mStageExitTrigger; } }
        public Stage exitStage { get { return mExitStage; } }
        public float lightMeshSize { get { return mLightMeshSize; } }

        [SerializeField]
        private Stage mStage;
        [SerializeField]
        private bool mIsTimed = false;
        [SerializeField]
        private float mStageMinTime = 0.0f;
        [SerializeField]
        private float mStageMaxTime = 0.0f;
        [SerializeField]
        private string mStageExitTrigger;
        [SerializeField]
        private Stage mExitStage;
        [SerializeField]
        private float mLightMeshSize = 0.0f;
    }

    /// <summary>
    /// Searched with FirstOrDefault, so only the first entry for a given stage is ever used.
    /// </summary>
    [SerializeField]
    private List<StageParams> mStages = null;
    [SerializeField]
    private Stage mStartStage;
    [SerializeField]
    private float mLightMeshTransitionTime = 0.0f;
    /// <summary>
    /// How often the player may relight the stove from OFF; once that many rebuilds are used, EMBER
    /// ends with "Break".
    /// </summary>
    [SerializeField]
    private int mRebuildTimes = 0;

    private Stage mCurrentStage;
    private Animator mAnimator = null;
    private LightMeshGenerator mLightMeshGenerator = null;
    private int mRebuildCounter = 0;

    /// <summary>
    /// Interpolates the shadow size from its current value toward a square target; with a
    /// one-second transition, after half a second the size is halfway.
    /// </summary>
    IEnumerator ChangeLightMeshSize(float newSize)
    {
        float done = 0.0f;
        Vector2 oldSize = mLightMeshGenerator.shadowSize;
        Vector2 tarSize = new Vector2(newSize, newSize);

        // With a transition time of zero the loop never runs and the size is set directly below.
        while (done < mLightMeshTransitionTime)
        {
            mLightMeshGenerator.shadowSize = Vector2.Lerp(oldSize, tarSize, done / mLightMeshTransitionTime);
            yield return null;
            done += Time.deltaTime;
        }
        mLightMeshGenerator.shadowSize = tarSize;
    }

    /// <summary>
    /// The stage is recorded at once so HandleInput sees it; an untimed stage stays current until
    /// Rebuild starts a new routine.
    /// </summary>
    IEnumerator StageRoutine(StageParams stage)
    {
        mCurrentStage = stage.stage;
        if (stage.isTimed)
        {
            float stageTime = UnityEngine.Random.Range(stage.stageMinTime, stage.stageMaxTime);
            yield return new WaitForSeconds(stageTime);
            // With mRebuildTimes 2, after the second rebuild the counter is 2, so the next EMBER
            // expiry fires "Break" instead of its own trigger; light and stage still move on to
            // EMBER's exit stage.
            if (mCurrentStage == Stage.EMBER && mRebuildCounter >= mRebuildTimes)
            {
                mAnimator.SetTrigger("Break");
            }
            else
            {
                mAnimator.SetTrigger(stage.stageExitTrigger);
            }

            StageParams newStage = mStages.FirstOrDefault(s => s.stage == stage.exitStage);
            if (newStage != null)
            {
                StartCoroutine(ChangeLightMeshSize(newStage.lightMeshSize));
                StartCoroutine(StageRoutine(newStage));
            }
        }
    }

    /// <summary>
    /// Called on pool activation: resets the rebuild count and starts at mStartStage; if no entry
    /// exists for it, nothing runs and mCurrentStage keeps its earlier value.
    /// </summary>
    public void OnActivated()
    {
        mRebuildCounter = 0;
        mAnimator = GetComponent<Animator>();
        mLightMeshGenerator = GetComponent<LightMeshGenerator>();
        StageParams startStage = mStages.FirstOrDefault(s => s.stage == mStartStage);
        if (startStage != null)
        {
            StartCoroutine(ChangeLightMeshSize(startStage.lightMeshSize));
            StartCoroutine(StageRoutine(startStage));
        }
    }

    public void OnDeactivated()
    {
        // nothing to do
    }

    public void OnCreated()
    {
        // nothing to do
    }

    public int GetPoolPriority()
    {
        return 1;
    }

    /// <summary>
    /// Each of the six input entry points ignores which finger, button or pad was used; the Begin
    /// variants return false.
    /// </summary>
    public override void HitTouch(int fingerId)
    {
        HandleInput();
    }

    public override void HitControllerInput(int number)
    {
        HandleInput();
    }

    public override void HitMouseInput(int buttonNumber)
    {
        HandleInput();
    }

    public override bool GamePadBegin(int index)
    {
        HandleInput();

        return false;
    }

    public override bool MouseBegin(int mouseBtn)
    {
        HandleInput();

        return false;
    }

    public override bool TouchBegin(int fingerId)
    {
        HandleInput();

        return false;
    }

    private void HandleInput()
    {
        if (mCurrentStage == Stage.OFF && mRebuildCounter < mRebuildTimes)
        {
            PopupQueue.CreatePopup<PopupYesNoPrice>(new PopupQueue.PopupYesNoPriceParameters()
            {
                Title = galrerel.Language.Get("T_POPUP_PILE_UP_STOVE"),
                Prices = new[] { new ShopItem.CurrencyPrices(Resource.Wood, 5) },
                CallbackConfirm = Rebuild_Accept,
                ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
                AddBackgroundPlane = true
            });
        }
    }

    private void Rebuild_Accept()
    {
        // Wood is checked again at confirm time. When it is short, a second popup charges gems
        // equal to the missing wood: 3 wood means 2 missing and a price of 2 gems.
        if (GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood] < 5)
        {
            PopupQueue.CreatePopup<PopupMissingResources>(new PopupQueue.PopupMissingResourcesParameters
            {
                Title = galrerel.Language.Get("T_POPUP_REBUILD_STOVE"),
                MissingResources = new[] { new ShopItem.CurrencyPrices(Resource.Wood, 5 - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]) },
                Prices = new[] { new ShopItem.CurrencyPrices(Resource.Gem, 5 - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]) },
                CallbackConfirm = () => Rebuild(true)
            });
        }
        else
        {
            Rebuild(false);
        }
    }

    void Rebuild(bool payWithGems)
    {
        if (payWithGems)
        {
            // Gem payment spends all remaining wood and then 5 minus that in gems, so five units
            // are charged in total.
            int woodAmount = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood];
            GlobalGameObjects.ResourceManager.UseResource(Resource.Wood, woodAmount, true);
            GlobalGameObjects.ResourceManager.UseResource(Resource.Gem, 5 - woodAmount, true);
        }
        else
        {
            GlobalGameObjects.ResourceManager.UseResource(Resource.Wood, 5, true);
        }

        mRebuildCounter++;
        
        // The restart goes to OFF's exit stage, the same chain a timed stage would follow.
        StageParams offStage = mStages.FirstOrDefault(s => s.stage == Stage.OFF);
        StageParams smallStage = mStages.FirstOrDefault(s => s.stage == offStage.exitStage);
        
        mAnimator.SetTrigger(offStage.stageExitTrigger);
        StartCoroutine(ChangeLightMeshSize(smallStage.lightMeshSize));
        StartCoroutine(StageRoutine(smallStage));
    }
}
