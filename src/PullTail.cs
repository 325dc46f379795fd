/*
 * Lets the player pull a sheep's tail by touch, mouse or gamepad and release it to launch a roll.
 * A gesture starts in InputBegin only when the press is near the tail and the sheep is grounded;
 * this switches the handler to roll mode and forces a StateUserInputRoll. InputUpdate then feeds
 * UpdateModeRoll, which moves the tail and picks rubber-stretch sounds from recent drag speed. On
 * release, InputEnd or the gamepad shoulder-release path asks InitiateRoll for a StateRoll, and a
 * pull too weak to roll runs the SnapBackTail coroutine, which resets the tail and hands the sheep
 * to a move or idle state. Per-gesture fields are reset in InputBegin and shared by all three
 * input paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RegisterButtonCombination(LocalizedStrings.Gamepad_Hint_SheepTailshot, (int)GamePadButton.kButtonA)]
public class PullTail : IInputModule
{
	/// <summary>
	/// Length in seconds of the window over which recent drag deltas are summed to judge pull
	/// speed.
	/// </summary>
	const float TRACK_DURATION = 0.25f;
	/// <summary>
	/// These thresholds are compared with squared magnitudes: 0.0004 means a summed drag above 0.02
	/// units starts the rubber sound, 0.0625 (0.25 units) plays an extend or shorten sound, and
	/// 0.000025 (0.005 units) stops the rubber sound.
	/// </summary>
	const float MIN_DELTA_FOR_SOUND = 0.0004f;
	const float MIN_DELTA_FOR_SPECIAL_SOUND = 0.0625f;
	const float MIN_DELTA_TO_STOP_SOUND = 0.000025f;
	/// <summary>
	/// Minimum seconds between extend/shorten sounds; the same value is also used as the
	/// ground-distance threshold in SnapBackTail and as the upper Y clamp for gamepad tail
	/// movement, so changing it changes all three.
	/// </summary>
	const float MIN_DELAY_FOR_SOUND = 0.6f;

	SheepPartTail mTail;
	SheepPartTailCollider mTailCollider;
	protected Vector3 mRollTailTarget;
	/// <summary>
	/// Tail offset passed to StateUserInputRoll.SetTailPosition; reset to zero after each snap-back
	/// and at gamepad release.
	/// </summary>
	Vector3 mTailPos = Vector3.zero;

	/// <summary>
	/// Time.realtimeSinceStartup when the last snap-back finished; read by GetLastPullRelease and
	/// by the gamepad A-release check.
	/// </summary>
	float mLastPullRelease;

	ModularInputHandler mInputHandler;
	SheepStateMachine mStateMachine;
	SheepMover mSheepMover;

	/// <summary>
	/// Offset from the input handler to the tail collider, captured once in Init; pointer positions
	/// are made relative to the tail by subtracting it.
	/// </summary>
	Vector3 mTailPositionStart;

	//for velocity based sound
	List<TrackDelta> mDeltas = new List<TrackDelta>();

	SheepSoundController mSound;

	/// <summary>
	/// Seconds left before another rubber-stretch variation may start; it is set to the clip length
	/// so variations do not overlap.
	/// </summary>
	float mSoundTimer = 0;

	/// <summary>
	/// Starts at the delay itself so the first fast pull in a gesture can play an extend/shorten
	/// sound at once.
	/// </summary>
	float mSpecialSoundTimer = MIN_DELAY_FOR_SOUND;

	/// <summary>
	/// Set by InitiateRoll and cleared in InputBegin; GamePadEnd returns it so a launched roll
	/// counts as handled.
	/// </summary>
	bool mStartedRolling;

	/// <summary>
	/// Left-trigger state from the previous GamePadUpdate, used to turn the analog axis into press
	/// and release edges.
	/// </summary>
	bool mLeftTriggerWasPressed;

	/// <summary>
	/// Compared with the squared distance from GetDistanceToTail, so Init's 0.0225 gives babies a
	/// reach of 0.15 units and 0.09 gives adults a reach of 0.3.
	/// </summary>
	float mMaxDistToPullTail = 1f;

	protected override void Init()
	{
		base.Init();
		mTail = GetComponentInChildren<SheepPartTail>();
		mTailCollider = GetComponentInChildren<SheepPartTailCollider>();
		mRollTailTarget = Vector3.zero;
		mInputHandler = GetComponent<ModularInputHandler>();
		mStateMachine = GetComponent<SheepStateMachine>();
		mSheepMover = GetComponent<SheepMover>();
		mSound = GetComponent<SheepSoundController>();

		mTailPositionStart = mTailCollider.transform.position - mInputHandler.transform.position;

		priority = 100;

		BaseAnimationController bac = GetComponent<BaseAnimationController>();
		if (bac.isBaby)
		{
			mMaxDistToPullTail = 0.0225f;
		}
		else
		{
			mMaxDistToPullTail = 0.09f;
		}
	}

	/// <summary>
	/// Coroutine that ends a pull that did not launch a roll: it returns the tail to rest through
	/// StateUserInputRoll, records the release time and forces the next state. It is started and
	/// stopped by name, so the string in those calls must match this method name.
	/// </summary>
	IEnumerator SnapBackTail()
	{
		StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();

		float maxDuration = 0f;
		float duration = Mathf.Abs(stateRoll.GetPullValue().magnitude / stateRoll.GetMaxDragLength()) * maxDuration;
		if (duration > 0f)
		{
			stateRoll.isSnappingBack = true;

			float time = 0f;
			Vector3 start = mTailPos;
			if (start.x < 0)
			{
				start.x = 0f;
			}

			Vector3 end = Vector3.zero;

			while (time < duration && stateRoll != null)
			{
				time += Time.deltaTime;
				float percentage = time / duration;
				mTailPos = Vector3.Lerp(start, end, Mathf.Sin(percentage * (Mathf.PI / 2)));
				mTailPos = stateRoll.SetTailPosition(mTailPos);
				yield return new WaitForEndOfFrame();
			}

		}
		else
		{
			// Puts the tail back at its rest offset in a single step.
			stateRoll.SetTailPosition(Vector3.zero);
		}

		mTailPos = Vector3.zero;
		mRollTailTarget = Vector3.zero;

		// Stamp checked by GamePadUpdate's A-release path, which only launches a roll within 0.5 s
		// of this time.
		mLastPullRelease = Time.realtimeSinceStartup;

		// A sheep still above the ground threshold continues under player movement control; a
		// grounded one is forced to idle, gets the separated-body idle animation and has its input
		// mode cleared.
		if (mSheepMover.groundDistance > MIN_DELAY_FOR_SOUND)
		{
			StateUserInputMove stateMove = gameObject.AddComponent<StateUserInputMove>();
			mStateMachine.ForceState(stateMove);
		}
		else
		{
			GetComponent<BaseAnimationController>().ForcePlayAnimation(Animations.BodyIdleSeparated);

			StateIdle stateIdle = gameObject.AddComponent<StateIdle>();
			mStateMachine.ForceState(stateIdle);
			mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
		}

		yield return null;
	}



	/// <summary>
	/// Gives control back to ordinary sheep movement after a failed gamepad pull.
	/// </summary>
	void ReenableMovement()
	{
		mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
	}

	/// <summary>
	/// Per-frame pull update while in roll mode. It records the frame's delta, sums the deltas of
	/// roughly the last 0.25 s to choose sounds, then moves the tail. With a claimed controller it
	/// uses accumulated, clamped stick motion; otherwise it projects the pointer onto the sheep's
	/// depth plane.
	/// </summary>
	void UpdateModeRoll(Vector3 delta, Vector3 screenPos, Ray screenRay)
	{
		StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();
		// With no roll state there is nothing to move this frame, and the mode stays roll.
		if (stateRoll == null)
		{
			mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;
			return;
		}

		// Make sure we have the target locked
		if (mRollTailTarget == Vector3.zero)
		{
			mRollTailTarget = mTail.transform.localPosition;
		}

		//track the current delta for velocity calculation
		//deltas don't contain z so it's not a problem here
		mDeltas.Add(new TrackDelta(delta, Time.deltaTime, false));
		//get the individual deltas from the last time period and add them up
		float trackTime = 0;
		Vector3 trackDelta = Vector3.zero;
		// Walks from newest to oldest and sums an entry while the time gathered so far is at most
		// TRACK_DURATION, so the window slightly overshoots. With 0.1 s frames the newest three
		// are summed (0, 0.1 and 0.2 gathered before each) and the fourth, seen at 0.3, is
		// removed. Iterating backwards keeps RemoveAt from shifting indices not yet visited.
		for (int i = mDeltas.Count - 1; i >= 0; --i)
		{
			if (trackTime <= TRACK_DURATION)
			{
				trackDelta += mDeltas[i].worldDelta;
				trackTime += mDeltas[i].deltaTime;
			}
			else
			{
				mDeltas.RemoveAt(i);
			}
		}

		//handle sound
		mSoundTimer -= Time.deltaTime;
		// Random.Range with ints excludes the upper bound, so one of variations 1 to 4 is picked,
		// and the timer is set to that clip's length.
		if (mSoundTimer <= 0 && trackDelta.sqrMagnitude > MIN_DELTA_FOR_SOUND)
		{
			string variation = string.Format("sfx_rolling_tail_draw_rubber_var{0}", Random.Range(1, 5));
			mSoundTimer = DarkTonic.MasterAudio.MasterAudio.GetVariationLength("SheepPullTailDefault", variation);

			mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailDefault, variation);
		}
		else if (mSoundTimer > 0 && trackDelta.sqrMagnitude < MIN_DELTA_TO_STOP_SOUND)
		{
			// Near-stillness while a variation is still playing cuts it off, so a new one can
			// start at the next movement.
			mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailDefault);
			mSoundTimer = 0;
		}

		mSpecialSoundTimer += Time.deltaTime;
		if (trackDelta.sqrMagnitude > MIN_DELTA_FOR_SPECIAL_SOUND && mSpecialSoundTimer >= MIN_DELAY_FOR_SOUND)
		{
			// A positive dot means the drag points the same way the tail lies from the sheep, so
			// the pull is lengthening; otherwise it is shortening. Clearing the deltas makes the
			// next special sound need a fresh burst of speed.
			Vector3 tailDelta = (mTailPos - transform.position).normalized;
			float dot = Vector3.Dot(tailDelta, trackDelta.normalized);
			if (dot > 0)
			{
				mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailExtend);
			}
			else
			{
				mSound.PlaySound(SheepSoundController.SheepSoundType.kPullTailShorten);
			}

			mDeltas.Clear();
			mSpecialSoundTimer = 0;
		}

		// A negative X scale means the sheep is mirrored, so the allowed X range flips to the left
		// side.
		bool bLookingLeft = transform.localScale.x < 0;

		if (mInputHandler.GetClaimedControllerInputs().Count > 0)
		{
			if (!stateRoll.isSnappingBack)
			{
				// Stick movement is divided by 250 and accumulated; X is kept within 0..1.8 on the
				// facing side and Y within -0.6..0.6. The value returned by SetTailPosition is
				// stored so the next frame builds on the accepted position.
				mTailPos.x += (delta.x / 250f);
				mTailPos.y += (delta.y / 250f);

				float minX = 0f;
				float maxX = 1.8f;
				mTailPos.x = Mathf.Clamp(mTailPos.x, bLookingLeft ? -maxX : minX, bLookingLeft ? minX : maxX); // Move left/right

				float minY = -0.6f;
				float maxY = MIN_DELAY_FOR_SOUND;
				mTailPos.y = Mathf.Clamp(mTailPos.y, minY, maxY); // move up/down

				mTailPos = stateRoll.SetTailPosition(mTailPos);
			}
		}
		else
		{
			// Intersects the pointer ray with the plane at the sheep's z; dist is the ray length
			// to that plane.
			float dist = (transform.position.z - screenRay.origin.z) / screenRay.direction.z;
			mTailPos = (screenRay.origin + (dist * screenRay.direction)) - mTailPositionStart;
			stateRoll.SetTailPosition(mTailPos);
			// Once the roll state reports that the pull should let go, control returns to movement
			// and all three pull sounds stop.
			if (stateRoll.ShouldBeReleased())
			{
				mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
				mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailDefault);
				mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailShorten);
				mSound.StopSound(SheepSoundController.SheepSoundType.kPullTailExtend);
			}
		}
	}

	/// <summary>
	/// Returns the squared X/Y distance to the tail collider, ignoring depth, or float.MaxValue
	/// when there is no collider so the reach check fails.
	/// </summary>
	float GetDistanceToTail(Vector3 worldPos)
	{
		if (mTailCollider == null)
		{
			return float.MaxValue;    // if there is no collider, the touch can not from from the tail 
		}

		return new Vector2(worldPos.x - mTailCollider.transform.position.x, worldPos.y - mTailCollider.transform.position.y).sqrMagnitude;
	}

	/// <summary>
	/// Launches a roll only when the horizontal pull is at least 0.5 in magnitude; for example, a
	/// pull of (0.4, 2, 0) is refused and returns false so the caller snaps back. On success the
	/// pull becomes the StateRoll force.
	/// </summary>
	bool InitiateRoll(Vector3 pullValue)
	{
		Vector3 v = pullValue;
		if (Mathf.Abs(v.x) < 0.5f)
		{
			return false;
		}

		StateRoll stateRoll = gameObject.AddComponent<StateRoll>();

		stateRoll.force = v;
		mStateMachine.ForceState(stateRoll);

		mStartedRolling = true;

		return true;
	}

	/// <summary>
	/// Drops this handler's claim with the global input master, then releases the first claimed
	/// mouse, touch and controller input, where present.
	/// </summary>
	void ReleaseInput()
	{
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
		if (mInputHandler.GetClaimedMouseInputs().Count > 0)
		{
			mInputHandler.ReleaseMouseInput(mInputHandler.GetClaimedMouseInputs()[0]);
		}
		if (mInputHandler.GetClaimedTouches().Count > 0)
		{
			mInputHandler.ReleaseTouchInput(mInputHandler.GetClaimedTouches()[0]);
		}
		if (mInputHandler.GetClaimedControllerInputs().Count > 0)
		{
			mInputHandler.ReleaseControllerInput(mInputHandler.GetClaimedControllerInputs()[0]);
		}
	}

	public float GetLastPullRelease()
	{
		return mLastPullRelease;
	}

	#region IInputModule Interface

	public override bool TouchBegin(int fingerId)
	{
		Touch theTouch;
		if (Helper.GetTouchByFingerId(fingerId, out theTouch))
		{
			return InputBegin(new Vector3(theTouch.position.x, theTouch.position.y, 0));
		}
		return false;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd(t.position);
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0), InputHandler.InputHeightMode.kModeDynamic);
    }

	public override bool MouseBegin(int buttonNumber)
	{
		return InputBegin(Input.mousePosition);
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(Input.mousePosition);
	}

    public override bool MouseUpdate(int mouseBtn, Vector3 movement)
    {
		return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic);
    }

	/// <summary>
	/// Drives the pull from a gamepad: the left shoulder button or trigger starts a pull, holding
	/// it moves the tail, and letting go tries to launch. Analog trigger edges come from comparing
	/// with mLeftTriggerWasPressed, which is updated last so every check above sees the previous
	/// frame's value.
	/// </summary>
	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		// Releasing A in roll mode launches a roll only if a snap-back finished within the last
		// 0.5 s, then frees the controller.
		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll)
			{
				mSound.StopSound();
				StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();
				if (stateRoll != null && mLastPullRelease + 0.5f >= Time.realtimeSinceStartup)
				{
					mTailPos = Vector3.zero;
					InitiateRoll(stateRoll.GetPullValue());
				}
				mInputHandler.ReleaseControllerInput(gamePad.GetIndex());
			}
		}

		if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) || (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio))
		{
			// Stops a running snap-back by name so the old coroutine does not keep moving the tail
			// during the new pull.
			StopCoroutine("SnapBackTail");
			mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;
			StateUserInputRoll stateRoll = gameObject.AddComponent<StateUserInputRoll>();
			stateRoll.tail = mTail.transform;
			mStateMachine.ForceState(stateRoll);
		}

		if (gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio)
		{
			// Movement is applied from the sheep's screen position; holding the right shoulder as
			// well selects kModeFixZ instead of kModeFixY, and InputUpdate scales the delta to 40%
			// for any mode other than the enum's default.
			if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
			{
				InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixZ);
			}
			else
			{
				InputUpdate(movement, Camera.main.WorldToScreenPoint(transform.position) + movement, InputHandler.InputHeightMode.kModeFixY);
			}
		}
		if (gamePad.GetButtonUp(GamePadButton.kButtonLeftShoulderUpper) || (mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) <= Config.AxisPressedRatio))
		{
			// Acts only while the current state is still the pull state: a weak pull snaps back
			// and restores movement, while a launched roll releases all inputs and reports the
			// event as handled.
			StateUserInputRoll stateRoll = mStateMachine.GetCurrentState() as StateUserInputRoll;
			if (stateRoll != null)
			{
				mSound.StopSound();
				if (!InitiateRoll(stateRoll.GetPullValue()))
				{
					StartCoroutine("SnapBackTail");
					ReenableMovement();
				}
				else
				{
					ReleaseInput();
					return true;
				}
			}
		}

		mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;

		return false;
	}

	public override bool GamePadBegin(int number)
	{
		// Uses the sheep's own screen position, so the reach test measures from the sheep to its
		// tail collider.
		return InputBegin(Camera.main.WorldToScreenPoint(transform.position));
	}

	public override bool GamePadEnd(int number, bool justCleanUp)
	{
		mTailPos = Vector3.zero;
		bool released = InputEnd(Camera.main.WorldToScreenPoint(transform.position));
		// True when this gesture launched a roll or when InputEnd reported a launch.
		return mStartedRolling || released;
	}

    #endregion

    #region Input Callbacks

    /// <summary>
    /// Finishes a pointer pull by playing the snap sound, then either launches a roll and clears
    /// the input mode (returning true) or starts the snap-back. Without a roll state the mode is
    /// simply cleared.
    /// </summary>
    bool InputEnd(Vector3 screenPos)
    {
        if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll)
        {
            mRollTailTarget = Vector3.zero;
            StateUserInputRoll stateRoll = GetComponent<StateUserInputRoll>();
            if (stateRoll != null)
            {
                mSound.StopSound();
                mSound.PlaySound(SheepSoundController.SheepSoundType.kSnapBackTail);
                if (!InitiateRoll(stateRoll.GetPullValue()))
                {
                    StartCoroutine("SnapBackTail");
                }
                else
                {
                    mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
                    return true;
                }
            }
            else
            {
                mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
            }
        }

        return false;
    }

    bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
    {
        if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepRoll)
        {
            Ray screenRay = Camera.main.ScreenPointToRay(screenPos);
            // Deltas for height modes other than the enum's default are scaled by 0.4; the ray is
            // passed along for pointer projection.
            UpdateModeRoll(delta * ((heightMode != default(InputHandler.InputHeightMode)) ? 0.4f : 1f), screenPos, screenRay);
        }
        return false;
    }

    /// <summary>
    /// Resets per-gesture state, then projects the screen point onto the sheep's depth plane. A
    /// pull starts only when the point is within mMaxDistToPullTail (squared), the sheep is within
    /// 0.1 of the ground and no roll is running. Always returns false.
    /// </summary>
    bool InputBegin(Vector3 screenPos, System.Object touchOffset = null)
    {
        mStartedRolling = false;
        mDeltas.Clear();
        mSoundTimer = 0.0f;
        mSpecialSoundTimer = MIN_DELAY_FOR_SOUND;

        Ray screenRay = Camera.main.ScreenPointToRay(screenPos);
        float dist = (transform.position.z - screenRay.origin.z) / screenRay.direction.z;
        Vector3 pos = screenRay.origin + (dist * screenRay.direction);
        float distToTail = GetDistanceToTail(pos);

        StateRoll stateRoll = mStateMachine.GetCurrentState() as StateRoll;
        if (distToTail < mMaxDistToPullTail && mSheepMover.groundDistance < 0.1f && stateRoll == null)
        {
            mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepRoll;
            StateUserInputRoll s = gameObject.AddComponent<StateUserInputRoll>();

            s.tail = mTail.transform;
            mStateMachine.ForceState(s);

            LongPressable longPress = GetComponent<LongPressable>();

            if (longPress != null)
            {
                // When a pull starts, the long-press delay becomes 0.5 s and the next long press
                // gets half the drag tolerance.
                longPress.SetDelay(0.5f);
                longPress.dragToleranceFactorForNextLongPress = 0.5f;
            }
        }
        return false;
    }

    #endregion
}
