/*
 * Simulates a swing whose seat angle on mSwingRoot is driven frame by frame by the UpdateWithUser
 * coroutine. Only one copy runs at a time, tracked in mSwingAction. SetUser seats a StateUseSwing
 * rider and either starts the coroutine or raises the running velocity to at least MIN_VELOCITY.
 * Taps while ridden queue a short boost or brake that the coroutine consumes, and taps on an empty
 * swing give it a small push. The coroutine adds a constant pull toward the bottom plus boost and
 * damping, records the peak at each reversal, reports full loops, and keeps the rider on its
 * anchor. Once stopping is requested or the rider leaves, it damps out, rests the swing near 0°
 * and clears mSwingAction.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;

public class SwingController : Toy, Highlightable, IResetable {
    /// <summary>
    /// Peak strengths of a tap boost (positive) and brake (negative). Each fades out linearly over
    /// BOOST_DURATION seconds.
    /// </summary>
    private const float MAX_BOOST_POWER = 350f;
    private const float MAX_BREAK_POWER = -350f;
    private const float BOOST_DURATION = 0.25f;
    /// <summary>
    /// Velocities are in degrees per second because they are added straight to the z euler angle.
    /// The per-swing velocity cap stays between these two bounds.
    /// </summary>
    private const float MIN_VELOCITY = 120f;
    private const float MAX_VELOCITY = 280f;
    /// <summary>
    /// Braking on a tap needs a last peak beyond this angle. Outside a boost, damping applies only
    /// while the wrapped angle is above it.
    /// </summary>
    private const float DEFAULT_ANGLE = 50f;

    private StateUseSwing mUser;
    private LongPressable mLongPressable;

    private bool mStopSwinging;

    private Transform mSwingRoot;

    private Transform mAnchorLeft;
    private Transform mAnchorRight;
    private Transform mAnchorBaby;

    private Transform mUsedAnchor;

    private ShadowMeshGenerator mShadow;

    /// <summary>
    /// Signed wrapped angle at the last reversal, i.e. the peak of the previous swing, which scales
    /// tap strength.
    /// </summary>
    private float mMaxAngle;
    private float mBoostForce;
    private float mBoostTimer;
    /// <summary>
    /// Velocity cap for the current swing, rebuilt at each reversal from the previous swing's top
    /// speed.
    /// </summary>
    private float mMaxVelocity;
    private bool mIsLooping;
    /// <summary>
    /// Reset for each new rider; analytics are captured from the second reversal on.
    /// </summary>
    private int mNumberOfDirectionChanges;

    private float mForce;
    private float mAcceleration;
    private float mVelocity;

    private IEnumerator mSwingAction;

    private void Awake() {
        ShowTutorialOnUnlock<TutorialSwing>();
    }

    protected override void Start() {
        base.Start();

        mLongPressable = GetComponent<LongPressable>();

        mShadow = GetComponentInChildren<ShadowMeshGenerator>();

        mSwingRoot = transform.Find("Root/SwingRoot");
        mAnchorLeft = mSwingRoot.transform.Find("Swing/SheepAnchorLeft");
        mAnchorRight = mSwingRoot.transform.Find("Swing/SheepAnchorRight");
        mAnchorBaby = mSwingRoot.transform.Find("Swing/SheepAnchorBaby");
    }

    public override bool CanBeUsed(Vector3 position) {
        return base.CanBeUsed(position) && mUser == null;
    }

    public void SetUser(StateUseSwing user) {
        var previousUser = mUser;
        mUser = user;
        if (user != null) {
            mLongPressable.EnableLongpress(false);
            if (mUser.GetComponent<BaseAnimationController>().isBaby) {
                mUsedAnchor = mAnchorBaby;
            } else {
                // A mirrored sheep (negative x scale) sits on the left anchor, others on the
                // right; babies always use the baby anchor.
                mUsedAnchor = mUser.transform.localScale.x < 0.0f ? mAnchorLeft : mAnchorRight;
            }
            mStopSwinging = false;
            mNumberOfDirectionChanges = 0;
            if (mSwingAction == null) {
                mSwingAction = UpdateWithUser(MIN_VELOCITY);
                StartCoroutine(mSwingAction);
            } else {
                // Raises the running speed to at least 120 and keeps its direction: -50 becomes
                // -120, while 200 stays 200.
                mVelocity = mVelocity < 0.0f ? Mathf.Min(mVelocity, -MIN_VELOCITY) : Mathf.Max(mVelocity, MIN_VELOCITY);
            }
        } else {
            mLongPressable.EnableLongpress(true);
            if (mDecayHandler != null && previousUser != null) {
                // Wear on the swing grows with ride time, one unit per 30 seconds of the rider's
                // state.
                mDecayHandler.OnObjectUse(previousUser.GetCurrentDuration() / 30.0f);
            }
        }
    }

    public void OnTapped(bool showHitFeedback = true) {
        float currentAngle = mSwingRoot.localRotation.eulerAngles.z;
        currentAngle = Mathf.Abs(currentAngle);
        // Euler z lies in 0..360 and is wrapped to a signed angle, so 350 becomes -10.
        currentAngle = currentAngle > 180.0f ? currentAngle - 360.0f : currentAngle;
        if (mUser != null && mStopSwinging == false) {
            // Equal signs mean the seat is still climbing away from the bottom, and a tap then
            // counts as a failure.
            if (Mathf.Sign(currentAngle) == Mathf.Sign(mVelocity)) {
                if (Mathf.Abs(mMaxAngle) > DEFAULT_ANGLE) {
                    // The brake is strongest at the bottom and zero at the last peak. With a peak
                    // of 80 and an angle of 40 it is -175.
                    mBoostForce = Mathf.Lerp(MAX_BREAK_POWER, 0.0f, Mathf.Abs(currentAngle) / mMaxAngle);
                } else {
                    mBoostForce = 0f;
                }
                mUser.OnTapped(false);
                SetTapState(Toy.TapState.kFail);
                if (showHitFeedback) {
                    GameObject feedback = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedbackNegative, 0, false, true, mUser.transform.position);
                    feedback.GetComponent<ParticleSystem>().Emit(25);
                }
            } else {
                // A tap on the way down boosts more the higher the seat is: angle 40 with a peak
                // of 80 gives 175. Mathf.Lerp clamps the ratio, so an angle on the opposite side
                // of the peak gives 0.
                mBoostForce = Mathf.Lerp(0f, MAX_BOOST_POWER, currentAngle / mMaxAngle);
                if (showHitFeedback) {
                    GameObject feedback = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedback, 0, false, true, mUser.transform.position);
                    // The star count follows the same ratio, so 0.5 emits 13 particles.
                    feedback.GetComponent<ParticleSystem>().Emit(Mathf.CeilToInt(25.0f * (currentAngle / mMaxAngle)));
                    TutorialSystem.GetInstance().FinishTutorial<TutorialSwing>(0, true, transform.position + Checkmark.OFFSET_SHEEP);
                    MasterAudio.PlaySound3DAtVector3AndForget("SwingStar", transform.position);
                }
                mUser.OnTapped(true);
                SetTapState(Toy.TapState.kSuccess);
            }
            // Starts the boost at full strength; the coroutine brings it to 0 over BOOST_DURATION.
            mBoostTimer = 1f;
        } else {
            if (mSwingAction == null) {
                // An empty swing starts with 40; the cap in UpdateWithUser still floors at 120.
                mSwingAction = UpdateWithUser(40.0f);
                StartCoroutine(mSwingAction);
            } else {
                // Pushes at 40 toward the opposite side, e.g. +40 when the seat hangs at a
                // negative angle.
                mVelocity = currentAngle < 0.0f ? 40.0f : -40.0f;
            }
        }
    }

    public void StopSwinging() {
        mStopSwinging = true;
    }

    private IEnumerator UpdateWithUser(float startVelocity) {
        mSwingRoot.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
        // Damping is the fraction of velocity removed per second: 0.1 normally, rising toward 1
        // while stopping.
        float damping = 0.1f;
        bool damp = true;
        float maxVelocityThisSwing = 0.0f;
        mStopSwinging = false;
        mIsLooping = false;
        bool done = false;
        mMaxVelocity = Mathf.Max(startVelocity, MIN_VELOCITY);
        mVelocity = startVelocity;
        mForce = 150f;
        MasterAudio.PlaySound3DAtVector3AndForget("SwingMove", transform.position);
        float timer = 0.0f;
        while (done == false) {
            if (mUser != null) {
                mLongPressable.EnableLongpress(false);
            }
            mShadow.SetDirty();
            float currentVelocity = mVelocity;
            float currentAngle = mSwingRoot.localRotation.eulerAngles.z;
            float clampedAngle = currentAngle > 180.0f ? currentAngle - 360.0f : currentAngle;
            // Angles above 180 are the negative side, so the force is always a constant 150 toward
            // 0 whatever the angle.
            float force = currentAngle > 180.0f ? mForce : -mForce;
            timer += Time.deltaTime;
            mAcceleration = force;
            mVelocity += mAcceleration * Time.deltaTime;
            if (mBoostTimer > 0.0f) {
                // The timer falls by dt/0.25, so a boost lasts a quarter second and its strength
                // is scaled by what remains.
                mBoostTimer = Mathf.Max(0.0f, mBoostTimer - (Time.deltaTime / BOOST_DURATION));
                damp = false;
                // A positive boost always applies along the motion. A brake only applies while the
                // speed is above startVelocity.
                if (Mathf.Abs(mVelocity) > startVelocity || mBoostForce > 0.0f) {
                    mVelocity += (mBoostForce * mBoostTimer * Time.deltaTime) * Mathf.Sign(mVelocity);
                }
            } else {
                damp = clampedAngle > DEFAULT_ANGLE;
            }
            mVelocity = Mathf.Clamp(mVelocity, -mMaxVelocity, mMaxVelocity);
            maxVelocityThisSwing = Mathf.Max(maxVelocityThisSwing, Mathf.Abs(mVelocity));
            if (mStopSwinging) {
                // When stopping, damping grows by 0.5 per second up to 1, so it reaches the 0.9
                // stop threshold about 1.6 s after starting from 0.1.
                damping = Mathf.Min(damping + Time.deltaTime * 0.5f, 1.0f);
                mVelocity -= mVelocity * damping * Time.deltaTime;
                if (Mathf.Sign(currentVelocity) != Mathf.Sign(mVelocity) && Mathf.Abs(clampedAngle) > 10.0f) {
                    MasterAudio.PlaySound3DAtVector3AndForget("SwingMove", transform.position);
                }
            } else {
                damping = 0.1f;
                // A sign change in this frame means the seat just reversed, so the angle before
                // the step is the swing's peak.
                if (Mathf.Sign(currentVelocity) != Mathf.Sign(mVelocity)) {
                    mMaxAngle = clampedAngle;
                    // The next cap is this swing's top speed plus 15, kept within 120..280. A top
                    // speed of 200 gives 215, and one of 90 gives 120.
                    mMaxVelocity = Mathf.Clamp(maxVelocityThisSwing + 15.0f, -MAX_VELOCITY, MAX_VELOCITY);
                    if (mMaxVelocity < 0.0f && mMaxVelocity > -MIN_VELOCITY) {
                        mMaxVelocity = -MIN_VELOCITY;
                    }
                    if (mMaxVelocity > 0.0f && mMaxVelocity < MIN_VELOCITY) {
                        mMaxVelocity = MIN_VELOCITY;
                    }
                    maxVelocityThisSwing = 0.0f;
                    mIsLooping = false;
                    MasterAudio.PlaySound3DAtVector3AndForget("SwingMove", transform.position);
                    if (mNumberOfDirectionChanges > 0) {
                        CaptureAnalyticsState();
                    }
                    ++mNumberOfDirectionChanges;
                }
                // Damping runs only when damp is set, and a boost turns it off for its frames.
                mVelocity -= damp ? mVelocity * damping * Time.deltaTime : 0f;
            }
            currentAngle += mVelocity * Time.deltaTime;
            mSwingRoot.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, currentAngle));
            float newClampedAngle = currentAngle > 180.0f ? currentAngle - 360.0f : currentAngle;
            // Jumping from beyond -90 to beyond 90 (or back) in one step means the seat passed
            // over the top, e.g. -170 to 175.
            if ((clampedAngle < -90.0f && newClampedAngle > 90.0f) ||
                (clampedAngle > 90.0f && newClampedAngle < -90.0f)) {
                CaptureAnalyticsState();
                // mIsLooping is cleared at the next reversal, so consecutive passes over the top
                // before a reversal credit the challenge and achievement only once.
                if (mIsLooping == false) {
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeFullLoop>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0f, 1f, 0f));
                    GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.woolylooping");
                    mIsLooping = true;
                }
            }
            // The coroutine ends when the component is disabled. It also ends when a stop is
            // underway with damping at 0.9 or more, a per-frame step under 0.1°, and the seat
            // within 1° of 0.
            if (enabled == false ||
                (mStopSwinging && damping >= 0.9f &&
                    Mathf.Abs(mVelocity) * Time.deltaTime < 0.1f &&
                    (currentAngle > 359.0f || currentAngle < 1.0f))) {
                done = true;
            }
            if (mIsLooping == false && mUser != null) {
                // Maps -90..90 onto the blend value, so 45 gives 0.75; angles beyond ±90 are held
                // at the ends.
                float blendValue = Mathf.Clamp(clampedAngle, -90.0f, 90.0f);
                blendValue += 90.0f;
                blendValue /= 180.0f;//This will result in a value in the 0 - 1 range
                mUser.SetAnimationBlending(blendValue);
            }
            if (mUser != null) {
                mUser.transform.position = mUsedAnchor.position;
                mUser.transform.rotation = mUsedAnchor.rotation;
            } else {
                // Losing the rider turns on stopping once, and the play challenge counts only if
                // the swing ran past the minimum duration.
                if (mStopSwinging == false) {
                    mStopSwinging = true;
                    if (timer > ChallengePlaySwing.GetMinimumDuration()) {
                        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlaySwing>(
                            1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0.0f, 1.0f, 0.0f));
                    }
                }
            }
            yield return null;
        }
        // Cleanup runs only when the loop ends on its own. Clearing mSwingAction lets SetUser or
        // OnTapped start a fresh coroutine.
        mLongPressable.EnableLongpress(true);
        mSwingRoot.localRotation = Quaternion.identity;
        mForce = 150f;
        mAcceleration = 0.0f;
        mVelocity = 0.0f;
        mSwingAction = null;
    }

    public override Vector2 GetOffset(bool isBaby) {
        return new Vector2(isBaby ? 1.7f : 2.1f, 0.85f);
    }

    public override Vector3 GetPositionToPlay(Vector3 userPosition) {
        Vector3 position = transform.position;
        // The play spot is 0.35 in front of or behind the swing on the user's side in z, dropped
        // to ground height.
        position.z = userPosition.z < position.z ? position.z - 0.35f : position.z + 0.35f;
        position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
        return position;
    }

    public void StateEnded(bool success) {
        // Analytics receive the inverse of success as their flag.
        LogAnalyticsEvents("TOY_SWING", !success);
    }

    public Vector3 GetForce() {
        float angle = mSwingRoot.localRotation.eulerAngles.z;
        angle *= Mathf.Deg2Rad;
        // Returns a length-5 vector toward (sin, cos) of the seat angle, so 0° points straight up
        // and 90° gives (5, 0).
        Vector2 val = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
        val = val.normalized * 5f;
        return new Vector3(val.x, val.y, 0f);
    }

    public int GetHighlightMask() {
        if (enabled == false ||
            mUser != null ||
            (mDecayHandler != null && mDecayHandler.isDecayed)) {
            return 0;
        }
        return HighlightProperties.HIGHLIGHT_TOYS;
    }

    public void Reset() {
        if (mSwingAction != null) {
            // StopCoroutine skips the coroutine's own cleanup, so only the long press and rotation
            // are restored here. Velocity and the related fields keep their values until the next
            // UpdateWithUser start resets them.
            StopCoroutine(mSwingAction);
            mSwingAction = null;
        }

        if (mLongPressable != null) {
            mLongPressable.EnableLongpress(true);
        }

        if (mSwingRoot != null) {
            mSwingRoot.localRotation = Quaternion.identity;
        }
    }
}
