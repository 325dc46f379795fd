/*
 * Runs a pooled sledge toy that one sheep rides at a time. SetUser attaches or releases the
 * StateUseSledge rider. Each Update then turns the sledge to face its motion, drives the roll
 * particle and, for timeToAccelerateWithUser seconds after mounting, pushes the sledge forward
 * while holding the rider on its anchor. The rider is ejected on input, on low speed, on a flip or
 * at the pasture bounds. OnCreated must run first because it caches the components and subscribes
 * to the physics and decay events that the other methods rely on.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SledgeController : Toy, Highlightable, IPoolable {

    StateUseSledge mUser = null;
    PhysicObject mPhysicObject = null;
    ShadowMeshGenerator mShadow = null;
    ModularInputHandler mInputHandler = null;
    Transform mSheepAnchor = null;
    /// <summary>
    /// Counts up from 0 while a rider is pushed. Once it reaches timeToAccelerateWithUser the push
    /// stops and the low-speed ejection check in Update applies.
    /// </summary>
    float mForceTimer = 0.0f;
    public float timeToAccelerateWithUser = 1.0f;
    public float acceleration = 1.0f;
    public float speedToRemoveUser = 2.5f;
    ActivateParticlesByValue mMoveParticle = null;
    float mDefaultFriction = 0.0f;

    public override bool CanBeUsed(Vector3 position) {
        return base.CanBeUsed(position) && mUser == null;
    }

    public void SetUser(StateUseSledge user) {
        mUser = user;
        if (mUser != null) {
            // Restarting the timer opens a new acceleration window for the new rider.
            mForceTimer = 0.0f;
            mDecayHandler.HideDecayBar(false);
        } else {
            // Setting the timer to its limit keeps any push from running without a rider.
            mForceTimer = timeToAccelerateWithUser;
            mDecayHandler.OnObjectUse();
        }
    }

    void Update() {
        float velocityX = mPhysicObject.GetVelocity().x;
        if (mPhysicObject.isSleeping == false &&
            Mathf.Abs(velocityX) > 0.025f) {
            // The sledge's front points along -sign(localScale.x), as the push and RemoveUser use,
            // so equal signs mean it is sliding backwards. For example, scale.x 1 with velocity
            // 0.5 flips to -1, which makes +x the front.
            if (Mathf.Sign(velocityX) == Mathf.Sign(transform.localScale.x)) {
                Flip();
            }
        }
        if (mMoveParticle != null) {
            // The particle gets the horizontal speed only while grounded, so it idles in the air.
            // Its 0.25 offset sits on the side the sledge moves toward.
            float value = mPhysicObject.isGrounded ? velocityX : 0.0f;
            mMoveParticle.SetValue(value);
            mMoveParticle.transform.position = transform.position + new Vector3(Mathf.Sign(value) * 0.25f, 0.0f, -0.1f);
        }
        if (mUser != null) {
            Vector3 accelerate = Vector3.zero;
            if (mForceTimer < timeToAccelerateWithUser) {
                mForceTimer += Time.deltaTime;
                accelerate.x = -Mathf.Sign(transform.localScale.x) * acceleration;
            }
            mPhysicObject.AddForce(accelerate * Time.deltaTime);
            mUser.transform.position = mSheepAnchor.position;
            // Speed is mapped to a 0..1 blend over 0..5; a velocity of 2.5 gives 0.5.
            mUser.SetAnimationBlending(Mathf.Clamp01(Mathf.Abs(velocityX) / 5.0f));
            // The slow-speed test only counts after the push window, so a rider starting from rest
            // is not thrown off at once.
            if (mInputHandler.HasUserInput() ||
                (mForceTimer >= timeToAccelerateWithUser &&
                    Mathf.Abs(velocityX) < speedToRemoveUser)) {
                RemoveUser(velocityX);
            }
        }
    }

    public void OnTapped() {
        if (mDecayHandler.isDecayed == false) {
            Flip();
            mDecayHandler.ShowDecayBar(2.0f);
        }
    }

    void Flip() {
        Vector3 scale = transform.localScale;
        scale.x *= -1.0f;
        transform.localScale = scale;
        // Mirrors the shadow anchor around the centre, so 0.3 becomes 0.7.
        mShadow.shadowAnchor.x = 1.0f - mShadow.shadowAnchor.x;
        mShadow.SetFlipped(transform.localScale.x < 0.0f);
        if (mUser != null) {
            RemoveUser(mPhysicObject.GetVelocity().x);
        }
    }

    public int GetHighlightMask() {
        if (enabled == false ||
            mUser != null ||
            (mDecayHandler != null && mDecayHandler.isDecayed)) {
            return 0;
        }
        return HighlightProperties.HIGHLIGHT_TOYS;
    }

    /// <summary>
    /// A too-slow exit is replaced by speedToRemoveUser toward the sledge's front, then capped at 2
    /// and doubled for the launch. With the default 2.5, a speed of 1 becomes 2.5, is capped to 2
    /// and launches at 4 with 2.5 upward.
    /// </summary>
    void RemoveUser(float velocityX) {
        if (Mathf.Abs(velocityX) < speedToRemoveUser) {
            velocityX = -Mathf.Sign(transform.localScale.x) * speedToRemoveUser;
        }
        if (Mathf.Abs(velocityX) > 2.0f) {
            velocityX = Mathf.Sign(velocityX) * 2.0f;
        }
        mUser.StopState(new Vector3(velocityX * 2.0f, 2.5f, 0.0f));
    }

    void OnLeftRamp() {
        if (mUser != null) {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSledRamp>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        }
    }

    void OnReachedPastureBounds(Vector3 velocity) {
        if (mUser != null) {
            RemoveUser(velocity.x);
        }
    }

    void OnTriggerEnter(Collider other) {
        // Only colliders on the two named layers can stop the sledge. Its own rider, pasture limit
        // children and ramps are then skipped.
        if ((LayerMask.GetMask("CollideWithSheep", "CollisionObject3D") & (1 << other.gameObject.layer)) == 0) {
            return;
        }
        if (other.CompareTag("Sheep")) {
            StateUseSledge sheep = other.GetComponent<StateUseSledge>();
            if (sheep != null && sheep == mUser) {
                return;
            }
        }
        if (other.transform.parent != null && other.transform.parent.name == "PastureLimitter") {
            return;
        }
        if (other.CompareTag("Ramp")) {
            return;
        }
        // Hitting anything else while grounded puts the physics object to sleep and ends the push
        // window, so Update's speed check can eject the rider.
        if (mPhysicObject.isGrounded) {
            mPhysicObject.Sleep();
            mForceTimer = timeToAccelerateWithUser;
        }
    }

    void OnObjectDecayed() {
        mPhysicObject.Sleep();
        // A decayed sledge gets 7.5 times its cached friction so it barely slides. OnObjectRebuild
        // and OnDeactivated restore the cached value.
        mPhysicObject.friction = mDefaultFriction * 7.5f;
    }

    void OnObjectRebuild() {
        mPhysicObject.friction = mDefaultFriction;
        mPhysicObject.PerformUpdate(true);
    }

    public void OnActivated() {
        ObjectPool pool = ObjectPool.GetInstance();
        mMoveParticle = pool.GetObject(
            ObjectPool.ObjectType.kSheepSnowballRollParticle,
            0,
            false,
            true,
            transform.position).GetComponent<ActivateParticlesByValue>();
        // The pooled particle's SaveGameObjectPool save flag is cleared; OnDeactivated hands the
        // particle back through StopAndDestroy.
        mMoveParticle.GetComponent<SaveGameObjectPool>().save = false;
    }

    public void OnDeactivated() {
        mPhysicObject.friction = mDefaultFriction;
        mMoveParticle.StopAndDestroy();
    }

    public void OnCreated() {
        mPhysicObject = GetComponent<PhysicObject>();
        mShadow = GetComponent<ShadowMeshGenerator>();
        mInputHandler = GetComponent<ModularInputHandler>();
        mDecayHandler = GetComponent<ToyDecayHandler>();
        mSheepAnchor = transform.Find("Complete/rotation/SheepAnchor");
        mDefaultFriction = mPhysicObject.friction;
        mPhysicObject.OnLeftRamp += OnLeftRamp;
        mPhysicObject.OnClampedInPasture += OnReachedPastureBounds;
        mDecayHandler.ObjectDecayed += OnObjectDecayed;
        mDecayHandler.ObjectRebuild += OnObjectRebuild;
    }

    public int GetPoolPriority() {
        return 1;
    }
}
