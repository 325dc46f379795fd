/*
 * Drives a sheep's roll. On entry it hides the normal body, spawns a rolling sprite prefab
 * parented to the sheep, turns the incoming force into a launch speed and subscribes
 * HandleCollisions to collision updates. Each LateUpdate decays that force, steers the SheepMover,
 * handles ramps and world edges, and keeps recent x motion in a ring buffer. HandleCollisions sets
 * the crash and ramp flags that LateUpdate reads. Once crashed and either grounded or stalled, the
 * roll hands over to StateLanding, and EndState restores the body, unsubscribes and reports
 * progress. The attribute ties the winter environment to an extension whose UpdateExtension can
 * end the roll early.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[StateExtensionAttribute(Environments.kWinter, typeof(StateExtensionRollWinter))]
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateRoll")]
public class StateRoll : ISheepStateExtendable<StateRoll> {
    // Constants that define the behaviour of the roll
    private const float PLAY_VALUE_CHANGE = 5;
    /// <summary>
    /// Launch speed range. BeginState maps the drag ratio onto this interval, so a roll starts with
    /// an x force between 6 and 9.
    /// </summary>
    private const float MINIMUM_FORCE = 6.0f;
    private const float MAXIMUM_FORCE = 9.0f;
    /// <summary>
    /// Average x speed, in units per second, below which the roll counts as stalled once the sample
    /// buffer has filled.
    /// </summary>
    private const float MIN_SPEED = 5f;
    /// <summary>
    /// Force lost per second while not on a ramp; a launch at 9 runs down to zero in 3 seconds.
    /// </summary>
    private const float SPEED_DECREASE_VALUE = 3f;

    // Data used while using the State
    public Vector3 force = Vector3.zero;
    /// <summary>
    /// X position at the last recorded sample; LateUpdate subtracts it from the current x to get
    /// each frame's displacement.
    /// </summary>
    private float mLastPosX = 0;
    /// <summary>
    /// Counts down one second of active rolling. The far-roll challenge is reported when it first
    /// crosses zero, and only once, because the timer is no longer positive after that.
    /// </summary>
    private float mFarRollTimer = 1;

    private SheepMover mSheepMover;
    private GameObject mRollSheep;

    /// <summary>
    /// One frame's sample: the x displacement and the frame time it took.
    /// </summary>
    private struct MovementDelta {
        public float deltaX;
        public float time;

        public MovementDelta(float _d, float _t) {
            deltaX = _d;
            time = _t;
        }
    }
    /// <summary>
    /// Ring buffer of the last ten samples. GetMovementDelta divides their summed displacement by
    /// their summed time to get an average speed.
    /// </summary>
    private MovementDelta[] mDelta = new MovementDelta[10];
    private int mDeltaIndex = 0;
    /// <summary>
    /// Samples recorded so far; the stall check waits until this exceeds the buffer length.
    /// </summary>
    private int mTrackedFrames = 0;
    /// <summary>
    /// Sprites of the roll prefab, kept so SetColor can reuse them.
    /// </summary>
    private SheepSprite[] mSheepSprite;
    /// <summary>
    /// Object hidden while rolling and shown again in EndState.
    /// </summary>
    private GameObject mChild;
    private ColorizableSheep mColorizableSheep;
    /// <summary>
    /// Set by a blocking collision, a world-edge overrun or a stall. Once true, HandleCollisions
    /// ignores new contacts and LateUpdate waits for ground contact or near-zero speed before
    /// switching to StateLanding.
    /// </summary>
    private bool mCrashed = false;
    /// <summary>
    /// Distance and time since the roll began; HandleCollisions uses them to ignore most contacts
    /// right at launch.
    /// </summary>
    private float mMovedDistance = 0f;
    private float mTimeActive = 0;
    /// <summary>
    /// Set by HandleCollisions when a ramp lies ahead and cleared by LateUpdate after use, so it
    /// stays true only while ramp contacts keep arriving.
    /// </summary>
    private bool mCollidesWithRamp = false;
    /// <summary>
    /// Previous frame's ramp flag. A change from true to false marks leaving a ramp.
    /// </summary>
    private bool mCollidedWithRampLastFrame = false;

    /// <summary>
    /// Remaining far-roll time; it can be slightly negative after expiring.
    /// </summary>
    public float GetFarRollTimer() {
        return mFarRollTimer;
    }

    /// <summary>
    /// Only player input or a forced abort may interrupt a roll; other states and shop items
    /// cannot.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType) {
        switch (abortType) {
            case AbortType.kAbortByState:
            case AbortType.kAbortByShopItem:
                return false;
            case AbortType.kAbortByInput:
            case AbortType.kAbortForced:
                return true;
        }
        return false;
    }

    protected override void SetEnergyFactor() {
        mFlockSheep.energyFactor = 2f;
    }

    protected override void BeginState(ISheepState previousState) {
        /*
         This method sets up the state. This includes:
            - Retrieving initial information which is needed during the state.
             (for example retrieving a reference to a component)
            - Resetting variables (old data should not be remembered)
            - Starting animations.
         */
        // Retrieve references to required components.
        mSheepMover = GetComponent<SheepMover>();

        // For babies the parent of the body part is hidden instead of the body part itself.
        mChild = GetComponentInChildren<SheepPartBody>().gameObject;
        //Ugly hack which /should not be here/:
        if(mSheepAnimationController.isBaby)
        {
            mChild = mChild.transform.parent.gameObject;
        }

        mChild.SetActive(false);
        mColorizableSheep = GetComponent<ColorizableSheep>();
        // Paired with the removal in EndState; without it HandleCollisions would keep running
        // after the roll ends.
        GetComponent<SheepEventController>().OnCollisionUpdate += HandleCollisions;

        if (mSheepAnimationController.isBaby) {
            GameObject toSpawn = GlobalGameObjects.PrefabPreloader.GetPrefab("Sheep/prefab_sheep_baby_roll");
            // The roll visual is spawned at the sheep, tilted 12 degrees about x and parented so
            // it follows the sheep; EndState destroys it.
            mRollSheep = Instantiate(toSpawn, transform.position, Quaternion.Euler(12, 0, 0)) as GameObject;
            mRollSheep.transform.parent = transform;
            mRollSheep.transform.localScale = Vector3.one;
        }
        else {
            GameObject toSpawn = GlobalGameObjects.PrefabPreloader.GetPrefab("Sheep/prefab_sheep_man_roll");
            mRollSheep = Instantiate(toSpawn, transform.position, Quaternion.Euler(12, 0, 0)) as GameObject;
            mRollSheep.transform.parent = transform;
            mRollSheep.transform.localScale = Vector3.one;
            // Only the adult roll visual is shifted a quarter unit left of the sheep.
            mRollSheep.transform.localPosition -= new Vector3(0.25f, 0f, 0f);
        }
        var woolSizeController = GetComponent<WoolSizeController>();
        WoolSizeController.WoolSize woolSize = woolSizeController.GetWoolSize();

        Animator animator = mRollSheep.GetComponent<Animator>();
        if (mSheepAnimationController.isBaby) {
            animator.Play("babyanimation_roll");
        }
        else {
            WoolSpriteProvider woolSpriteProvider = GlobalGameObjects.WoolSpriteProvider;
            SheepPartBody body = mRollSheep.GetComponentInChildren<SheepPartBody>();
            SpriteRenderer renderer = body.GetComponent<SpriteRenderer>();
            renderer.sprite = woolSpriteProvider.GetRollSpriteForWoolSize(woolSize);

            // A naked body is marked as the default sprite type so SetColor leaves it untinted;
            // any wool marks it as wool so it takes the wool colour.
            if (woolSize == WoolSizeController.WoolSize.kSizeNone) {
                body.GetComponent<SheepSprite>().spriteType = SheepSprite.SheepSpriteType.kDefault;
            }
            else {
                body.GetComponent<SheepSprite>().spriteType = SheepSprite.SheepSpriteType.kWool;
            }

            if (woolSize > WoolSizeController.WoolSize.kSizeNone) {
                animator.Play("man_roll_wooled");
                body.transform.Translate(0, 0, -0.0001f);
            }
            else {
                animator.Play("roll_naked");
            }
        }

        Material sharedSheepMaterial = mSheepAnimationController.sharedMaterial;
        mSheepSprite = mRollSheep.GetComponentsInChildren<SheepSprite>();
        foreach (SheepSprite sprite in mSheepSprite) {
            sprite.spriteRenderer.sharedMaterial = sharedSheepMaterial;
        }

        SetColor();

        // Retrieve drag length and set the force.
        StateUserInputRoll userInputRoll = previousState as StateUserInputRoll;
        // Without a StateUserInputRoll before it, the drag length is 1, so force.x is read
        // directly as the ratio.
        float dragLength = userInputRoll != null ? userInputRoll.GetMaxDragLength() : 1;
        float sign = force.x < 0 ? -1 : 1;
        // Mathf.Lerp clamps factor to 0..1, so the launch stays between 6 and 9. Example: force.x
        // of -3 with a max drag of 4 gives factor 0.75 and force.x = -(6 + 0.75 * 3) = -8.25. A
        // zero force gives sign 1 and a rightward launch at 6.
        float factor = Mathf.Abs(force.x) / dragLength;
        force.x = sign * Mathf.Lerp(MINIMUM_FORCE, MAXIMUM_FORCE, factor);
        force.y = 0;
        force.z = 0;
        // This value is not clamped. Factor 0.75 gives 1.625, and a factor above 1 pushes the
        // speed past 1.75.
        animator.speed = 1.25f + (factor * 0.5f);

        // Start movement.
        mLastPosX = transform.position.x;
        // Faces the sheep along the launch direction.
        mSheepMover.TurnAround(force.x > 0, true);

        // Reset the delta-container.
        for (int i = 0; i < mDelta.Length; i++) {
            mDelta[i] = new MovementDelta(0, 0);
        }

        mColorizableSheep.UpdateSprites();
        GetComponent<SheepSoundController>().PlaySound(SheepSoundController.SheepSoundType.kRolling);
        // The enlarged collider stays active until EndState deactivates it.
        GetComponent<CollisionController>().ActivateIncreasedCollider();

        base.BeginState(previousState);
    }

    protected override void EndState(ISheepState nextState) {
        /*
         This method cleans up the state. Make sure you remove receipted
         messages (listeners and delegates), return to a previous behaviour
         mode and possibly a previous animation.
         */
        TutorialSystem.GetInstance().FinishTutorial<TutorialRollSheep>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
        // Roll challenges are reported whenever the state ends, however it ended.
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepRoll>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystarSingle>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);

        DestroyImmediate(mRollSheep);
        mChild.SetActive(true);
        GetComponent<SheepEventController>().OnCollisionUpdate -= HandleCollisions;
        mSheepMover.StopMovement();
        // Each finished roll raises play value by 5.
        GetComponent<FlockSheep>().playValue.value += PLAY_VALUE_CHANGE;
        ModularInputHandler input = GetComponent<ModularInputHandler>();
        // The input mode is cleared only when no user input is pending.
        if (input != null && !input.HasUserInput()) {
            input.inputMode = ModularInputHandler.InputMode.kModeNone;
        }
        mColorizableSheep = GetComponent<ColorizableSheep>();
        mColorizableSheep.UpdateSprites();
        GetComponent<SheepSoundController>().StopSound();
        GetComponent<CollisionController>().DeactivateIncreasedCollider();
        SheepNeedHandler needHandler = GetComponent<SheepNeedHandler>();
        if (needHandler != null) {
            needHandler.OnNeedSolved(SheepNeedSolution.Solution.kRoll);
        }

        base.EndState(nextState);

        // Force is cleared after the base cleanup, so the next roll starts from zero unless a
        // caller sets force before BeginState.
        force = Vector3.zero;
        mLastPosX = 0;
    }

    private void LateUpdate() {
        // Skips frames after the state has ended and paused frames; a zero delta time would
        // otherwise add an empty sample.
        if (HasEnded() || Time.deltaTime == 0) {
            return;
        }

        // In that case the roll is ended through the state machine, so EndState's cleanup still
        // runs.
        if (UpdateExtension()) {
            // State has taken control of update, return early.
            mSheepStateMachine.EndState();
            return;
        }

        mTimeActive += Time.deltaTime;

        if (mFarRollTimer > 0) {
            mFarRollTimer -= Time.deltaTime;
            if (mFarRollTimer <= 0)
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeFarRoll>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1f, 0));
        }

        // The body is hidden again every frame for as long as the roll lasts.
        mChild.SetActive(false);
        // The direction uses the force as it was before this frame's decay below.
        Vector3 dir = force / mSheepMover.speed;

        // Leaving a ramp, not touching it, gives the mood bonus and ramp progress.
        if (mCollidedWithRampLastFrame && !mCollidesWithRamp) {
            mFlockSheep.mood += 5f;
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeRamp>(1, true, ItemEnum.PlaceHolder, gameObject.transform.position + Checkmark.OFFSET_SHEEP);
            GetComponent<SheepNeedHandler>().OnNeedSolved(SheepNeedSolution.Solution.kRamp);
        }
        mCollidedWithRampLastFrame = mCollidesWithRamp;

        // On a ramp the vertical component is set to 3 and no decay is applied. The flag is
        // cleared here, so the next collision update has to set it again.
        if (mCollidesWithRamp) {
            dir.y = 3;
            mCollidesWithRamp = false;
        }
        else if (force.x > 0) {
            // Decay moves the force toward zero and clamps it there, so it never flips direction.
            // Example: 8.25 loses 3 per second and stops after 2.75 seconds.
            force.x -= SPEED_DECREASE_VALUE * Time.deltaTime;
            force.x = Mathf.Max(force.x, 0);
        }
        else if (force.x < 0) {
            force.x += SPEED_DECREASE_VALUE * Time.deltaTime;
            force.x = Mathf.Min(force.x, 0);
        }

        mSheepMover.SetDirection(dir);

        mSheepEventController.Throw("OnSheepRolling");
        float movedX = GetMovementDelta();

        // If the sheep is past the left or right world edge and still heading outward, the roll is
        // marked crashed and the force is cut to a fifth, for example -8 to -1.6.
        if ((transform.position.x < GlobalGameObjects.WorldConstraints.worldMin.x && force.x < 0) ||
            (transform.position.x > GlobalGameObjects.WorldConstraints.worldMax.x && force.x > 0)) {
            mCrashed = true;
            force.x *= 0.2f;
        }


        // If the movement has been too slow for a longer period of time.
        if (mTrackedFrames > mDelta.Length && Mathf.Abs(movedX) < MIN_SPEED) {
            mCrashed = true;
        }

        // A crash is resolved only on the ground or when the sheep is almost still, so a sheep in
        // the air keeps moving until it lands or stops.
        bool shouldCrash = mSheepMover.isGrounded || (Mathf.Abs(movedX) < 0.001f);
        if (mCrashed && shouldCrash) {
            // StateLanding receives the remaining x force.
            StateLanding state = gameObject.AddComponent<StateLanding>();
            state.forceX = force.x;
            mSheepStateMachine.ForceState(state);
        }
        else {
            // Do movement checks and update variables used in checks.
            float curMovementDelta = transform.position.x - mLastPosX;
            mMovedDistance += Mathf.Abs(curMovementDelta);
            mDelta[mDeltaIndex] = new MovementDelta(curMovementDelta, Time.deltaTime);
            // The write index wraps from 9 back to 0.
            mDeltaIndex = mDeltaIndex == mDelta.Length - 1 ? 0 : mDeltaIndex + 1;
            mLastPosX = transform.position.x;
            mTrackedFrames++;
        }
    }

    /// <summary>
    /// Handles one update's batch of collisions from SheepEventController. The crash check is made
    /// only at the top, so every qualifying contact in a batch is still processed after one of them
    /// causes a crash.
    /// </summary>
    private void HandleCollisions(List<CollisionInformation> collisions) {
        if (mCrashed) {
            return;
        }

        for (int i = 0; i < collisions.Count; i++) {
            // Contacts on the CollisionObject3D layer always count. Others count only after the
            // sheep has moved more than 0.15 units and been active longer than one fixed step, so
            // overlaps at launch are ignored.
            if (collisions[i].gameObject.layer == LayerMask.NameToLayer("CollisionObject3D")
               || (mMovedDistance > 0.15f && mTimeActive > Time.fixedDeltaTime)) {
                if (collisions[i].gameObject.CompareTag("Ramp")) {
                    Vector3 dist = gameObject.transform.position - collisions[i].gameObject.transform.position;
                    // A ramp counts only within 0.5 units in z and ahead in the direction of
                    // travel; Mathf.Sign returns 1 for zero, so a zero force counts as rightward.
                    if (Mathf.Abs(dist.z) <= 0.5f) {
                        if(Mathf.Sign(collisions[i].gameObject.transform.position.x - transform.position.x) == Mathf.Sign(force.x)) {
                            mCollidesWithRamp = true;
                        }
                    }
                }
                else {
                    bool crash = false;
                    // A new contact always crashes. A continuing contact crashes only while the
                    // sheep is still short of a point a quarter of the obstacle's width before its
                    // center. Example: center 10 and size 4, moving right, crashes while x < 9.
                    if (collisions[i].collisionState == CollisionInformation.CollisionState.kEnter) {
                        crash = true;
                    }
                    if (collisions[i].collisionState == CollisionInformation.CollisionState.kUpdate) {
                        if ((force.x > 0 && transform.position.x < collisions[i].center.x - collisions[i].size.x * 0.25f) ||
                            (force.x < 0 && transform.position.x > collisions[i].center.x + collisions[i].size.x * 0.25f)) {
                            crash = true;
                        }
                    }
                    if (crash) {
                        mCrashed = true;
                        force.x = 0;

                        SheepStateMachine fsm = collisions[i].gameObject.GetComponentInParent<SheepStateMachine>();
                        if (fsm != null) {
                            // Another sheep is knocked over only if it has no current state or one
                            // that can be crashed, and it has no user input.
                            if (fsm.GetCurrentState() == null || fsm.GetCurrentState().CanBeCrashed()) {
                                ModularInputHandler input = fsm.gameObject.GetComponent<ModularInputHandler>();
                                if (!input.HasUserInput()) {
                                    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeHitSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                                    fsm.ForceState(fsm.gameObject.AddComponent<StateCrashed>());
                                }
                            }
                        }

                        Prop prop = collisions[i].gameObject.GetComponentInParent<Prop>();
                        if (prop != null) {
                            InteractiveProp dialogProp = prop.GetComponentInChildren<InteractiveProp>();
                            BounceOnTap bounceOnTap = prop.GetComponentInChildren<BounceOnTap>();
                            RollTarget rollTarget = prop.GetComponentInChildren<RollTarget>();

                            // Only one reaction fires, checked in this order: roll target,
                            // interactive prop, bounce. isFromLit is true when the sheep is to the
                            // right of the prop.
                            if (rollTarget != null) {
                                bool isFromLit = transform.position.x > prop.transform.position.x ? true : false;
                                rollTarget.Bounce(isFromLit);
                            }
                            else if (dialogProp != null) {
                                dialogProp.OnTapped();
                            }
                            else if (bounceOnTap != null) {
                                bounceOnTap.TriggerBounce(false, 0.25f, 1.1f);
                            }

                            if (prop.poolType == ObjectPool.ObjectType.kPropParrot) {
                                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeParrotRoll>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                            }
                            else if (prop.poolType == ObjectPool.ObjectType.kPropPinwheel) {
                                GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.sheephitthefan", 1);
                            }
                        } 
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tints only wool-type sprites with the sheep's wool colour; default-type sprites keep their
    /// own colour.
    /// </summary>
    private void SetColor() {
        Color color = mSheepAnimationController.GetWoolColor();

        /*
         We keep an array with all sprites that can change color, this is the reference
         to that collection, using it we can remove the need for creating a new collection
         every time the player uses the Roll-functionality.
         */
        foreach (SheepSprite sprite in mSheepSprite) {
            if (sprite.spriteType == SheepSprite.SheepSpriteType.kWool) {
                sprite.spriteRenderer.color = color;
            }
        }
    }

    /// <summary>
    /// Returns the average x speed over the buffered samples in units per second. With no recorded
    /// time, as in a freshly cleared buffer, it returns the raw sum, which is zero.
    /// </summary>
    private float GetMovementDelta() {
        // Sum up the deltas and the time passed since the deltas started.
        float delta = 0;
        float time = 0;
        for (int i = 0; i < mDelta.Length; i++) {
            delta += mDelta[i].deltaX;
            time += mDelta[i].time;
        }
        if (time > 0) {
            delta /= time;
        }
        return delta;
    }

    public override bool AllowThoughtBubble() {
        return false;
    }
}
