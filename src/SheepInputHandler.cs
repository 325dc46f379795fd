/*
 * Turns touch, mouse and gamepad input on a sheep into dragging, lifting, dropping and throwing
 * it. Each input source ends up in InputBegin, InputUpdate or InputEnd. InputBegin records the
 * start point and pointer-to-sheep offset, sets the world bounds, clears the move history and
 * forces a look state. InputUpdate projects the pointer ray to a target depth, keeps the sheep
 * above ground and on screen, passes the movement to SheepMover and logs each step in a ring
 * buffer. InputEnd sums the newest logged steps to choose between a throw, using a highlighted
 * toy, falling, ending the state or asking the plan controller for a new plan.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SheepEventController))]
[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/SheepInputHandler")]
[RegisterButtonCombination("T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT",
							new int[] { (int)GamePadButton.kButtonRightShoulderUpper })]
public class SheepInputHandler : IInputModule, IHighlightRequester
{
	// Size of the mPastMoves ring buffer; InputEnd walks back over at most this many entries.
	private const int PAST_ENTRIES = 50;

	// In dynamic mode, vertical pointer speeds below this move the sheep fully in depth
	// (heightAlpha 1), speeds above DEPTH_CHANGE_MAX not at all, and speeds in between blend
	// linearly; e.g. speed 15 gives 1 - (15 - 10) / (20 - 10) = 0.5.
	public float HEIGHT_CHANGE_MIN = 10.0f;
	//when pushed up, must reach for the sky to switch to that
	public float DEPTH_CHANGE_MAX = 20.0f;

	// Added to the ground height to give the lowest y a dragged sheep may have.
	public float minHeightOnDrag = 0.8f;
	// In FixZ mode the sheep is lowered by a third of its clearance above the minimum height, at
	// most this much.
	public float fingerOffset = 1.5f;
	// Projected and ground-lifted drag position, taken before FixZ lowering, FixY snapping and
	// screen clamping.
	public Vector3 touchPosition = Vector3.zero;
	// True between GamePadBegin and GamePadEnd.
	public bool inputIsGamePad = false;

	// One logged drag step: the world movement applied and the Time.deltaTime of that frame.
	struct MoveDelta
	{
		public Vector3 vector;
		public float time;
	};
	// Slot of the newest logged step; UpdateModeMove advances it before writing.
	int mPastIndex = 0;

	WorldGenerator mWorldGen;

	SheepMover mSheepMover;

	SheepStateMachine mStateMachine;

	//in world coordinates
	Vector3 mMin;
	// Set on every InputBegin from the world constraints: their 2D x and y map to world x and z,
	// and y spans 0 to 2000.
	Vector3 mMax;

	// InputEnd sums logged steps until at least this many seconds are covered; it is also reused
	// as the world distance under which a release counts as a tap.
	const float THROW_INPUT_TIME = 0.15f;
	const float THROW_POWER_X = 1.3f; // mass multiplier on x
	const float THROW_POWER_Y = 1.3f; // mass multiplier on y
	// Per-axis caps applied after the throw power multipliers.
	const float MAX_THROW_FORCE_X = 8.0f;
	const float MAX_THROW_FORCE_Y = 10.0f;

	protected SheepEventController mSheepEventController;
	protected bool mHudWasVisible = false;
	// Values averaged by GetDPadAverage.
	protected Dictionary<float, Vector2> mDPadBuffer;
	protected PlanController mPlanController;
	private ModularInputHandler mInputHandler;
	private float mLastGroundHeight;
	// Cleared in InputEnd and set by the first move-mode InputUpdate, which also registers this as
	// a highlight requester; while false the look/move state is forced regardless of mMovedUp.
	private bool mFirstUpdate;
	// Whether the last forced state was StateUserInputMove (true) or StateUserInputLook (false).
	private bool mMovedUp;
	// Screen offset from the pointer to the sheep, added back before ray casting so the sheep does
	// not jump under the finger.
	private Vector3 mTouchOffset = Vector2.zero;
	private Vector3 mInputStart = Vector3.zero;
	private Vector3 mInputStartWorld = Vector3.zero;
	private const float MAX_POSITION_Y = 4.5f;
	// Set once the summed movement exceeds LongPressable.maxMovementDelta and cleared by a long
	// press; at release it picks StartGuessIntention over DecideNewPlan.
	private bool mGuessIntentionOnInputEnd = false;
	// Movement summed since InputBegin.
	private Vector3 mDelta;
	MoveDelta[] mPastMoves = new MoveDelta[PAST_ENTRIES];

	//---------------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();
		mInputHandler = GetComponent<ModularInputHandler>();
		mInputHandler.SetPriority(1000.0f);
		mWorldGen = GlobalGameObjects.WorldGenerator;
		mSheepMover = GetComponent<SheepMover>();
		mStateMachine = GetComponent<SheepStateMachine>();
		mSheepEventController = GetComponent<SheepEventController>();
		mPlanController = GetComponent<PlanController>();
		mHudWasVisible = false;
		mDPadBuffer = new Dictionary<float, Vector2>();
	}

	//---------------------------------------------------------------------------
	protected override void Init()
	{
		base.Init();
		// Module priority here is -100, separate from the 1000 given to ModularInputHandler in
		// Start.
		priority = -100;

		// A long press shows the sheep's most urgent need instead of driving the drag.
		LongPressable longPress = GetComponent<LongPressable>();
		if (longPress != null)
			longPress.callbackSuccess += OnLongPress;
	}

	//---------------------------------------------------------------------------
	public override bool WantsToClaim()
	{
		// Claims input unless the current state refuses to be aborted by input; with no state
		// machine or state it always claims.
		if (mStateMachine != null)
		{
			ISheepState state = mStateMachine.GetCurrentState();
			if (state != null)
				return state.CanBeAborted(ISheepState.AbortType.kAbortByInput);
		}
		return true;
	}

	//---------------------------------------------------------------------------
	public override bool TouchBegin(int fingerId)
	{
		Touch t;
		// If the finger cannot be found, no drag begins.
		if (Helper.GetTouchByFingerId(fingerId, out t))
		{
			return InputBegin(new Vector3(t.position.x, t.position.y, 0.0f));
		}
		return false;
	}

	//---------------------------------------------------------------------------
	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd(t.position, justCleanUp);
	}

	//---------------------------------------------------------------------------
	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return InputUpdate(movement, new Vector3(touch.position.x, touch.position.y, 0),
			InputHandler.InputHeightMode.kModeDynamic);
	}


	//---------------------------------------------------------------------------
	public override bool MouseBegin(int buttonNumber)
	{
		return InputBegin(Input.mousePosition);
	}

	//---------------------------------------------------------------------------
	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(Input.mousePosition, justCleanUp);
	}

	//---------------------------------------------------------------------------
	public override bool MouseUpdate(int mouseBtn, Vector3 movement)
	{
		return InputUpdate(movement, Input.mousePosition,
			InputHandler.InputHeightMode.kModeDynamic);
	}

	//---------------------------------------------------------------------------
	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		return UpdateRegularGamepadInput(gamePad, movement);
	}

	//---------------------------------------------------------------------------
	public override bool GamePadBegin(int number)
	{
		inputIsGamePad = true;
		// A gamepad has no pointer, so the sheep's own screen position is the start point, which
		// makes the touch offset zero.
		return InputBegin(Camera.main.WorldToScreenPoint(transform.position));
	}

	//---------------------------------------------------------------------------
	public override bool GamePadEnd(int number, bool justCleanUp)
	{
		inputIsGamePad = false;
		return InputEnd(Camera.main.WorldToScreenPoint(transform.position), justCleanUp);
	}

	//---------------------------------------------------------------------------
	private bool UpdateRegularGamepadInput(GamePad gamePad, Vector3 movement)
	{
		// Holding the upper right shoulder, or pushing the right shoulder axis past
		// Config.AxisPressedRatio, selects FixZ (the stick moves the sheep up and down at a fixed
		// depth); otherwise FixY keeps its height and moves it in depth.
		if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper)
			|| Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
		{
			return InputUpdate(movement,
				Camera.main.WorldToScreenPoint(transform.position) + movement,
				InputHandler.InputHeightMode.kModeFixZ);
		}
		else
		{
			return InputUpdate(movement,
				Camera.main.WorldToScreenPoint(transform.position) + movement,
				InputHandler.InputHeightMode.kModeFixY);
		}
	}

	//---------------------------------------------------------------------------
	private Vector2 GetDPadAverage()
	{
		// Returns zero for an empty buffer, avoiding a division by zero.
		if (mDPadBuffer.Count == 0)
			return Vector2.zero;

		Vector2 sum = Vector2.zero;
		foreach (KeyValuePair<float, Vector2> pair in mDPadBuffer)
		{
			sum += pair.Value;
		}
		return sum / (float)mDPadBuffer.Count;
	}

	//---------------------------------------------------------------------------
	public bool InputBegin(Vector3 screenPos, System.Object touchOffset = null)
	{
		// A dying sheep ignores input; update and end repeat this check.
		if (mStateMachine.GetCurrentState() as StateDying != null)
			return false;

		mGuessIntentionOnInputEnd = false;
		mDelta = Vector3.zero;
		mSheepEventController.Throw("OnSheepTapped");
		mInputStart = screenPos;
		mInputStartWorld = transform.position;
		if (touchOffset == null)
		{
			// Without an explicit offset, it is the difference between the sheep's and the
			// pointer's screen positions.
			mTouchOffset = Camera.main.WorldToScreenPoint(transform.position) - screenPos;
		}
		else
		{
			mTouchOffset = (Vector3)touchOffset;
		}
		mPlanController.RemovePausedPlan();

		WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
		mMin = new Vector3(worldConstraints.worldMin.x, 0.0f, worldConstraints.worldMin.y);
		mMax = new Vector3(worldConstraints.worldMax.x, 2000.0f, worldConstraints.worldMax.y);

		// Clearing the history keeps a throw limited to this drag; time 0 marks where valid
		// entries stop for InputEnd.
		for (int i = 0; i < PAST_ENTRIES; ++i)
		{
			mPastMoves[i].time = 0.0f;
			mPastMoves[i].vector.Set(0, 0, 0);
		}
		mPastIndex = 0;
		mSheepMover.StopTurn();
		GetComponent<SheepSoundController>().StopSound();
		SheepSoundController sheepSoundController = GetComponent<SheepSoundController>();
		if (sheepSoundController != null)
		{
			sheepSoundController.PlaySound(SheepSoundController.SheepSoundType.kSelected, string.Empty);
		}

		// Move mode and the look state are entered unless the mode is roll with no StateRoll
		// component present, or the mode is toy.
		if (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepRoll ||
			GetComponent<StateRoll>() != null)
		{
			if (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepToy)
			{
				mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
				StateUserInputLook userInput = gameObject.AddComponent<StateUserInputLook>();
				mStateMachine.ForceState(userInput);
				mMovedUp = false;
			}
		}
		return false;
	}


	//---------------------------------------------------------------------------
	private bool InputUpdate(Vector3 delta, Vector3 screenPos,
							 InputHandler.InputHeightMode heightMode)
	{
		if (mStateMachine.GetCurrentState() as StateDying != null)
			return false;

		// Compared against the squared threshold, so no square root is needed.
		mDelta += delta;
		float maxMovementDelta = LongPressable.maxMovementDelta;
		if (mDelta.sqrMagnitude > maxMovementDelta * maxMovementDelta)
			mGuessIntentionOnInputEnd = true;
		mSheepEventController.Throw("OnSheepInputUpdate");

		if (mInputHandler.inputMode == ModularInputHandler.InputMode.kModeSheepMove)
		{
			// More than 0.75 above ground forces the move state and 0.75 or less the look state;
			// each is forced only when the side changes or on the first update.
			if (transform.position.y - mSheepMover.groundHeight > 0.75f)
			{
				if (!mMovedUp || !mFirstUpdate)
				{
					StateUserInputMove userInput = gameObject.AddComponent<StateUserInputMove>();
					mStateMachine.ForceState(userInput);
					mMovedUp = true;
				}
			}
			if (transform.position.y - mSheepMover.groundHeight <= 0.75f)
			{
				if (mMovedUp || !mFirstUpdate)
				{
					StateUserInputLook userInput = gameObject.AddComponent<StateUserInputLook>();
					mStateMachine.ForceState(userInput);
					mMovedUp = false;
				}
			}

			Ray screenRay = Camera.main.ScreenPointToRay(screenPos + mTouchOffset);
			UpdateModeMove(screenPos, delta, screenRay, heightMode);
			if (!mFirstUpdate)
			{
				mFirstUpdate = true;
				GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
			}
		}
		return false;
	}

	//---------------------------------------------------------------------------
	private bool InputEnd(Vector3 screenPos, bool justCleanUp)
	{
		if (mStateMachine.GetCurrentState() as StateDying != null)
			return false;

		mFirstUpdate = false;
		if (mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepRoll &&
			mInputHandler.inputMode != ModularInputHandler.InputMode.kModeSheepToy)
		{
			// The highlighted object is read before the requester is removed.
			InputHandler highlightInputHandler = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
			{
				float totalTime = 0;
				Vector3 totalDelta = Vector3.zero;
				// Walks backwards from the newest entry, wrapping below zero (mPastIndex 2, i 3
				// gives index -1 + 50 = 49), and stops at 50 entries, an empty entry, or 0.15 s
				// gathered; z is dropped.
				for (int i = 0; i < PAST_ENTRIES && totalTime < THROW_INPUT_TIME; ++i)
				{
					int index = mPastIndex - i;
					if (index < 0)
						index = PAST_ENTRIES + index;

					if (mPastMoves[index].time <= 0.0f)
						break;
					totalTime += mPastMoves[index].time;
					totalDelta += new Vector3(mPastMoves[index].vector.x, mPastMoves[index].vector.y, 0.0f);
				}
				float SHEEP_PICKUP_MIN_DELTA = THROW_INPUT_TIME;
				// A failed throw falls through to: use a usable highlighted toy, else fall if a
				// StateUserInputMove component is present or the sheep is over a ramp, else end
				// the state on a tap, else pick a new plan.
				if (!InitiateToss(totalDelta, totalTime, justCleanUp))
				{
					ISheepState state = GetComponent<ISheepState>();
					Toy toy = (highlightInputHandler != null) ?
						highlightInputHandler.GetComponent<Toy>() : null;
					if (toy != null && !justCleanUp && toy.CanBeUsed(transform.position))
					{
						mPlanController.StartNewPlanWithState(toy.UseAction, new TargetedItem<Item>(toy));
					}
					else if (state != null && state is StateUserInputMove || WillCollideWithObstacle())
					{
						StateFalling userInput = gameObject.AddComponent<StateFalling>();
						userInput.guessIntentionWhenLanded = true;
						userInput.force = new Vector3(0, -1, 0);
						mStateMachine.ForceState(userInput);
					}
					else if (!justCleanUp && ((transform.position - mInputStartWorld).sqrMagnitude < SHEEP_PICKUP_MIN_DELTA * SHEEP_PICKUP_MIN_DELTA)
						&& mStateMachine.GetCurrentState().CanBeAborted(ISheepState.AbortType.kAbortByInput))
					{
							mStateMachine.EndState();
					}
					else if (!justCleanUp)
					{
						PlanController planController = GetComponent<PlanController>();

						if (mGuessIntentionOnInputEnd)
							planController.StartGuessIntention(null);
						else
							planController.DecideNewPlan();
					}
				}

				// Every move-mode release resets the mode, whatever branch ran.
				mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
			}
			return true;
		}
		return false;
	}

	// True if the sheep's x,z lies inside the axis-aligned footprint of any ramp in the pasture,
	// built from the ramp's collider centre and size; e.g. ramp at x 10, centre offset 0, width 4
	// covers x 8 to 12.
	private bool WillCollideWithObstacle()
	{
		List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropRamp);
		if (objects != null && objects.Count > 0)
		{
			for (int i = 0; i < objects.Count; i++)
			{
				InputHandler input = objects[i].GetComponent<InputHandler>();
				Rect bounds = new Rect(input.transform.position.x + input.averageColliderCenter.x - input.colliderSize.x * 0.5f,
										input.transform.position.z + input.averageColliderCenter.z - input.colliderSize.z * 0.5f,
										input.colliderSize.x,
										input.colliderSize.z);

				if (bounds.Contains(new Vector2(transform.position.x, transform.position.z)))
				{
					return true;
				}
			}
		}
		return false;
	}

	//---------------------------------------------------------------------------
	private void OnLongPress(Vector3 notused)
	{
		GetComponent<SheepNeedHandler>().DisplayMostUrgentNeed();
		// Clearing this makes a release after a long press call DecideNewPlan rather than guess an
		// intention.
		mGuessIntentionOnInputEnd = false;
	}

	//---------------------------------------------------------------------------
	private void UpdateModeMove(Vector3 screenPos, Vector3 delta, Ray screenRay, InputHandler.InputHeightMode heightMode)
	{
		mInputHandler.SetHeightMode(heightMode);
		float heightMovement = 0.0f;
		float heightAlpha = 0.0f;
		// With zero deltaTime heightAlpha stays 0, so no depth change is made that frame.
		if (Time.deltaTime > 0.0f)
		{
			float inputHeightSpeed = Mathf.Abs(delta.y / Time.deltaTime);

			switch (heightMode)
			{
				case InputHandler.InputHeightMode.kModeFixZ:
					heightAlpha = 0;
					break;
				case InputHandler.InputHeightMode.kModeFixY:
					heightAlpha = 1.0f;
					break;
				case InputHandler.InputHeightMode.kModeDynamic:
				default:
					if (inputHeightSpeed < HEIGHT_CHANGE_MIN)
						heightAlpha = 1.0f;
					else if (inputHeightSpeed < DEPTH_CHANGE_MAX)
						heightAlpha = 1.0f - (inputHeightSpeed - HEIGHT_CHANGE_MIN) / (DEPTH_CHANGE_MAX - HEIGHT_CHANGE_MIN);
					break;
			}
		}

		// Shifts the sheep's ground point by the screen delta, casts it back to the y = 0 plane (k
		// solves origin.y + k * direction.y = 0), and scales the resulting z change by
		// heightAlpha.
		if (heightAlpha > 0.0f)
		{
			Vector3 sheepPos = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, 0.0f, transform.position.z));
			sheepPos += delta;
			Ray ray = Camera.main.ScreenPointToRay(sheepPos);

			//we are now trying to compute the position of the sheep for the intersection with the ground at y = 0
			float k = -ray.origin.y / ray.direction.y;
			Vector3 intersectionAtHeight = ray.origin + k * ray.direction;
			heightMovement = (intersectionAtHeight.z - transform.position.z) * heightAlpha;
		}

		Vector3 newPos = transform.position;
		// A ray with no z component cannot meet a z plane; then the raw delta goes to SheepMover.
		if (screenRay.direction.z != 0.0f)
		{
			//clamp z
			float percent = (transform.position.z + heightMovement);
			if (percent < mMin.z)
				percent = mMin.z;
			if (percent > mMax.z)
				percent = mMax.z;
			// Intersects the pointer ray with the plane z = percent; without movement, outside
			// FixZ, the sheep stays put.
			if (delta.sqrMagnitude > 0.0f || heightMode == InputHandler.InputHeightMode.kModeFixZ)
			{
				float k = (percent - screenRay.origin.z) / screenRay.direction.z;
				newPos = screenRay.origin + k * screenRay.direction;
			}
			float groundHeight = mWorldGen != null ? mWorldGen.GetGroundHeight(transform.position) + minHeightOnDrag :
													 minHeightOnDrag;
			// Lifts the sheep to the minimum height; outside FixZ the same amount is taken off z,
			// floored at mMin.z. E.g. ground 2 and minHeightOnDrag 0.8 give 2.8, so y 2.3 rises by
			// 0.5 and z drops by 0.5.
			if (newPos.y < groundHeight)
			{
				float d = groundHeight - newPos.y;
				newPos.y += d;

				if (mInputHandler.GetHeightMode() != InputHandler.InputHeightMode.kModeFixZ)
				{
					newPos.z -= d;
				}
				if (newPos.z < mMin.z)
				{
					newPos.z = mMin.z;
				}
			}

			touchPosition = newPos;
			if (mInputHandler.GetHeightMode() == InputHandler.InputHeightMode.kModeFixZ)
			{
				// E.g. fingerOffset 1.5: clearance 6 clamps to 4.5 and lowers by 1.5; clearance
				// 1.2 lowers by 0.4.
				float overhand = newPos.y - groundHeight;
				float t = Mathf.Clamp(overhand, 0.0f, fingerOffset * 3.0f) / 3.0f; ;

				newPos.y -= t;
			}
			else if (mInputHandler.GetHeightMode() == InputHandler.InputHeightMode.kModeFixY)
			{
				// FixY snaps to the ground under the new position when within 0.1 of it, otherwise
				// keeps the current height.
				float groundHeightBelow = mWorldGen.GetGroundHeight(newPos);

				newPos.y = mSheepMover.groundDistance < 0.1f ? groundHeightBelow : transform.position.y;
			}

			newPos = mInputHandler.ClampInScreenBounds(newPos, true, true);

			// At either depth bound, tiny horizontal input leaves x unchanged.
			if (newPos.z <= mMin.z || Mathf.Abs(newPos.z - mMax.z) < 0.01f)
			{
				if (Mathf.Abs(delta.x) <= 0.01f)
					newPos.x = transform.position.x;
			}

			// From here delta is the world-space movement rather than the screen movement.
			delta = newPos - transform.position;
		}

		mSheepMover.SetUserMovement(delta);

		mPastIndex++;
		if (mPastIndex >= PAST_ENTRIES)
			mPastIndex = 0;
		// The logged step gets extra upward movement equal to how far the new position lies below
		// the mover's ground height.
		delta.y += Mathf.Max(mSheepMover.groundHeight - newPos.y, 0);
		mPastMoves[mPastIndex].time = Time.deltaTime;
		mPastMoves[mPastIndex].vector = delta;

		// Scrolls the camera from the pointer's position relative to where the drag began.
		mInputHandler.ApplyCameraScrolling(screenPos, mInputStart, true, false);

	}

	private bool InitiateToss(Vector3 delta, float time, bool justCleanUp)
	{
		if (justCleanUp)
			return false;

		// Depth is ignored; LAND_HEIGHT is 0.1 plus ground distance, capped at 1, so near the
		// ground a sharper flick is needed (distance 0 requires speed of at least 2).
		delta.z = 0.0f;
		float speed = delta.magnitude;
		float LAND_HEIGHT = Mathf.Min(0.1f + mSheepMover.groundDistance, 1.0f);
		if (time <= 0.0f || (speed * LAND_HEIGHT) < 0.2f)
			return false;

		Vector3 deltaNormalized = delta.normalized;
		const float FORCE_CONSTANT = 5.0f;
		const float MIN_FORCE_CONSTANT = 1.0f;
		const float FORCE_SCALER = 25.0f;


		// Magnitude is max(1, speed / 25) * 5, never below 5; e.g. speed 50 along (0.6, 0.8) gives
		// (6, 8), times 1.3 gives (7.8, 10.4), and y clamps to 10.
		float mag = (Mathf.Max(MIN_FORCE_CONSTANT, speed / FORCE_SCALER)) * FORCE_CONSTANT;
		Vector3 force = deltaNormalized * mag;
		force.x *= THROW_POWER_X;
		force.y *= THROW_POWER_Y;
		force.x = Mathf.Clamp(force.x, -MAX_THROW_FORCE_X, MAX_THROW_FORCE_X);
		force.y = Mathf.Clamp(force.y, -MAX_THROW_FORCE_Y, MAX_THROW_FORCE_Y);

		StateFalling stateFalling = gameObject.AddComponent<StateFalling>();
		stateFalling.guessIntentionWhenLanded = false;
		stateFalling.force = force;
		mStateMachine.ForceState(stateFalling);

		return true;
	}

	//---------------------------------------------------------------------------
	public override bool AllowResourceShopToBeOpened()
	{
		// Always refuses to open the resource shop.
		return false;
	}

	#region IHighlight Interface

	//---------------------------------------------------------------------------
	public HighlightProperties GetHighlightProperties()
	{
		// Asks for toy highlighting around the sheep's current position.
		return new HighlightProperties(gameObject, HighlightProperties.HIGHLIGHT_TOYS, transform.position, false);
	}

	#endregion
};
