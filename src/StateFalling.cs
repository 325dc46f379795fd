/*
 * Moves a thrown or dropped sheep through the air and decides how the fall ends. Each LateUpdate
 * first resolves hits against objects on the "CollisionObject3D" layer, then tests for landing,
 * tilts the ears along the flight path and passes a decaying push to the SheepMover.
 * CheckCollision resets mObstacleY every frame, and HandleCollisionOnTopOfObstacle sets it again
 * from any top hit; LateUpdate reads it to tell open ground apart from an obstacle top. BeginState
 * subscribes HandleCollisions and enlarges the collider, and EndState reverses both, so the two
 * must stay paired. Landing on a trampoline, a ramp or the ground forces StateUseTrampoline,
 * StateRoll or StateLanding.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateFalling")]
public class StateFalling : ISheepState
{
    /// <summary>
    /// Push handed to the mover each frame. The x part decays toward zero, and the y part is a
    /// one-frame impulse that is cleared after it is applied.
    /// </summary>
    public Vector3 force = Vector3.zero;
    /// <summary>
    /// Copied unchanged to StateLanding when the fall ends in a normal landing.
    /// </summary>
    public bool  guessIntentionWhenLanded;

    private SheepMover mMover = null;
    private ModularInputHandler mInputHandler = null;
    private GameObject mSheepPartEarLeft = null;
    private GameObject mSheepPartEarRight = null;
    /// <summary>
    /// Position from the previous LateUpdate, used to get the flight direction for the ear tilt.
    /// </summary>
    private Vector3 mLastPosition = Vector3.zero;
    /// <summary>
    /// Where the fall began; EndState compares it with the end point for the throw challenge.
    /// </summary>
    private Vector3 mStartPosition = Vector3.zero;
    /// <summary>
    /// Height the sheep may not sink below while over an obstacle. Zero means no top hit was found
    /// this frame.
    /// </summary>
    private float mObstacleY = 0.0f;

    /// <summary>
    /// Only forced aborts and aborts by user input can interrupt the fall.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        if (abortType == AbortType.kAbortForced)
        {
            return true;
        }
        else if (abortType == AbortType.kAbortByInput)
        {
            return true;
        }
        return false;
    }

    protected override void SetEnergyFactor()
    {
        mFlockSheep.energyFactor = 2.0f;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.ForcePlayAnimation(Animations.FullFalling);
        mMover = GetComponent<SheepMover>();
        mSheepPartEarLeft = GetSheepPart<SheepPartEarLeft>();
        mSheepPartEarRight = GetSheepPart<SheepPartEarRight>();
        mLastPosition = transform.position;
        mStartPosition = transform.position;
        // Starts the mover with almost no motion; the first LateUpdate replaces this with the
        // current push.
        mMover.SetDirection(new Vector3(0.0f, 0.001f, 0.0f));

        // Must be removed again in EndState, or the handler stays attached to the event after the
        // state ends.
        GetComponent<SheepEventController>().OnCollisionUpdate += HandleCollisions;
        mInputHandler = GetComponent<ModularInputHandler>();
        GetComponent<CollisionController>().ActivateIncreasedCollider();
    }

    //Collision handler
    void HandleCollisions(List<CollisionInformation> collisions)
    {
        // A falling sheep knocks over every other sheep it touches, on entry or while still
        // touching, if that sheep's current state allows crashing or it has no state.
        for (int i = 0; i < collisions.Count; ++i)
        {
            if (collisions[i].collisionState == CollisionInformation.CollisionState.kEnter || collisions[i].collisionState == CollisionInformation.CollisionState.kUpdate)
            { 
                SheepStateMachine stateMachine = collisions[i].gameObject.GetComponentInParent<SheepStateMachine>();
                if (stateMachine != null)
                {
                    ISheepState sheepState = stateMachine.GetCurrentState();

                    if (sheepState == null || sheepState.CanBeCrashed())
                    {
                        // Sheep that are currently under user input are spared.
                        if (stateMachine.gameObject.GetComponent<ModularInputHandler>().HasUserInput() == false)
                        {
                            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSheepImpact>(1,true,ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                            // StateCrashed is added to and forced on the other sheep, not this
                            // one, so this sheep keeps falling.
                            stateMachine.ForceState(stateMachine.gameObject.AddComponent<StateCrashed>());
                        }
                    }
                }
            }
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        // Reported on every end of the fall, whether it landed or was aborted.
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystarSingle>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);

        TutorialSystem.GetInstance().FinishTutorial<TutorialThrowSheep>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
        // Only falls that covered more than 3 units count. A start of (0,5,0) and an end of
        // (2,0,0) are about 5.4 apart, so that fall counts.
        if (Vector3.Distance(mStartPosition, transform.position) > 3.0f)
        {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeThrowSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        }
        SheepMover mover = GetComponent<SheepMover>();
        mover.StopMovement();
        // Clears the leftover push so nothing carries over past this state.
        force = Vector3.zero;

        GetComponent<CollisionController>().DeactivateIncreasedCollider();
        GetComponent<SheepEventController>().OnCollisionUpdate -= HandleCollisions;
    }

    /// <summary>
    /// Returns true only when a top hit has already forced a new state. Otherwise it may push the
    /// sheep sideways out of a wall, lifts it to mObstacleY, writes the position back and returns
    /// false.
    /// </summary>
    bool CheckCollision()
    {
        Vector3 position = transform.position;
        Vector3 size = mInputHandler.colliderSize;

        // sheep position in ground world space
        float offsetX = transform.localScale.x > 0.0f ? mInputHandler.averageColliderCenter.x : -mInputHandler.averageColliderCenter.x;
        // The averageColliderCenter.x offset is mirrored when the sheep faces left (negative x
        // scale), so the probe centre stays with the body.
        Vector3 sheepPositionInGroundWS = transform.position + new Vector3(offsetX, 0, 0);

        // Candidates come from a sphere of radius size.x around that centre, and each one is then
        // tested with its own rays.
        Collider[] colliders = Physics.OverlapSphere(sheepPositionInGroundWS, size.x, LayerMask.GetMask("CollisionObject3D"));
        // Reset every frame so a sheep that has moved off an obstacle starts falling again.
        mObstacleY = 0.0f;
        for (int index = 0; index < colliders.Length; ++index)
        {
            // check collision top
            RaycastHit hit;
            Ray[] rays = new Ray[3];
            // Three downward rays start 2 units above the centre, at the right edge, the left edge
            // and the middle. Each is 2 long, so they only catch top surfaces between the sheep's
            // base and 2 units above it.
            rays[0] = new Ray(sheepPositionInGroundWS + new Vector3(size.x * 0.5f, 2, 0f), Vector3.down);
            rays[1] = new Ray(sheepPositionInGroundWS + new Vector3(-size.x * 0.5f, 2, 0f), Vector3.down);
            rays[2] = new Ray(sheepPositionInGroundWS + new Vector3(0f, 2, 0f), Vector3.down);
            for (int i = 0; i < rays.Length; ++i)
            {
                if (colliders[index].Raycast (rays[i], out hit, 2.0f))
                {
                    // A true result means a trampoline or ramp state was forced, so nothing else
                    // may move the sheep this frame.
                    bool completed = HandleCollisionOnTopOfObstacle(hit, colliders[index]);
                    if (completed == true)
                    {
                        return true;
                    }
                }
            }

            // check segments
            if (force.x != 0.0f)
            {
                // A sheep with a sideways push also casts one ray in its direction of travel. The
                // ray starts a quarter width out and 0.25 up, and it is size.x long.
                Ray ray;
                if (force.x < 0)
                {
                    ray = new Ray(sheepPositionInGroundWS + new Vector3(-size.x * 0.25f, 0.25f, 0), Vector3.left);
                }
                else
                {
                    ray = new Ray(sheepPositionInGroundWS + new Vector3(size.x * 0.25f, 0.25f, 0), Vector3.right);
                }

                if (colliders[index].Raycast(ray, out hit, size.x))
                {
                    // With size.x 1, centre x 0 and force.x 2, the ray starts at x 0.25. A hit at
                    // x 0.4 lies inside the right half-width of 0.5, so the sheep moves to x -0.1,
                    // with its edge at the wall, and loses its sideways push.
                    if (force.x < 0.0f && hit.point.x > sheepPositionInGroundWS.x - size.x * 0.5f ||
                        force.x > 0.0f && hit.point.x < sheepPositionInGroundWS.x + size.x * 0.5f)
                    {
                        position.x = hit.point.x + (force.x < 0 ? size.x * 0.5f : -size.x * 0.5f);
                        force.x = 0;
                    }
                }
            }
        }

        // check and update obstacle height
        position.y = Mathf.Max(position.y, mObstacleY);
        // Lifts the sheep onto the obstacle top when mObstacleY is above it; otherwise the y read
        // on entry is kept.
        transform.position = position;
        return false;
    }

    /// <summary>
    /// Works out the height the sheep should rest at on the hit surface. If the sheep is below that
    /// height, it either forces a trampoline or ramp state and returns true, or bounces the sheep
    /// up and sideways and returns false.
    /// </summary>
    bool HandleCollisionOnTopOfObstacle(RaycastHit hit, Collider c)
    {
        // Adults rest 0.2 below the hit point and babies rest exactly on it.
        float heightOffset = mSheepAnimationController.isBaby ? 0 : 0.2f;
        float groundHeight = GlobalGameObjects.WorldGenerator.GetGroundHeight(hit.point);
        float deltaHeight = heightOffset;
        // The offset shrinks so the rest height stays at least 0.05 above the ground. For an
        // adult, a hit at y 2 over ground 0 gives mObstacleY 1.8, while a hit at y 1 over ground
        // 0.9 shrinks the offset to 0.05 and gives 0.95.
        deltaHeight = Mathf.Min(deltaHeight, hit.point.y - (groundHeight + 0.05f));
        mObstacleY = hit.point.y - deltaHeight;

        // Nothing happens while the sheep is still above the rest height.
        if (transform.position.y < mObstacleY)
        {
            // handle special cases
            TrampolineController trampoline = c.GetComponent<TrampolineController>();
            if (trampoline == null)
            {
                // A trampoline can also be reached through an ItemCollider's item.
                ItemCollider itemCollider = c.GetComponent<ItemCollider>();
                if (itemCollider != null && itemCollider.item != null)
                {
                    trampoline = itemCollider.item as TrampolineController;
                }
            }

            // The trampoline is used only if it accepts this position, the sideways push is under
            // 1.5 and the sheep is moving toward it. Mathf.Sign counts 0 as positive, so a sheep
            // with no push only uses a trampoline to its right.
            if (trampoline != null && trampoline.CanBeUsed(transform.position) && Mathf.Abs(force.x) < 1.5f && Mathf.Sign(force.x) == Mathf.Sign (trampoline.transform.position.x - transform.position.x))
            {
                StateUseTrampoline st = gameObject.AddComponent<StateUseTrampoline>();
                st.target = trampoline;
                mSheepStateMachine.ForceState(st);

                // The baby trampoline challenge counts only for babies whose GetLifeTime is under
                // 6.
                if (mFlockSheep.IsBaby() && mFlockSheep.GetLifeTime() < 6)
                {
                    GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBabyTrampoline>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                }

                return true;
            }
            else if (c.CompareTag("Ramp"))
            {
                StateRoll roll = gameObject.AddComponent<StateRoll>();
                // Fast arrivals roll off at a fixed 0.5 in their own direction. Slower ones roll
                // away from the ramp centre, faster the closer they are: a difference of 0.3 gives
                // 0.7, and one of -1.2 gives 0.
                if (Mathf.Abs(force.x) > 0.5f)
                {
                    roll.force = new Vector3 (Mathf.Sign(force.x) * 0.5f, 0, 0);
                }
                else
                {
                    float difference = transform.position.x - c.transform.position.x;
                    roll.force = new Vector3(Mathf.Clamp01(1.0f - Mathf.Abs(difference)) * Mathf.Sign (difference), 0, 0);
                }
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeRampStart>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
                GetComponent<SheepNeedHandler>().OnNeedSolved(SheepNeedSolution.Solution.kRamp);

                mSheepStateMachine.ForceState(roll);
                return true;
            }

            //bounce off
            if (mMover.direction.y < 0 || mMover.isGrounded)
            {
                // When falling or grounded, the current velocity is replaced by an upward impulse
                // of at least 3, or 40% of the fall speed if that is larger: direction.y -10 gives
                // 4.
                mMover.ResetVelocity();
                force.y = Mathf.Max(3.0f, -mMover.direction.y * 0.4f);

                if (trampoline != null)
                {
                    trampoline.StartBounce();
                }
            }
            
            // The sideways push is damped by 20% but never drops below 1.5 in size: 1.8 becomes
            // 1.5, 2.5 becomes 2.0 and zero becomes -1.5.
            if (Mathf.Abs(force.x * 0.8f) < 1.5f)
            {
                force.x = (force.x <= 0) ? -1.5f : 1.5f;
            }
            else
            {
                force.x *= 0.8f;
            }

            if (trampoline != null && mFlockSheep.IsBaby() && mFlockSheep.GetLifeTime() < 6)
            {
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeBabyTrampoline>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
            }
        }
        // In the bounce case the method returns false, so the sheep stays in this state and keeps
        // falling.
        return false;
    }

    /// <summary>
    /// The steps run in a fixed order. Collisions come first and may end the state, then the
    /// landing test, the ear tilt, the push decay and finally the hand-off to the mover.
    /// </summary>
    void LateUpdate()
    {
        if (HasEnded())
            return;

        if (CheckCollision())
            return;

        // A landing counts only near the ground and only while the sheep is not resting on an
        // obstacle top.
        if (mMover.groundDistance < 0.1f && mObstacleY <= 0.0f)
        {
            // Above 3 sideways, the sheep rolls with a tenth of its push, so 4 gives 0.4.
            // Otherwise it lands and keeps the full push.
            if (Mathf.Abs(force.x) > 3.0f)
            {
                StateRoll stateRoll = gameObject.AddComponent<StateRoll>();
                stateRoll.force.x = force.x * 0.1f;
                mSheepStateMachine.ForceState(stateRoll);
            }
            else
            {
                StateLanding stateLanding = gameObject.AddComponent<StateLanding>();
                stateLanding.forceX = force.x;
                stateLanding.guessIntentionWhenLanded = this.guessIntentionWhenLanded;
                mSheepStateMachine.ForceState(stateLanding);
            }
            return;
        }

        // The ears follow the movement since the last frame, and the x delta is flipped for
        // left-facing sheep. A straight drop gives a delta of (0, positive), an atan2 of 90° and a
        // z rotation of 180.
        Vector2 differenceInPosition = new Vector2(mLastPosition.x - transform.position.x, mLastPosition.y - transform.position.y);

        if (transform.localScale.x < 0.0f)
        {
            differenceInPosition.x *= -1.0f;
        }

        float ear = 90.0f + Mathf.Atan2(differenceInPosition.y, differenceInPosition.x) * 180.0f / Mathf.PI;
        mSheepPartEarLeft.transform.rotation = Quaternion.Euler(12f, 0, ear);
        mSheepPartEarRight.transform.rotation = Quaternion.Euler(12f, 0, ear);

        mLastPosition = transform.position;

        // let velocity converge smoothly to zero 
        if (force.x > 0.0f)
        {
            // The push decays by 0.5 per second and is clamped at zero so it never changes sign; a
            // push of 1 is gone after 2 seconds.
            force.x -= Time.deltaTime * 0.5f;
            if (force.x < 0.0f) { force.x = 0.0f; }
        }
        else if (force.x < 0.0f)
        {
            force.x += Time.deltaTime * 0.5f;
            if (force.x > 0.0f) { force.x = 0.0f; }
        }

        mMover.SetDirection(force);
        // Vertical push is cleared right after it is applied, so a bounce impulse lasts a single
        // frame.
        force.y = 0.0f;

        mSheepEventController.Throw("OnSheepFalling");
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    /// <summary>
    /// Because of this, HandleCollisions in another falling sheep never knocks this one over.
    /// </summary>
    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }
}
