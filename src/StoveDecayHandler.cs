/*
 * Runs a stove whose fire burns through timed stages and wears out. A counter, decayValue, starts
 * at 1 and loses 1/(mRebuildTimes+1) each time a SMALL stage runs out; when it drops to about zero
 * the stove becomes BROKEN. StageRoutine drives the stages, and ChangeLightMeshSize sizes the
 * light mesh and the collider radius. InternalStartCoroutine keeps at most one of each routine in
 * its own field. The current stage and the remaining stage time are saved, so after a load
 * EnableStove snaps straight to the saved stage with ForceStage and resumes the countdown. Fire
 * sounds play on a separate transform and wait whenever the game state is not Game.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class StoveDecayHandler : DecayHandler, IPoolable, ISavegameSerializeable
{
    public enum Stage
    {
        BIG,
        SMALL,
        EMBER,
        OFF,
        BROKEN,
        NONE
    }

    /// <summary>
    /// One inspector entry per stage: whether it ends on its own after a random time between min
    /// and max, its animator exit trigger, the following stage and the light mesh size.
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

    [SerializeField]
    private List<StageParams> mStages = null;
    [SerializeField]
    private float mLightMeshTransitionTime = 0.0f;
    [SerializeField]
    private int mRebuildTimes = 0;

    /// <summary>
    /// Set by OnLoad; it makes EnableStove snap to the saved stage instead of animating into it.
    /// </summary>
    bool mEnableAfterLoad = false;
    Animator mAnimator = null;
    ActivateOnTap mOnTap = null;
    LightMeshGenerator mLightMeshGenerator = null;
    LightZone mLightZone = null;
    SphereCollider mCollider = null;
    /// <summary>
    /// A separate object under the sound root; it is moved to the stove before each sound plays,
    /// and all fire sounds are stopped through it.
    /// </summary>
    Transform mSound = null;
    /// <summary>
    /// True while the burning loop is owed but the game state is not Game; OnGameStateChanged plays
    /// it on return.
    /// </summary>
    bool mPlayFireLoopOnStateChange = false;
    /// <summary>
    /// Handles kept so that restarting, disabling or deactivating stops the previous stage and
    /// light routines.
    /// </summary>
    Coroutine mStageRoutine = null;
    Coroutine mLightRoutine = null;

    [SaveGameValue]
    public Stage mCurrentStage { get; set; }

    [SaveGameValue]
    public float mCurrentStageTimeLeft { get; set; }

    /// <summary>
    /// EMBER does not count as burning, so leaving Game during EMBER leaves the sound state alone.
    /// </summary>
    public bool IsBurning { get { return mCurrentStage == Stage.BIG || mCurrentStage == Stage.SMALL; } }

    /// <summary>
    /// Decay starts full, and the sound object is created once here, outside the stove's own
    /// hierarchy.
    /// </summary>
    protected void Awake()
    {
        mCurrentStage = Stage.NONE;
        decayValue = 1.0f;
        GameObject soundRoot = new GameObject(name + "_Sound");
        mSound = soundRoot.transform;
        mSound.parent = Helper.GetSoundRoot();
    }

    /// <summary>
    /// After building, the stove lights itself the same way a rebuild does, but without charging
    /// for it.
    /// </summary>
    protected override void OnBuildDone()
    {
        base.OnBuildDone();

        mOnTap.RegisterActivatable(this);

        StageParams offStage = mStages.FirstOrDefault(s => s.stage == Stage.OFF);
        StageParams smallStage = mStages.FirstOrDefault(s => s.stage == offStage.exitStage);

        mAnimator.SetTrigger(offStage.stageExitTrigger);
        // -1 forces the next stage to roll a new duration instead of reusing leftover time.
        mCurrentStageTimeLeft = -1.0f;
        InternalStartCoroutine(ChangeLightMeshSize(smallStage.lightMeshSize), ref mLightRoutine);
        InternalStartCoroutine(StageRoutine(smallStage), ref mStageRoutine);
    }

    private void Rebuild_Accept()
    {
        // Wood is checked again when the popup is confirmed; if it is short, gems stand in for the
        // missing wood one for one, so 3 wood costs 2 gems.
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
            // Gem payment spends all wood held and then 5 minus that in gems: with 3 wood, 3 wood
            // and 2 gems.
            int woodAmount = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood];
            GlobalGameObjects.ResourceManager.UseResource(Resource.Wood, woodAmount, true);
            GlobalGameObjects.ResourceManager.UseResource(Resource.Gem, 5 - woodAmount, true);
        }
        else
        {
            GlobalGameObjects.ResourceManager.UseResource(Resource.Wood, 5, true);
        }

        ShowDecayBar(5f);
        StageParams offStage = mStages.FirstOrDefault(s => s.stage == Stage.OFF);
        StageParams smallStage = mStages.FirstOrDefault(s => s.stage == offStage.exitStage);

        // decayValue is not restored here, so each rebuild leaves the stove closer to breaking.
        mAnimator.SetTrigger(offStage.stageExitTrigger);
        mCurrentStageTimeLeft = -1.0f;
        InternalStartCoroutine(ChangeLightMeshSize(smallStage.lightMeshSize), ref mLightRoutine);
        InternalStartCoroutine(StageRoutine(smallStage), ref mStageRoutine);
    }

    protected override void OnDecayed()
    {
        // nothing to do
    }

    protected override void OnWillBeRemoved()
    {
        // nothing to do
    }

    public override void OnActivated()
    {
        base.OnActivated();
        // When the component is disabled, no state-change handler is added and the stove is not
        // started.
        if (!enabled)
        {
            return;
        }

        GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
        EnableStove();
    }

    public override void OnDeactivated()
    {
        base.OnDeactivated();

        DisableStove();
        GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
        // Reset so the next activation from the pool starts at BIG with a newly rolled duration.
        mCurrentStageTimeLeft = -1.0f;
        mCurrentStage = Stage.NONE;
    }

    /// <summary>
    /// OnEnable and OnActivated can both start the stove; InternalStartCoroutine stops the earlier
    /// routines, so only the last start keeps running.
    /// </summary>
    protected void OnEnable()
    {
        EnableStove();
    }

    protected void OnDisable()
    {
        DisableStove();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        ThunderTarget target = GetComponentInChildren<ThunderTarget>();
        if (target != null)
        {
            target.lightningHitCallback -= OnObjectUse;
        }
    }

    void EnableStove()
    {
        mAnimator = GetComponent<Animator>();
        mOnTap = GetComponent<ActivateOnTap>();
        mLightMeshGenerator = GetComponent<LightMeshGenerator>();
        mLightZone = GetComponent<LightZone>();
        mCollider = GetComponent<SphereCollider>();

        mOnTap.RegisterActivatable(this);
        ToggleFireSound(true);

        if (!mEnableAfterLoad)
        {
            if (mCurrentStage == Stage.BROKEN)
            {
                ForceStage(Stage.BROKEN);
            }
            else
            {
                // Without a load, the stage resumes with an animated light, and any time left from
                // an earlier run is reused if it is above 0.001.
                StageParams currentStage = mStages.FirstOrDefault(s => s.stage == (mCurrentStage == Stage.NONE ? Stage.BIG : mCurrentStage));
                InternalStartCoroutine(ChangeLightMeshSize(currentStage.lightMeshSize), ref mLightRoutine);
                InternalStartCoroutine(StageRoutine(currentStage), ref mStageRoutine);
            }
        }
        else
        {
            // After a load the old routines are stopped first, then the animator and light are
            // snapped to the saved stage.
            if (mLightRoutine != null)
            {
                StopCoroutine(mLightRoutine);
            }

            if (mStageRoutine != null)
            {
                StopCoroutine(mStageRoutine);
            }

            if (mCurrentStage == Stage.BROKEN)
            {
                ForceStage(Stage.BROKEN);
            }
            else
            {
                StageParams currentStage;
                if (mCurrentStage == Stage.NONE)
                {
                    currentStage = mStages.FirstOrDefault(s => s.stage == Stage.BIG);
                }
                else
                {
                    currentStage = mStages.FirstOrDefault(s => s.stage == mCurrentStage);
                }
                ForceStage(currentStage.stage);
                InternalStartCoroutine(ChangeLightMeshSize(currentStage.lightMeshSize, true), ref mLightRoutine);
                // setCurrentStage false keeps the loaded stage, and the saved
                // mCurrentStageTimeLeft, being positive, continues the countdown where it stopped.
                InternalStartCoroutine(StageRoutine(currentStage, false), ref mStageRoutine);
            }
        }
    }

    void DisableStove()
    {
        if (mLightRoutine != null)
        {
            StopCoroutine(mLightRoutine);
        }

        if (mStageRoutine != null)
        {
            StopCoroutine(mStageRoutine);
        }

        mOnTap.UnregisterActivatable(this);
        ToggleFireSound(false);
    }

    public override bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // An extinguished stove with decay left offers a rebuild; one that has decayed fully gets
        // the base tap handling instead. Either way the result is false.
        if (IsOffStage(mCurrentStage) && decayValue > 0.001f)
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
        if (decayValue < 0.001f)
        {
            base.OnTapSuccess(screenPosition, justCleanUp, inputMethod);
        }
        return false;
    }

    public override void OnLoad(List<Type> attributes)
    {
        base.OnLoad(attributes);
        // Only sets the flag; the restore itself happens in EnableStove.
        mEnableAfterLoad = true;
    }

    IEnumerator StageRoutine(StageParams stage, bool setCurrentStage = true)
    {
        if (setCurrentStage)
        {
            mCurrentStage = stage.stage;
        }
        // OFF, EMBER and BROKEN carry no heat and no fire sound; every other stage heats at 2.
        ToggleFireSound(!IsOffStage(stage.stage));
        if (IsOffStage(stage.stage))
        {
            mLightZone.heat = 0.0f;
            // The extinguish sound plays only on a real transition during play, not when a stage
            // is restored with setCurrentStage false.
            if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game && setCurrentStage)
            {
                mSound.position = transform.position;
                MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_extinguish", false, false);
            }
        }
        else
        {
            mLightZone.heat = 2.0f;
        }
        if (stage.isTimed)
        {
            // Leftover time is reused, so a stage interrupted with 3 seconds left resumes with 3
            // seconds. The countdown runs per frame, so the saved value always holds what remains.
            if (mCurrentStageTimeLeft < 0.001f)
            {
                mCurrentStageTimeLeft = UnityEngine.Random.Range(stage.stageMinTime, stage.stageMaxTime);
            }
            while (mCurrentStageTimeLeft > 0.0f)
            {
                yield return null;
                mCurrentStageTimeLeft -= Time.deltaTime;
            }
            if (mCurrentStage == Stage.SMALL)
            {
                // With mRebuildTimes 2 each SMALL expiry takes a third: 1, 0.667, 0.333, then
                // about 0. The third expiry, after two rebuilds, breaks the stove, and the 0.001
                // margin absorbs float rounding.
                decayValue -= 1.0f / (mRebuildTimes + 1);
            }
            // Once broken, the following stages run with setCurrentStage false, so mCurrentStage
            // stays BROKEN while the animator and light keep following exitStage.
            bool broken = mCurrentStage == Stage.BROKEN;
            if (mCurrentStage == Stage.SMALL && decayValue < 0.001f)
            {
                mCurrentStage = Stage.BROKEN;
                broken = true;
                mAnimator.SetTrigger("Break");
            }
            else
            {
                mAnimator.SetTrigger(stage.stageExitTrigger);
            }

            StageParams newStage = mStages.FirstOrDefault(s => s.stage == stage.exitStage);
            if (newStage != null)
            {
                InternalStartCoroutine(ChangeLightMeshSize(newStage.lightMeshSize), ref mLightRoutine);
                // This replaces the running routine through its own field; the call is the
                // routine's last step, so nothing after it is skipped.
                InternalStartCoroutine(StageRoutine(newStage, !broken), ref mStageRoutine);
            }
        }
    }

    /// <summary>
    /// With force the size is set in one step; otherwise it is interpolated over
    /// mLightMeshTransitionTime. The trigger collider radius follows half the smaller side, so a
    /// size of 4 gives a radius of 2.
    /// </summary>
    IEnumerator ChangeLightMeshSize(float newSize, bool force = false)
    {
        float done = 0.0f;
        Vector2 oldSize = mLightMeshGenerator.shadowSize;
        Vector2 tarSize = new Vector2(newSize, newSize);

        if (force)
        {
            mLightMeshGenerator.shadowSize = tarSize;
            mCollider.radius = Math.Min(tarSize.x, tarSize.y) / 2.0f;
            mLightZone.SetEnabled(true);
            yield break;
        }

        while (done < mLightMeshTransitionTime)
        {
            mLightMeshGenerator.shadowSize = Vector2.Lerp(oldSize, tarSize, done / mLightMeshTransitionTime);
            mCollider.radius = Math.Min(mLightMeshGenerator.shadowSize.x, mLightMeshGenerator.shadowSize.y) / 2.0f;
            mLightZone.SetEnabled(true);
            yield return null;
            done += Time.deltaTime;
        }
        mLightMeshGenerator.shadowSize = tarSize;
        mCollider.radius = Math.Min(tarSize.x, tarSize.y) / 2.0f;
        mLightZone.SetEnabled(true);
    }

    private void ToggleFireSound(bool enable)
    {
        if (enable)
        {
            // Outside Game nothing plays and the loop is marked as owed, so returning to Game
            // starts only the loop, without the ignite sound.
            if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
            {
                mSound.position = transform.position;
                MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_ignite", false, false);
                MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_burning_loop", false, false);
                mPlayFireLoopOnStateChange = false;
            }
            else
            {
                mPlayFireLoopOnStateChange = true;
            }
        }
        else
        {
            MasterAudio.StopAllSoundsOfTransform(mSound);
            mPlayFireLoopOnStateChange = false;
        }
    }

    private void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
    {
        if (mPlayFireLoopOnStateChange && current == StateHandler.State.Game)
        {
            MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_burning_loop", false, false);
        }
        // Leaving Game while burning stops the sounds and marks the loop as owed, to be replayed
        // on the next return to Game.
        if (previous == StateHandler.State.Game && IsBurning)
        {
            MasterAudio.StopAllSoundsOfTransform(mSound);
            mPlayFireLoopOnStateChange = true;
        }
    }

    private bool IsOffStage(Stage stage)
    {
        return stage == Stage.OFF || stage == Stage.EMBER || stage == Stage.BROKEN;
    }

    /// <summary>
    /// Sets animator, heat, sound, light size and collider radius at once without interpolation; it
    /// does nothing when no entry exists for the stage, for example NONE.
    /// </summary>
    private void ForceStage(Stage stage)
    {
        StageParams currentStage = mStages.FirstOrDefault(s => s.stage == stage);
        if (currentStage == null)
        {
            return;
        }
        switch (stage)
        {
            case Stage.BIG:
                mAnimator.SetTrigger("Force_Big");
                break;
            case Stage.SMALL:
                mAnimator.SetTrigger("Force_Small");
                break;
            case Stage.EMBER:
                mAnimator.SetTrigger("Force_Ember");
                break;
            case Stage.OFF:
                mAnimator.SetTrigger("Force_Off");
                break;
            case Stage.BROKEN:
                mAnimator.SetTrigger("Force_Broken");
                break;
        }
        if (IsOffStage(stage))
        {
            mLightZone.heat = 0.0f;
        }
        else
        {
            mLightZone.heat = 2.0f;
        }
        ToggleFireSound(!IsOffStage(stage));
        mLightMeshGenerator.shadowSize = new Vector2(currentStage.lightMeshSize, currentStage.lightMeshSize);
        mCollider.radius = currentStage.lightMeshSize / 2.0f;
        mLightZone.SetEnabled(true);
    }

    /// <summary>
    /// Stops whatever coroutine the given field holds before starting the new one, so each field
    /// tracks at most one running routine.
    /// </summary>
    private void InternalStartCoroutine(IEnumerator enumerator, ref Coroutine field)
    {
        if (field != null)
        {
            StopCoroutine(field);
        }
        field = StartCoroutine(enumerator);
    }
}
