/*
 * Models a pooled snowball that holds a snapshot of a sheep, grows while it rolls, wobbles as its
 * time runs out and then releases the sheep. Each frame, Update advances the timers, drives the
 * roll sound and particles, and scales the ball toward targetScale. It calls PopOut when the timer
 * expires, after a hard collision, or when the ball leaves the world bounds. PopOut rebuilds a
 * sheep from sheepData through SpawnSheep, forces it into a falling state, unstacks the ball and
 * returns it to the pool. Two balls become a snowman through SetChild and come apart through
 * UnStack, sharing a decoration variation chosen from a static usage count. Pool callbacks reset
 * per-use state, and OnLoad re-links saved stacks once loading finishes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class SnowballController : MonoBehaviour, Highlightable, IPoolable, ISavegameSerializeable
{
    /// <summary>
    /// kStateUnhandled means no side has been picked yet; FlipToState gives it a positive x scale,
    /// the same as left.
    /// </summary>
    public enum FlipState
    {
        kStateUnhandled,
        kStateFlippedLeft,
        kStateFlippedRight
    }

    /// <summary>
    /// A top ball is parented to its partner's stackAnchor and has no popout timer of its own; the
    /// bottom ball's timer decides for both.
    /// </summary>
    public enum StackState
    {
        kStateNotStacked,
        kStateStackedTop,
        kStateStackedBottom
    }

    /// <summary>
    /// Decoration objects for one snowman look; the top ball switches on partsTop and the bottom
    /// ball partsBottom of the same index.
    /// </summary>
    [Serializable]
    public class SnowmanVariation
    {
        public string name = string.Empty;
        public List<GameObject> partsTop = new List<GameObject>();
        public List<GameObject> partsBottom = new List<GameObject>();
    }

    /// <summary>
    /// Length of the final wobble before popout; ClampTimer and SetNewRandomWobbleTime also use it
    /// to keep random wobbles out of that window.
    /// </summary>
    private const float SECONDS_TO_WOBBLE = 4.0f;
    private const float WOBBLE_INTENSITY = 10.0f;
    /// <summary>
    /// Only used as an amplitude factor in UpdateWobble; OnTriggerEnter compares against its own
    /// 2.5 literal.
    /// </summary>
    private const float MIN_VELOCITY_TO_POPOUT_ON_COLLISION = 2.5f;
    /// <summary>
    /// Seconds of grounded time without user input before the ball pops, chosen by whether it is
    /// stacked.
    /// </summary>
    public float timeToPopOutUnstacked = 10;
    public float timeToPopOutStacked = 10;
    public Transform stackAnchor;
    /// <summary>
    /// Counts down in Update and reports ChallengeFarRoll once, on the frame it crosses zero.
    /// </summary>
    public float farRollTimer = 1.0f;
    public List<SnowmanVariation> snowmanVariations = new List<SnowmanVariation>();

    [SaveGameValue]
    public SheepSaveData sheepData { get; set; }
    [SaveGameValue]
    public float popoutTime { get; set; }
    [SaveGameValue]
    public float lifetime { get; set; }

    private FlipState _flipState = FlipState.kStateUnhandled;
    [SaveGameValue]
    public FlipState flipState
    {
        get
        {
            return _flipState;
        }
        set
        {
            _flipState = value;
        }
    }

    private StackState _stackState = StackState.kStateNotStacked;
    [SaveGameValue]
    public StackState stackState
    {
        get
        {
            return _stackState;
        }
        set
        {
            _stackState = value;
        }
    }
    /// <summary>
    /// -1 means no partner; SetChild sets it on the bottom ball to the top ball's save id, and
    /// OnLoad restacks when it is 0 or more.
    /// </summary>
    private long _stackedSnowballId = -1;
    [SaveGameValue]
    public long stackedSnowballId
    {
        get
        {
            return _stackedSnowballId;
        }
        set
        {
            _stackedSnowballId = value;
        }
    }

    /// <summary>
    /// -1 while unstacked; otherwise an index into snowmanVariations and mUsedVariations.
    /// </summary>
    private int _currentVariationIndex = -1;
    [SaveGameValue]
    public int currentVariationIndex
    {
        get
        {
            return _currentVariationIndex;
        }
        set
        {
            _currentVariationIndex = value;
        }
    }

    /// <summary>
    /// SpawnSheep adds heatModifier scaled by lifetime / durationForMaxHeatUpdate (capped at 1) and
    /// never lowers heat below minHeatValue. Example: heat 50, modifier -20, lifetime 30, duration
    /// 60 gives 50 - 10 = 40.
    /// </summary>
    public float heatModifier;
    public float minHeatValue;
    public float durationForMaxHeatUpdate;

    /// <summary>
    /// Points to the partner in either direction: the top from the bottom, and the bottom from the
    /// top.
    /// </summary>
    private SnowballController mStackedSnowball = null;

    private PhysicObject mPhysicObject = null;
    private ModularInputHandler mInputHandler = null;
    private BounceOnTap mBounce = null;
    private ShadowMeshGenerator mShadow = null;
    private ActivateParticlesByValue mRollParticle = null;
    private ColorizableObject mColorizable = null;
    /// <summary>
    /// Runs from 0 to 1 between mDefaultScale and targetScale.
    /// </summary>
    private float mScaleInterpolation = 0;

    public Vector3 targetScale = Vector3.zero;
    private Vector3 mDefaultScale = Vector3.zero;

    /// <summary>
    /// Input state from the previous frame, used to detect the frame a throw is released.
    /// </summary>
    private bool mHadUserInput = false;

    private int mCollisionMask = 0;
    /// <summary>
    /// popoutTime value at which the next random wobble starts; float.MaxValue disables it.
    /// </summary>
    private float mNextRandomWobbleTime = 0;
    /// <summary>
    /// Set by OnTriggerEnter and acted on in Update only once the ball is no longer held.
    /// </summary>
    private bool mCollided = false;
	
	/// <summary>
	/// Shared across all snowballs: the number of live snowmen per variation. SetChild increments
	/// it, only a bottom ball's UnStack decrements it, and Reset clears it.
	/// </summary>
	private static int[] mUsedVariations = null;

    private PlaySoundResult mRollSound = null;

	/// <summary>
	/// Consumed by SpawnSheep, which reports a ramp-solved need on the released sheep.
	/// </summary>
	private bool mCollidedWithRamp = false;

    private void Update()
    {
        lifetime += Time.deltaTime;

		// Reaching zero triggers the challenge once, because the timer is never refilled here.
		if(farRollTimer > 0) {
			farRollTimer -= Time.deltaTime;
			if(farRollTimer <= 0) {
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeFarRoll>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0,1,0));
			}
		}

        if (sheepData != null)
        {
            sheepData.sheepAge += Time.deltaTime;
        }

        // roll sounds
        float velX = mPhysicObject.GetVelocity().x;
        float absVelX = Mathf.Abs(velX);
        // Below this horizontal speed, the roll sound, throw sound and fast out-of-bounds checks
        // are all skipped.
        float minVelocityForRoll = 0.5f;

        if (absVelX > minVelocityForRoll)
        {
            // A new loop starts only when the ball is grounded and the last loop has finished;
            // otherwise the volume follows speed. Example: |vx| 1.9 gives (1.9 - 0.5) / 1.4 = 1.0,
            // and an airborne ball gets 0.
            if ((mRollSound == null || !mRollSound.ActingVariation.IsPlaying) && mPhysicObject.isGrounded)
            {
                mRollSound = MasterAudio.PlaySound3DFollowTransform("RollingSnowComplete", transform);
            }
            else if (mRollSound != null)
            {
                mRollSound.ActingVariation.AdjustVolume(mPhysicObject.isGrounded ? (absVelX - minVelocityForRoll) / 1.4f : 0f);
            }

            // Fires on the frame the input ends while the ball is airborne, because mHadUserInput
            // still holds last frame's state.
            if (!mPhysicObject.isGrounded && !mInputHandler.HasUserInput() && mHadUserInput)
            {
                MasterAudio.PlaySound3DFollowTransformAndForget("Snowball_Throw", transform);
            }

            if (mPhysicObject.isGrounded && absVelX > 2.0f)
            {
                // A fast grounded ball past the world x limits and still heading outward pops at
                // once.
                if (transform.position.x < GlobalGameObjects.WorldConstraints.worldMin.x && velX < 0
                    || transform.position.x > GlobalGameObjects.WorldConstraints.worldMax.x && velX > 0)
                {
                    PopOut();
                    return;
                }
            }
        }

        if (mRollParticle != null)
        {
            // The value is signed and 0 in the air; the emitter sits 0.25 toward the direction of
            // travel, and Mathf.Sign(0) is 1.
            float particleVelocity = mPhysicObject.isGrounded ? mPhysicObject.GetVelocity().x : 0f;
            mRollParticle.SetValue(particleVelocity);
            mRollParticle.transform.position = transform.position + new Vector3(Mathf.Sign(particleVelocity) * 0.25f, 0, 0);
        }

        // Tilt is reset to 0 each frame and only the wobble sets it again, so an airborne or held
        // ball stands upright.
        Vector3 angles = transform.localEulerAngles;
        angles.z = 0.0f;
        if (mPhysicObject.isGrounded && !mInputHandler.HasUserInput())
        {
            if (stackState == StackState.kStateNotStacked && mScaleInterpolation < 1)
            {
                // Grows by |vx| * 0.25 per second. Example: rolling at 2 reaches full size in 2 s.
                // Mathf.Lerp clamps, so a last step past 1 has no visible effect.
                UpdateScale(mScaleInterpolation + Mathf.Abs(mPhysicObject.GetVelocity().x * 0.25f * Time.deltaTime));
            }

            // Top balls skip the timer; the bottom's expiry pops both halves.
            if (stackState != StackState.kStateStackedTop)
            {
                popoutTime += Time.deltaTime;
                float totalTime = (stackState == StackState.kStateNotStacked ? timeToPopOutUnstacked : timeToPopOutStacked);

                angles.z = UpdateWobble(totalTime);

                if (popoutTime > totalTime)
                {
                    // The partner pops first, and its PopOut unstacks both, so this ball's PopOut
                    // then runs as unstacked.
                    if (mStackedSnowball != null)
                    {
                        mStackedSnowball.PopOut();
                    }

                    PopOut();
                    return;
                }
            }
        }

        transform.localRotation = Quaternion.Euler(angles);

        // A hit taken while held stays pending in mCollided and pops the ball once it is let go.
        if (mCollided && !mInputHandler.HasUserInput())
        {
            if (mStackedSnowball != null)
            {
                mStackedSnowball.PopOut();
            }
            PopOut();
            return;
        }
        else if (mPhysicObject.isSleeping && !mInputHandler.HasUserInput()
                                            && (GlobalGameObjects.SaveGameManager == null || GlobalGameObjects.SaveGameManager.FinishedLoading()))
        {
            float offset = 1.0f;

            if (transform.position.x < GlobalGameObjects.WorldConstraints.worldMin.x - offset
                || transform.position.x > GlobalGameObjects.WorldConstraints.worldMax.x + offset)
            {
                PopOut();
                return;
            }
        }

        mHadUserInput = mInputHandler.HasUserInput();
    }

    /// <summary>
    /// Returns the z tilt in degrees. During the last SECONDS_TO_WOBBLE seconds, interpolation
    /// grows from 0 to 4 and the angle is sin(4π·t)·t·2.5: two swings per second, rising to 10
    /// degrees. Example: t 3.125 gives sin(12.5π) = 1 and 7.8 degrees.
    /// </summary>
    private float UpdateWobble(float usedTime)
    {
        float result = 0;
        float interpolation = popoutTime - usedTime + SECONDS_TO_WOBBLE;

        if (interpolation > 0)
        {
            // on pop out
            result = Mathf.Sin(interpolation * Mathf.PI * WOBBLE_INTENSITY / 2.5f) * interpolation * MIN_VELOCITY_TO_POPOUT_ON_COLLISION;
        }
        else
        {
            // random shake, which is more rare
            interpolation = Mathf.Clamp01(popoutTime - mNextRandomWobbleTime);

            if (interpolation > 0)
            {
                float intensity = mNextRandomWobbleTime / usedTime;
                result = Mathf.Sin(interpolation * Mathf.PI * WOBBLE_INTENSITY / 2.5f) * Mathf.Sin(interpolation * Mathf.PI) * WOBBLE_INTENSITY * intensity * 0.75f;

                // When a wobble ends, the next one is scheduled; with float.MaxValue the clamp
                // stays at 0 and no wobble plays.
                if (interpolation >= 1)
                {
                    SetNewRandomWobbleTime();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Overwrites localScale including the x sign, so callers apply FlipToState afterwards.
    /// </summary>
    private void UpdateScale(float value)
    {
        mScaleInterpolation = value;

        Vector3 scale = mDefaultScale;
        scale.x = Mathf.Lerp(mDefaultScale.x, targetScale.x, mScaleInterpolation);
        scale.y = Mathf.Lerp(mDefaultScale.y, targetScale.y, mScaleInterpolation);
        scale.z = Mathf.Lerp(mDefaultScale.z, targetScale.z, mScaleInterpolation);

        transform.localScale = scale;
        // Updates the bounce's rest scale so that tap bounces settle at the grown size.
        mBounce.SetDefaultScale(transform.localScale);
    }

    /// <summary>
    /// Copies the live sheep's state into a new SheepSaveData; the sheep object itself is left
    /// untouched.
    /// </summary>
    public void InitWithSheep(GameObject sheep)
    {
        sheepData = new SheepSaveData();

        FlockSheep flockSheep = sheep.GetComponent<FlockSheep>();
        sheepData.name = flockSheep.Name;
        sheepData.gender = flockSheep.gender;
        sheepData.sheepAge = flockSheep.statisticsLifeTime;

        sheepData.mood = flockSheep.mood;
        sheepData.wool = flockSheep.wool;
        sheepData.reviveCount = flockSheep.reviveCount;
        sheepData.isBaby = flockSheep.IsBaby();

        flockSheep.food.CopyValuesTo<CriticalSheepValue>(ref sheepData.foodValue);
        flockSheep.water.CopyValuesTo<CriticalSheepValue>(ref sheepData.waterValue);
        flockSheep.health.CopyValuesTo<SheepValue>(ref sheepData.healthValue);
        flockSheep.love.CopyValuesTo<SheepValue>(ref sheepData.loveValue);
        flockSheep.heat.CopyValuesTo<HeatSheepValue>(ref sheepData.heatValue);
        flockSheep.energy.CopyValuesTo<EnergySheepValue>(ref sheepData.sleepValue);
        flockSheep.poison.CopyValuesTo<PoisonSheepValue>(ref sheepData.poisonValue);
        flockSheep.playValue.CopyValuesTo<PlaySheepValue>(ref sheepData.playValue);
        WoolSizeController woolSizeController = sheep.GetComponent<WoolSizeController>();
        sheepData.woolSize = woolSizeController.GetWoolSize();
        BaseAnimationController baseAnimationController = sheep.GetComponent<BaseAnimationController>();
        sheepData.woolColor = baseAnimationController.GetWoolColorType();
        sheepData.currentHat = baseAnimationController.GetHatSprite();
        sheepData.currentHatType = baseAnimationController.GetHatType();
    }

    /// <summary>
    /// Takes a baby or adult sheep from the pool at position and writes the snapshot back into it.
    /// </summary>
    private GameObject SpawnSheep(Vector3 position)
    {
        GameObject sheepPrefab = null;

        if (sheepData.isBaby)
        {
            sheepPrefab = ObjectPool.GetInstance ().GetObject (ObjectPool.ObjectType.kSheepBaby, position: position);
        }
        else
        {
            sheepPrefab = ObjectPool.GetInstance ().GetObject (ObjectPool.ObjectType.kSheepAdult, position: position);
        }

        FlockSheep flockSheep = sheepPrefab.GetComponent<FlockSheep>();
        flockSheep.Name = sheepData.name;
        flockSheep.gender = sheepData.gender;
        flockSheep.statisticsLifeTime = sheepData.sheepAge;
        flockSheep.mood = sheepData.mood;
        flockSheep.wool = sheepData.wool;
        flockSheep.reviveCount = sheepData.reviveCount;

        // Changes sheepData itself before copying, and only when heat is above minHeatValue.
        float heatValue = sheepData.heatValue.value;
        if (heatValue > minHeatValue)
        {
            sheepData.heatValue.value = Mathf.Max(minHeatValue, heatValue + heatModifier * Mathf.Clamp01(lifetime / durationForMaxHeatUpdate));
        }

        sheepData.foodValue.CopyValuesTo<CriticalSheepValue>(ref flockSheep.food);
        sheepData.waterValue.CopyValuesTo<CriticalSheepValue>(ref flockSheep.water);
        sheepData.healthValue.CopyValuesTo<HealthSheepValue>(ref flockSheep.health);
        sheepData.loveValue.CopyValuesTo<SheepValue>(ref flockSheep.love);
        sheepData.heatValue.CopyValuesTo<HeatSheepValue>(ref flockSheep.heat);
        sheepData.sleepValue.CopyValuesTo<EnergySheepValue>(ref flockSheep.energy);
        sheepData.poisonValue.CopyValuesTo<PoisonSheepValue>(ref flockSheep.poison);
        sheepData.playValue.CopyValuesTo<PlaySheepValue>(ref flockSheep.playValue);

        WoolSizeController woolSizeController = sheepPrefab.GetComponent<WoolSizeController>();
        woolSizeController.SetWoolSize(sheepData.woolSize, false);
        BaseAnimationController baseAnimationController = sheepPrefab.GetComponent<BaseAnimationController>();
        baseAnimationController.SetSheepColor(sheepData.woolColor, true);
        baseAnimationController.SetHatSprite(sheepData.currentHat, sheepData.currentHatType);

        // The flag is cleared so the ramp need is reported for just one spawn.
        if (mCollidedWithRamp)
        {
            mCollidedWithRamp = false;
            SheepNeedHandler sheepNeedHandler = sheepPrefab.GetComponent<SheepNeedHandler>();
            if (sheepNeedHandler != null)
            {
                sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kRamp);
            }
        }

        return sheepPrefab;
    }

    public void SetRollParticle(ActivateParticlesByValue rollParticle)
    {
        mRollParticle = rollParticle;
    }

    /// <summary>
    /// Call on the ball that becomes the bottom, with the top ball as other. Both halves get the
    /// same variation, with the least-used variation preferred.
    /// </summary>
    public void SetChild(SnowballController other)
    {
        int variation = GetVariationIndex();
        // Counted once per snowman; the bottom's UnStack releases it.
        mUsedVariations[variation]++;

        other.mColorizable.SetRendererToDefaultColor();
        other.mColorizable.receiveLight = false;
        other.mColorizable.receiveShadows = false;

        SetupStacking(other, StackState.kStateStackedBottom, variation);
        other.SetupStacking(this, StackState.kStateStackedTop, variation);
        other.SetParent(this);

        SaveGameObjectPool saveGameObject = other.GetComponent<SaveGameObjectPool>();
        // Gives the top ball a save id, so that after a load StackOnLoad can find it through
        // stackedSnowballId.
        if (!saveGameObject.hasUniqueId)
        {
            saveGameObject.uniqueId = Config.uniqueId;
        }
        stackedSnowballId = saveGameObject.uniqueId;

        // An existing flip, such as one restored from a save, is kept; only a fresh snowman picks
        // a random side.
        if (flipState == FlipState.kStateUnhandled)
        {
            flipState = UnityEngine.Random.value > 0.5f ? FlipState.kStateFlippedLeft : FlipState.kStateFlippedRight;
        }

        // Runs after SetupStacking, because its UpdateScale(1) resets the x sign.
        FlipToState(flipState);

        mColorizable.SetRendererToDefaultColor();
        mColorizable.UpdateColorTypes();
        mColorizable.UpdateColor();
        mBounce.SetDefaultScale(transform.localScale);
        mBounce.TriggerBounce();
    }

    /// <summary>
    /// Shared by both halves: sets the role, shows the parts, stops bouncing, sets full size,
    /// schedules a wobble with stacked ranges and puts the physics to sleep.
    /// </summary>
    private void SetupStacking(SnowballController other, StackState state, int variation)
    {
        stackState = state;
        mStackedSnowball = other;
        currentVariationIndex = variation;
        SetSnowmanParts(true, currentVariationIndex, stackState);

        mBounce.StopBounce();
        UpdateScale(1);
        SetNewRandomWobbleTime();
        mPhysicObject.Sleep();

        // Exactly one shadow stays on. An adult top on a baby bottom keeps the top's shadow; every
        // other pairing keeps the bottom's.
        if (stackState == StackState.kStateStackedBottom)
        {
            if (sheepData.isBaby && !other.sheepData.isBaby)
            {
                mShadow.SetEnabled(false);
            }
        }
        else if (stackState == StackState.kStateStackedTop)
        {
            if (sheepData.isBaby || !other.sheepData.isBaby)
            {
                mShadow.SetEnabled(false);
            }
        }
    }

    /// <summary>
    /// Snaps onto the partner's anchor and parents to it, so the top follows the bottom.
    /// </summary>
    private void SetParent(SnowballController other)
    {
        transform.position = other.stackAnchor.position;
        transform.parent = other.stackAnchor;
        transform.localRotation = Quaternion.identity;

        mBounce.SetDefaultScale(transform.localScale);
    }

    /// <summary>
    /// Right gives a negative x scale; left and unhandled give a positive one.
    /// </summary>
    private void FlipToState(FlipState state)
    {
        if (state == FlipState.kStateFlippedRight)
        {
            Vector3 scale = transform.localScale;
            scale.x = -Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
        else
        {
            Vector3 scale = transform.localScale;
            scale.x = Mathf.Abs(scale.x);
            transform.localScale = scale;
        }

        flipState = state;
    }

    private void OnGameStateChanged(StateHandler.State lastState, StateHandler.State currentState)
    {
        // Environment changes release the sheep without sideways force; subscribed in OnActivated.
        if (currentState == StateHandler.State.EnvironmentChange)
        {
            PopOut(false);
        }
    }

    private void CreatePopoutParticle()
    {
        Vector3 pos = transform.position + new Vector3(0, 0.5f, -0.25f);
        ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepSnowballPopoutParticle, position: pos);
    }

    /// <summary>
    /// No effect on an unstacked ball. Either half can start it, and the partner is unstacked too.
    /// </summary>
    public void UnStack()
    {
        if (stackState != StackState.kStateNotStacked)
        {
            UpdateScale(1);
            mShadow.SetEnabled(true);
            mShadow.SetDirty();

            if (stackState == StackState.kStateStackedTop)
            {
                // Moves the top under the bottom's parent, so it leaves the anchor.
                transform.parent = mStackedSnowball.transform.parent;

                // Only a ball that is not held is woken and kicked randomly left or right.
                if (!mInputHandler.HasUserInput())
                {
                    mPhysicObject.WakeUp();
                    mPhysicObject.PerformUpdate(true);
                    mPhysicObject.AddForce(new Vector3(UnityEngine.Random.value > 0.5f ? -2 : 2, 0.5f, -0.75f));
                }

                mColorizable.receiveLight = true;
                mColorizable.receiveShadows = true;
            }

            if (stackState == StackState.kStateStackedBottom)
            {
                mUsedVariations[currentVariationIndex]--;
            }

            if (!mInputHandler.HasUserInput())
            {
                mBounce.TriggerBounce(false);
            }

            // Runs before currentVariationIndex is reset, since it needs the index.
            SetSnowmanParts(false, currentVariationIndex, stackState);
            currentVariationIndex = -1;
            stackedSnowballId = -1;

            // Marking the ball unstacked before calling the partner ends the recursion: the
            // partner's call back into this ball finds kStateNotStacked and returns.
            stackState = StackState.kStateNotStacked;
            FlipToState(FlipState.kStateUnhandled);

            // Uses the now-unstacked limit. Example: timeToPopOutUnstacked 10 caps popoutTime at
            // 5.5, so a freed half does not pop at once.
            ClampTimer();

            if (mStackedSnowball != null)
            {
                mStackedSnowball.UnStack();
                mStackedSnowball = null;
            }

            mColorizable.SetRendererToDefaultColor();
            mColorizable.UpdateColorTypes();
            mColorizable.UpdateColor();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Reacts only to layers in mCollisionMask. Shift binds tighter than &, so this tests the
        // layer's bit.
        if ((1 << other.gameObject.layer & mCollisionMask) > 0)
        {
            float sqrMaxVelocity = 2.5f * 2.5f;

            Vector3 collisionVelocity = mPhysicObject.GetVelocity();
            // This ball's own speed above 2.5: a ramp lifts it, gives the sheep +5 mood and
            // reports a challenge, while anything else counts as a crash.
            if (collisionVelocity.sqrMagnitude > sqrMaxVelocity)
            {
                if (other.CompareTag("Ramp"))
                {
                    mCollidedWithRamp = true;
                    mPhysicObject.AddForce(Vector3.up * 3.0f);
                    sheepData.mood += 5;	
				    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeRamp>(1, true, ItemEnum.PlaceHolder, gameObject.transform.position + Checkmark.OFFSET_SHEEP);
                }
                else
                {
                    mCollided = true;
                }
            }
            else if (other.CompareTag("Sheep") || other.CompareTag("Snowball"))
            {
                // For a slow ball, the other body's speed decides instead; a StateRoll force takes
                // precedence over its physics velocity.
                StateRoll stateRoll = other.GetComponent<StateRoll>();
                Vector3? vel = null;

                if (stateRoll != null)
                {
                    vel = stateRoll.force;
                }
                else
                {
                    PhysicObject physic = other.GetComponent<PhysicObject>();

                    if (physic != null)
                    {
                        vel = physic.GetVelocity();
                    }
                }

                if(vel.HasValue)
                {
                    // Top balls ignore these hits; a bottom hit this way also reports a snowman
                    // roll challenge.
                    if(vel.Value.sqrMagnitude > sqrMaxVelocity && stackState != StackState.kStateStackedTop)
                    {
                        mCollided = true;

                        if (stackState == StackState.kStateStackedBottom) {
                            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSnowmanRoll>(1, true, ItemEnum.PlaceHolder, other.transform.position + Checkmark.OFFSET_SHEEP);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Caps popoutTime 4.5 s before the current limit, before the final wobble window begins.
    /// </summary>
    public void ClampTimer()
    {
        float totalTime = (stackState == StackState.kStateNotStacked ? timeToPopOutUnstacked : timeToPopOutStacked);
        popoutTime = Mathf.Min(popoutTime, totalTime - SECONDS_TO_WOBBLE - 0.5f);
    }

    /// <summary>
    /// Only the two stacked roles show parts; for kStateNotStacked nothing changes. The index must
    /// be valid.
    /// </summary>
    private void SetSnowmanParts(bool active, int index, StackState forState)
    {
        switch (forState)
        {
            case StackState.kStateStackedTop:
                {
                    if (active)
                    {
                        // Played only when a top is being set up, so each snowman plays it once.
                        MasterAudio.PlaySound3DAtVector3AndForget("Snowman", transform.position, 1f, null, 0f, "sfx_snowman_create");
                    }

                    for (int i = 0; i < snowmanVariations[index].partsTop.Count; ++i)
                    {
                        snowmanVariations[index].partsTop[i].SetActive(active);
                    }
                    break;
                }
            case StackState.kStateStackedBottom:
                {
                    for (int i = 0; i < snowmanVariations[index].partsBottom.Count; ++i)
                    {
                        snowmanVariations[index].partsBottom[i].SetActive(active);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Ignored while a save is loading. Top balls spawn higher and are thrown harder; without
    /// horizontal force, a top goes straight up and others are pushed down.
    /// </summary>
    private void PopOut(bool addHorizontalForce = true)
    {
        if (GlobalGameObjects.SaveGameManager != null && !GlobalGameObjects.SaveGameManager.FinishedLoading())
        {
            return;
        }

        Vector3 position = transform.position;

        Vector3 force = Vector3.zero;

        if (stackState == StackState.kStateStackedTop)
        {
            position += new Vector3(0, 0.5f, 0);

            if (addHorizontalForce)
            {
                // Mathf.Sign of a random value around 0 picks left or right.
                force = new Vector3(Mathf.Sign(UnityEngine.Random.value - 0.5f) * 3, 3, 0);
            }
            else
            {
                force = new Vector3(0, 5f, 0);
            }
        }
        else
        {
            position += new Vector3(0, 0.25f, 0);

            if (addHorizontalForce)
            {
                force = new Vector3(Mathf.Sign(UnityEngine.Random.value - 0.5f) * 1.0f, 1.5f, 0);
            }
            else
            {
                force = new Vector3(0, -1f, 0);
            }
        }

        MasterAudio.PlaySound3DAtVector3AndForget("Snowball_Dissolve", transform.position);

        GameObject sheep = SpawnSheep(position);
        SheepStateMachine stateMachine = sheep.GetComponent<SheepStateMachine>();
        // The sheep is forced into a falling state carrying the computed force.
        StateFalling fallingState = sheep.AddComponent<StateFalling>();
        fallingState.force = force;
        stateMachine.ForceState(fallingState);
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSnowballRescue>(1, true, ItemEnum.PlaceHolder, sheep.transform.position + Checkmark.OFFSET_SHEEP);

        mRollParticle.StopAndDestroy();
        CreatePopoutParticle();
        // Unstacking before pooling frees the partner link and the variation count.
        if (stackState != StackState.kStateNotStacked)
        {
            UnStack();
        }

        ObjectPool.GetInstance().PoolObject (gameObject, ObjectPool.ObjectType.kSheepSnowball, sheepData.isBaby ? 1 : 0, true);
    }

    /// <summary>
    /// Unstacked balls wobble again after 2 to 4 s, stacked ones after 6 to 10 s. Example: limit
    /// 10, popoutTime 3, +3 gives 6, and 6 + 1 &gt; 10 - 4, so the wobble is disabled.
    /// </summary>
    public void SetNewRandomWobbleTime()
    {
        float totalTime = 0;

        if (stackState == StackState.kStateNotStacked)
        {
            mNextRandomWobbleTime = popoutTime + UnityEngine.Random.Range(2.0f, SECONDS_TO_WOBBLE);
            totalTime = timeToPopOutUnstacked;
        }
        else
        {
            mNextRandomWobbleTime = popoutTime + UnityEngine.Random.Range(SECONDS_TO_WOBBLE * 1.5f, WOBBLE_INTENSITY);
            totalTime = timeToPopOutStacked;
        }

        if (mNextRandomWobbleTime + 1 > totalTime - SECONDS_TO_WOBBLE)
        {
            mNextRandomWobbleTime = float.MaxValue;
        }
    }

    /// <summary>
    /// 5% of the time returns any index. Otherwise it picks randomly among the least-used
    /// variations. Example: counts [2,0,1,0] give 1 or 3. Needs at least one variation.
    /// </summary>
    private int GetVariationIndex()
    {
        if (UnityEngine.Random.value > 0.95f)
        {
            return UnityEngine.Random.Range(0, mUsedVariations.Length);
        }

        int minVariations = int.MaxValue;
        List<int> minVariationsIndex = new List<int>();

        for (int i = 0; i < mUsedVariations.Length; ++i)
        {
            if (mUsedVariations[i] < minVariations)
            {
                minVariations = mUsedVariations[i];
                minVariationsIndex.Clear();
                minVariationsIndex.Add(i);
            }
            else if (mUsedVariations[i] == minVariations)
            {
                minVariationsIndex.Add(i);
            }
        }

        return minVariationsIndex[UnityEngine.Random.Range(0, minVariationsIndex.Count)];
    }

    public void HitByThunder()
    {
        // A ball that is held is not affected by thunder.
        if (!mInputHandler.HasUserInput())
        {
            if (mStackedSnowball != null)
            {
                mStackedSnowball.PopOut();
            }
            PopOut();
        }
    }

    public void OnTapped()
    {
        // Tapping pops both halves, even while held.
        if (mStackedSnowball != null)
        {
            mStackedSnowball.PopOut();
        }

        PopOut();
    }

    public int GetHighlightMask()
    {
        // Only unstacked, resting balls can be highlighted.
        return (stackState == StackState.kStateNotStacked && mPhysicObject.isSleeping) ? HighlightProperties.HIGHLIGHT_SNOWBALL : 0;
    }

    public void OnLoad(List<Type> attributes)
    {
        // The roll particle is created again and excluded from saving, so it is not saved
        // alongside the snowball.
        GameObject obj = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepSnowballRollParticle, position: transform.position);
        mRollParticle = obj.GetComponent<ActivateParticlesByValue>();
        obj.GetComponent<SaveGameObjectPool>().save = false;

        UpdateScale(1);

        // Stacking waits until loading has finished, so that the partner object exists.
        if (stackedSnowballId >= 0)
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += StackOnLoad;
        }
    }

    private void StackOnLoad()
    {
        GameObject obj = SaveGameObjectPool.GetGameObjectByUniqueId(stackedSnowballId);
        // SetChild selects the variation again through GetVariationIndex.
        SetChild(obj.GetComponent<SnowballController>());
        mScaleInterpolation = 1;

        // Unsubscribes, so stacking runs once per load.
        GlobalGameObjects.SaveGameManager.OnFinishedLoading -= StackOnLoad;
    }

    /// <summary>
    /// Resets per-use state, because pooled objects are reused; a new ball starts at its default
    /// scale.
    /// </summary>
    public void OnActivated()
    {
        popoutTime = 0;
        lifetime = 0;
        SetNewRandomWobbleTime();
        stackedSnowballId = -1;
        currentVariationIndex = -1;
        flipState = FlipState.kStateUnhandled;
        mCollided = false;
        UpdateScale(0);  
        CreatePopoutParticle();

        // OnDeactivated undoes both of these registrations.
        GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
        GlobalGameObjects.FlockManager.RegisterSheepObject();
    }

    public void OnDeactivated()
    {
        GlobalGameObjects.FlockManager.UnRegisterSheepObject();
        GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
    }

    public void OnCreated()
    {
        // The first created snowball sizes the shared counts from its own variation list.
        if (mUsedVariations == null)
        {
            mUsedVariations = new int[snowmanVariations.Count];
        }

        mInputHandler = GetComponent<ModularInputHandler>();
        mPhysicObject = GetComponent<PhysicObject>();
        mBounce = GetComponent<BounceOnTap>();
        mShadow = GetComponent<ShadowMeshGenerator>();

        mColorizable = GetComponent<ColorizableObject>();

        // The scale at creation becomes the base that every reuse starts from.
        mDefaultScale = transform.localScale;
        mCollisionMask = LayerMask.GetMask("CollideWithSheep", "CollisionObject3D");
    }

    public int GetPoolPriority() {
        return 1;
    }

	public static void Reset()
	{
		// The next OnCreated allocates a fresh count array.
		mUsedVariations = null;
	}
}
