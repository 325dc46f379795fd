using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of everything that takes touches, mouse buttons or gamepads. InputMaster hands a press to
/// the handler under it (ClaimTouch, ClaimMouseInput, ClaimControllerInput), which calls the Begin
/// hook at once; afterwards InputMaster calls UpdateInputs every frame, which drives the Update
/// hooks and, when a finger is lifted or a button released, the End hook. A handler keeps the ids
/// it holds in mClaimedTouches, mClaimedMouseInputs and mClaimedControllerInput.
/// A gamepad is held by exactly one handler at a time, recorded on the pad (GamePad.SetIsClaimed);
/// when a handler lets a pad go, the pad returns to its cursor.
/// </summary>
public class InputHandler : MonoBehaviour
{
	/// <summary>
	/// How a drag moves an object in depth: dynamic lets the drag speed decide between height and
	/// depth, the others keep the height (FixY) or the depth (FixZ).
	/// </summary>
	public enum InputHeightMode
	{
		kModeDynamic,
		kModeFixY,
		kModeFixZ
	}

	/// <summary>
	/// Priorities of 10000 and more win over any world object under the same press (see
	/// InputMaster.FindTargets); popups use 12000 and more.
	/// </summary>
	public const float PRIORITY_INGAME_UI = 10000f;
	public const float PRIORITY_HUD_SHOP = 11000f;
	public const float PRIORITY_PAUSE = 13000f;

	/// <summary>
	/// Offered to GamepadUIBaseInputHandler as a target of the gamepad highlight.
	/// </summary>
	public bool offerToGamepad = true;

	/// <summary>
	/// Collider measures relative to transform.position, taken for an object that is not
	/// mirrored: a mirrored object (negative x scale) has to flip the x values.
	/// </summary>
	public Vector3 averageColliderCenter = Vector3.zero;
	public Vector3 colliderSize = Vector3.zero;
	public Vector3 maxColliderDimensions = Vector3.zero;

	[SerializeField]
	protected float mPriority = 100f;

	protected List<int> mClaimedTouches = new List<int>();
	protected List<int> mClaimedMouseInputs = new List<int>();
	protected List<int> mClaimedControllerInput = new List<int>();

	protected InputHeightMode mHeightMode = InputHeightMode.kModeDynamic;

	protected CameraController mCameraController;

	private Dictionary<int, Touch> mLastTouches = new Dictionary<int, Touch>();
	private Dictionary<int, Vector3> mLastMousePositions = new Dictionary<int, Vector3>();

	// Inputs whose End hook is running, so a release from inside that hook does not end them twice.
	private HashSet<int> mEndingTouches = new HashSet<int>();
	private HashSet<int> mEndingMouseInputs = new HashSet<int>();
	private HashSet<int> mEndingControllerInputs = new HashSet<int>();

	private bool mCallInputEndMethods = true;
	private Vector3 mColliderScale = Vector3.zero;

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected virtual void Start()
	{
		RegisterWithInputMaster();

		if (mCameraController == null)
		{
			mCameraController = GlobalGameObjects.CameraController;
		}

		RecalculateColliderSize();
	}

	private void OnEnable()
	{
		RegisterWithInputMaster();
	}

	private void OnDisable()
	{
		InputMaster inputMaster = GlobalGameObjects.InputMaster;
		if (inputMaster != null)
		{
			inputMaster.RemoveInputHandler(this);
		}
	}

	/// <summary>
	/// Keeps the collider measures right for objects that change their size, e.g. a growing sheep.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (transform.lossyScale != mColliderScale)
		{
			RecalculateColliderSize();
		}
	}

	/// <summary>
	/// Lets go of everything the handler holds, so gamepads go back to their cursors.
	/// </summary>
	protected virtual void OnDestroy()
	{
		// While quitting, or once the scene's InputMaster is gone, there is nobody to hand back to.
		InputMaster inputMaster = GlobalGameObjects.InputMaster;
		if (Config.applicationHasQuit || inputMaster == null)
		{
			return;
		}

		ReleaseAllInputs(false);
		inputMaster.RemoveInputHandler(this);
		inputMaster.ReleaseClaimedInput(this);
	}

	private void RegisterWithInputMaster()
	{
		InputMaster inputMaster = GlobalGameObjects.InputMaster;
		if (inputMaster != null)
		{
			inputMaster.RegisterInputHandler(this);
		}
	}

	//===================================================================================
	//PRIORITY
	//===================================================================================
	public void SetPriority(float priority)
	{
		mPriority = priority;
	}

	public float GetPriority()
	{
		return mPriority;
	}

	/// <summary>
	/// Priority weighted by how well the handler fits a press at screenPosition. A handler with a
	/// priority of 0 or less never wins a press.
	/// </summary>
	public float GetPrioritizedInputValue(Vector3 screenPosition)
	{
		return mPriority * GetInputValue(screenPosition);
	}

	/// <summary>
	/// Closeness of the press to the middle of the colliders, 1 right on it and falling with the
	/// distance (0.5 at a tenth of the screen size away).
	/// </summary>
	protected virtual float GetInputValue(Vector3 screenPosition)
	{
		Camera referenceCamera = GetReferenceCamera();
		if (referenceCamera == null)
		{
			return 1.0f;
		}

		Vector3 center = referenceCamera.WorldToScreenPoint(GetColliderCenter());
		float distance = Vector2.Distance(new Vector2(screenPosition.x, screenPosition.y), new Vector2(center.x, center.y));
		float reference = Mathf.Max(1.0f, Mathf.Max(Screen.width, Screen.height) * 0.1f);
		return 1.0f / (1.0f + distance / reference);
	}

	//===================================================================================
	//VIRTUAL INTERFACE
	//===================================================================================
	public virtual bool WantsToClaim()
	{
		return isActiveAndEnabled;
	}

	public virtual bool ContinueOnPause()
	{
		return false;
	}

	protected virtual bool AllowResourceShopToBeOpened()
	{
		return true;
	}

	protected virtual bool AllowScreenshot()
	{
		return true;
	}

	/// <summary>
	/// Camera the handler's object is seen through: the UI camera for objects on the UI layer,
	/// otherwise the main camera.
	/// </summary>
	public virtual Camera GetReferenceCamera()
	{
		if (gameObject.layer == LayerMask.NameToLayer("UI") && GlobalGameObjects.UICamera != null)
		{
			return GlobalGameObjects.UICamera;
		}
		return Camera.main;
	}

	public InputArea GetInputArea()
	{
		return GetComponent<InputArea>();
	}

	//===================================================================================
	//HOOKS
	//===================================================================================
	protected virtual void MouseBegin(int mouseBtn)
	{
	}

	/// <summary>
	/// movement is the mouse movement since the last frame in screen pixels.
	/// </summary>
	protected virtual void MouseUpdate(int btnId, Vector3 movement)
	{
	}

	protected virtual void MouseEnded(int mouseBtn)
	{
	}

	protected virtual void MouseWheelUpdate(float wheel)
	{
	}

	protected virtual void TouchBegin(int fingerId)
	{
	}

	/// <summary>
	/// movement is the finger movement since the last frame in screen pixels.
	/// </summary>
	protected virtual void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
	}

	protected virtual void TouchEnded(int fingerId, Touch t)
	{
	}

	protected virtual void GamePadBegin(int index)
	{
	}

	/// <summary>
	/// movement is the way the stick or d-pad moves the cursor this frame, in screen pixels.
	/// The base opens the gem shop on Y and takes a screenshot when both shoulder buttons are
	/// pressed, where the handler allows it.
	/// </summary>
	protected virtual void GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		if (gamePad.GetButtonDown(GamePadButton.kButtonY) && AllowResourceShopToBeOpened())
		{
			OpenResourceShop();
		}

		bool left = gamePad.GetButton(GamePadButton.kButtonLeftShoulderUpper);
		bool right = gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper);
		bool pressedNow = gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) || gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper);
		if (left && right && pressedNow && AllowScreenshot())
		{
			TakeScreenshot(gamePad.GetIndex());
		}
	}

	protected virtual void GamePadEnd(int index)
	{
	}

	/// <summary>
	/// The handler was hit by a press that went to no handler, because it did not want to claim it.
	/// </summary>
	public virtual void HitTouch(int fingerId)
	{
	}

	public virtual void HitMouseInput(int buttonNumber)
	{
	}

	public virtual void HitControllerInput(int number)
	{
	}

	//===================================================================================
	//GAMEPAD SHORTCUTS
	//===================================================================================
	/// <summary>
	/// Opens the gem shop, unless it is already open or queued.
	/// </summary>
	protected void OpenResourceShop()
	{
		PopupQueue.PopupResourceShopParameters parameters = new PopupQueue.PopupResourceShopParameters() {
			Resource = Resource.Gem,
			AddBackgroundPlane = true,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
		};

		if (PopupQueue.PopupAlreadyInQueue(parameters))
		{
			return;
		}
		if (PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters.GetType() == parameters.GetType())
		{
			return;
		}

		PopupQueue.CreatePopup<PopupResourceShop>(parameters);
	}

	/// <summary>
	/// Presses the screenshot button of the HUD, so it does what a tap on it does.
	/// </summary>
	private void TakeScreenshot(int gamePadIndex)
	{
		ScreenshotDisplay display = GlobalGameObjects.ScreenshotDisplay;
		if (display == null || display.GetButton() == null)
		{
			return;
		}

		InputHandler button = display.GetButton().GetComponent<InputHandler>();
		if (button != null && button.isActiveAndEnabled)
		{
			button.HitControllerInput(gamePadIndex);
		}
	}

	//===================================================================================
	//CLAIMING
	//===================================================================================
	public void ClaimTouch(Touch touch)
	{
		int fingerId = touch.fingerId;
		mLastTouches[fingerId] = touch;

		if (mClaimedTouches.Contains(fingerId))
		{
			return;
		}

		mClaimedTouches.Add(fingerId);
		ClaimWithInputMaster();
		TouchBegin(fingerId);
	}

	public void ClaimMouseInput(int mouseBtn)
	{
		mLastMousePositions[mouseBtn] = Input.mousePosition;

		if (mClaimedMouseInputs.Contains(mouseBtn))
		{
			return;
		}

		mClaimedMouseInputs.Add(mouseBtn);
		ClaimWithInputMaster();
		MouseBegin(mouseBtn);
	}

	/// <summary>
	/// Takes the gamepad: the pad records this handler as its claimee, and the handler that held
	/// the pad before lets it go (with its GamePadEnd).
	/// </summary>
	public virtual void ClaimControllerInput(int number)
	{
		bool isNew = !mClaimedControllerInput.Contains(number);
		if (isNew)
		{
			mClaimedControllerInput.Add(number);
		}

		GamePad gamePad = GamePadController.GetGamePad(number);
		InputHandler previous = null;
		if (gamePad != null)
		{
			previous = gamePad.GetClaimee();
			if (previous != this)
			{
				SetGamePadClaimee(gamePad, this);
			}
		}

		ClaimWithInputMaster();

		if (previous != null && previous != this && previous.mClaimedControllerInput.Contains(number))
		{
			previous.ReleaseControllerInput(number);
		}

		if (isNew)
		{
			GamePadBegin(number);
		}
	}

	private void ClaimWithInputMaster()
	{
		InputMaster inputMaster = GlobalGameObjects.InputMaster;
		if (inputMaster != null)
		{
			inputMaster.ClaimInputHandler(this);
		}
	}

	private static void SetGamePadClaimee(GamePad gamePad, InputHandler handler)
	{
		// GamePad.SetIsClaimed also claims the handler with InputMaster, so it needs one.
		if (GlobalGameObjects.InputMaster == null)
		{
			return;
		}
		gamePad.SetIsClaimed(handler != null, handler);
	}

	/// <summary>
	/// Hands every input this handler holds to another handler: the held touches and mouse buttons
	/// end here and begin there, and the gamepads change their claimee.
	/// </summary>
	public virtual void GiveInputsToHandler(InputHandler handler)
	{
		if (handler == null || handler == this)
		{
			return;
		}

		int[] touches = mClaimedTouches.ToArray();
		for (int i = 0; i < touches.Length; ++i)
		{
			int fingerId = touches[i];
			ReleaseTouchInput(fingerId);

			Touch touch;
			if (FindTouch(fingerId, out touch) && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{
				handler.ClaimTouch(touch);
			}
		}

		int[] mouseInputs = mClaimedMouseInputs.ToArray();
		for (int i = 0; i < mouseInputs.Length; ++i)
		{
			int mouseBtn = mouseInputs[i];
			ReleaseMouseInput(mouseBtn);

			if (Input.GetMouseButton(mouseBtn))
			{
				handler.ClaimMouseInput(mouseBtn);
			}
		}

		int[] controllers = mClaimedControllerInput.ToArray();
		for (int i = 0; i < controllers.Length; ++i)
		{
			int number = controllers[i];
			handler.ClaimControllerInput(number);

			// The claim above already took the pad from here if the pad had this handler as its
			// claimee; otherwise the id is dropped now.
			if (mClaimedControllerInput.Contains(number))
			{
				ReleaseControllerInput(number);
			}
		}
	}

	//===================================================================================
	//RELEASING
	//===================================================================================
	/// <summary>
	/// Lets go of every input. With callInputEndMethods the End hooks run first, as if the fingers
	/// had been lifted; without, the inputs are just dropped.
	/// </summary>
	public void ReleaseAllInputs(bool callInputEndMethods = false)
	{
		bool previous = mCallInputEndMethods;
		mCallInputEndMethods = callInputEndMethods;
		try
		{
			int[] touches = mClaimedTouches.ToArray();
			for (int i = 0; i < touches.Length; ++i)
			{
				ReleaseTouchInput(touches[i]);
			}

			int[] mouseInputs = mClaimedMouseInputs.ToArray();
			for (int i = 0; i < mouseInputs.Length; ++i)
			{
				ReleaseMouseInput(mouseInputs[i]);
			}

			int[] controllers = mClaimedControllerInput.ToArray();
			for (int i = 0; i < controllers.Length; ++i)
			{
				ReleaseControllerInput(controllers[i]);
			}
		}
		finally
		{
			mCallInputEndMethods = previous;
		}
	}

	public virtual void ReleaseTouchInput(int fingerId)
	{
		if (!mClaimedTouches.Contains(fingerId) || mEndingTouches.Contains(fingerId))
		{
			return;
		}

		if (mCallInputEndMethods)
		{
			Touch touch;
			if (!mLastTouches.TryGetValue(fingerId, out touch))
			{
				touch = new Touch();
				touch.fingerId = fingerId;
			}

			mEndingTouches.Add(fingerId);
			try
			{
				TouchEnded(fingerId, touch);
			}
			finally
			{
				mEndingTouches.Remove(fingerId);
			}
		}

		mClaimedTouches.Remove(fingerId);
		mLastTouches.Remove(fingerId);
		OnInputReleased();
	}

	public virtual void ReleaseMouseInput(int mouseBtn)
	{
		if (!mClaimedMouseInputs.Contains(mouseBtn) || mEndingMouseInputs.Contains(mouseBtn))
		{
			return;
		}

		if (mCallInputEndMethods)
		{
			mEndingMouseInputs.Add(mouseBtn);
			try
			{
				MouseEnded(mouseBtn);
			}
			finally
			{
				mEndingMouseInputs.Remove(mouseBtn);
			}
		}

		mClaimedMouseInputs.Remove(mouseBtn);
		mLastMousePositions.Remove(mouseBtn);
		OnInputReleased();
	}

	/// <summary>
	/// Ends the gamepad input here; a pad that still has this handler as its claimee goes back to
	/// its cursor.
	/// </summary>
	public virtual void ReleaseControllerInput(int number)
	{
		if (!mClaimedControllerInput.Contains(number) || mEndingControllerInputs.Contains(number))
		{
			return;
		}

		if (mCallInputEndMethods)
		{
			mEndingControllerInputs.Add(number);
			try
			{
				GamePadEnd(number);
			}
			finally
			{
				mEndingControllerInputs.Remove(number);
			}
		}

		mClaimedControllerInput.Remove(number);

		GamePad gamePad = GamePadController.GetGamePad(number);
		if (gamePad != null && gamePad.IsClaimedBy(this))
		{
			CursorInputHandler cursor = gamePad.GetCursorInputHandler();
			if (cursor != null && cursor != this)
			{
				cursor.ClaimControllerInput(number);
			}
			else
			{
				SetGamePadClaimee(gamePad, null);
			}
		}

		OnInputReleased();
	}

	private void OnInputReleased()
	{
		if (HasUserInput())
		{
			return;
		}

		InputMaster inputMaster = GlobalGameObjects.InputMaster;
		if (inputMaster != null)
		{
			inputMaster.ReleaseClaimedInput(this);
		}
	}

	//===================================================================================
	//UPDATE
	//===================================================================================
	/// <summary>
	/// Called by InputMaster every frame while the handler holds input.
	/// </summary>
	public void UpdateInputs()
	{
		UpdateTouches();
		UpdateMouseInputs();
		UpdateControllerInputs();

		OnInputReleased();
	}

	private void UpdateTouches()
	{
		if (mClaimedTouches.Count == 0)
		{
			return;
		}

		int[] fingerIds = mClaimedTouches.ToArray();
		for (int i = 0; i < fingerIds.Length; ++i)
		{
			int fingerId = fingerIds[i];
			if (!mClaimedTouches.Contains(fingerId))
			{
				continue;
			}

			Touch last;
			bool hasLast = mLastTouches.TryGetValue(fingerId, out last);

			Touch touch;
			bool found = FindTouch(fingerId, out touch);
			if (!found)
			{
				// The finger is gone without an Ended phase; it ends where it was seen last.
				touch = hasLast ? last : new Touch();
				touch.fingerId = fingerId;
				touch.phase = TouchPhase.Ended;
			}

			Vector3 movement = hasLast ? (Vector3)(touch.position - last.position) : Vector3.zero;
			mLastTouches[fingerId] = touch;

			bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			if (!ended || movement.sqrMagnitude > 0.0f)
			{
				TouchUpdate(fingerId, movement, touch);
			}

			if (ended)
			{
				ReleaseTouchInput(fingerId);
			}
		}
	}

	private void UpdateMouseInputs()
	{
		if (mClaimedMouseInputs.Count == 0)
		{
			return;
		}

		int[] buttons = mClaimedMouseInputs.ToArray();
		for (int i = 0; i < buttons.Length; ++i)
		{
			int mouseBtn = buttons[i];
			if (!mClaimedMouseInputs.Contains(mouseBtn))
			{
				continue;
			}

			Vector3 position = Input.mousePosition;
			Vector3 last;
			Vector3 movement = mLastMousePositions.TryGetValue(mouseBtn, out last) ? position - last : Vector3.zero;
			mLastMousePositions[mouseBtn] = position;

			bool held = Input.GetMouseButton(mouseBtn);
			if (held || movement.sqrMagnitude > 0.0f)
			{
				MouseUpdate(mouseBtn, movement);
			}

			if (!held)
			{
				ReleaseMouseInput(mouseBtn);
			}
		}

		if (mClaimedMouseInputs.Count > 0)
		{
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0.0f)
			{
				MouseWheelUpdate(wheel);
			}
		}
	}

	private void UpdateControllerInputs()
	{
		if (mClaimedControllerInput.Count == 0)
		{
			return;
		}

		int[] numbers = mClaimedControllerInput.ToArray();
		for (int i = 0; i < numbers.Length; ++i)
		{
			int number = numbers[i];
			if (!mClaimedControllerInput.Contains(number))
			{
				continue;
			}

			GamePad gamePad = GamePadController.GetGamePad(number);
			if (gamePad == null || !gamePad.IsClaimedBy(this))
			{
				// The pad was taken by another handler without a hand-over.
				ReleaseControllerInput(number);
				continue;
			}

			GamePadUpdate(gamePad, GetCursorMovement(gamePad));
		}
	}

	/// <summary>
	/// Left stick and d-pad together move the cursor at GamePadController.CURSOR_SPEED pixels per
	/// second of real time, so the cursor also moves while the game is paused.
	/// </summary>
	protected static Vector3 GetCursorMovement(GamePad gamePad)
	{
		float x = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX) + gamePad.GetAxis(GamePadAxis.kAxisDPadX), -1.0f, 1.0f);
		float y = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogY) + gamePad.GetAxis(GamePadAxis.kAxisDPadY), -1.0f, 1.0f);
		return new Vector3(x, y, 0.0f) * GamePadController.CURSOR_SPEED * RealTimesystem.RealDeltaTime;
	}

	private static bool FindTouch(int fingerId, out Touch touch)
	{
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch candidate = Input.GetTouch(i);
			if (candidate.fingerId == fingerId)
			{
				touch = candidate;
				return true;
			}
		}
		touch = new Touch();
		return false;
	}

	//===================================================================================
	//STATE
	//===================================================================================
	public bool HasUserInput()
	{
		return mClaimedTouches.Count > 0 || mClaimedMouseInputs.Count > 0 || mClaimedControllerInput.Count > 0;
	}

	/// <summary>
	/// Index of the first gamepad held, -1 for none.
	/// </summary>
	public int GetClaimedGamepadIndex()
	{
		return mClaimedControllerInput.Count > 0 ? mClaimedControllerInput[0] : -1;
	}

	public int GetClaimedMouseIndex()
	{
		return mClaimedMouseInputs.Count > 0 ? mClaimedMouseInputs[0] : -1;
	}

	/// <summary>
	/// Finger id of the first touch held, -1 for none.
	/// </summary>
	public int GetClaimedTouchIndex()
	{
		return mClaimedTouches.Count > 0 ? mClaimedTouches[0] : -1;
	}

	public InputHeightMode GetHeightMode()
	{
		return mHeightMode;
	}

	//===================================================================================
	//COLLIDERS AND HIGHLIGHT
	//===================================================================================
	/// <summary>
	/// Measures the enabled colliders of the object and its active children, except those of a
	/// child with an input handler of its own (e.g. a placed prop's accept and cancel buttons).
	/// </summary>
	public void RecalculateColliderSize()
	{
		mColliderScale = transform.lossyScale;

		Collider[] colliders = GetComponentsInChildren<Collider>();
		Bounds total = new Bounds();
		Vector3 centerSum = Vector3.zero;
		int count = 0;
		for (int i = 0; i < colliders.Length; ++i)
		{
			Collider current = colliders[i];
			if (current == null || !current.enabled)
			{
				continue;
			}
			if (current.gameObject != gameObject && current.GetComponent<InputHandler>() != null)
			{
				continue;
			}

			Bounds bounds = current.bounds;
			if (count == 0)
			{
				total = bounds;
			}
			else
			{
				total.Encapsulate(bounds);
			}
			centerSum += bounds.center;
			count++;
		}

		if (count == 0)
		{
			averageColliderCenter = Vector3.zero;
			colliderSize = Vector3.zero;
			maxColliderDimensions = Vector3.zero;
			return;
		}

		Vector3 position = transform.position;
		averageColliderCenter = centerSum / count - position;
		colliderSize = total.size;
		maxColliderDimensions = total.max - position;

		if (mColliderScale.x < 0.0f)
		{
			averageColliderCenter.x = -averageColliderCenter.x;
			maxColliderDimensions.x = position.x - total.min.x;
		}
	}

	/// <summary>
	/// World position of the middle of the colliders, mirrored objects included.
	/// </summary>
	private Vector3 GetColliderCenter()
	{
		Vector3 offset = averageColliderCenter;
		if (transform.lossyScale.x < 0.0f)
		{
			offset.x = -offset.x;
		}
		return transform.position + offset;
	}

	private bool GetColliderBounds(out Bounds total)
	{
		total = new Bounds();
		bool found = false;
		Collider[] colliders = GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; ++i)
		{
			if (colliders[i] == null || !colliders[i].enabled)
			{
				continue;
			}
			if (!found)
			{
				total = colliders[i].bounds;
				found = true;
			}
			else
			{
				total.Encapsulate(colliders[i].bounds);
			}
		}
		return found;
	}

	/// <summary>
	/// Where the gamepad highlight of popups frames this handler: the middle of its colliders.
	/// </summary>
	public virtual Vector3 GetHighlightedPosition()
	{
		Bounds bounds;
		if (GetColliderBounds(out bounds))
		{
			return bounds.center;
		}
		return GetColliderCenter();
	}

	public virtual Vector3 GetHighlightedSize()
	{
		Bounds bounds;
		if (GetColliderBounds(out bounds))
		{
			return bounds.size;
		}
		return colliderSize;
	}

	/// <summary>
	/// Point just above the object's colliders, in the world of the UI camera, where the decay bar
	/// of the object is shown.
	/// </summary>
	public virtual Vector3 GetPositionForDecayBar()
	{
		Camera referenceCamera = GetReferenceCamera();
		Camera uiCamera = GlobalGameObjects.UICamera;
		float height = Mathf.Max(maxColliderDimensions.y, 0.5f) + 0.1f;
		Vector3 top = transform.position + Vector3.up * height;
		if (referenceCamera == null || uiCamera == null || referenceCamera == uiCamera)
		{
			return top;
		}

		Vector3 screenPosition = referenceCamera.WorldToScreenPoint(top);
		screenPosition.z = 2.0f;
		return uiCamera.ScreenToWorldPoint(screenPosition);
	}

	//===================================================================================
	//SCREEN AND CAMERA
	//===================================================================================
	/// <summary>
	/// Moves a world position of this object back on screen, keeping the colliders inside the
	/// screen where they fit, at the same depth.
	/// </summary>
	public Vector3 ClampInScreenBounds(Vector3 worldPosition, bool clampHorizontal = true, bool clampVertical = true)
	{
		Camera referenceCamera = GetReferenceCamera();
		if (referenceCamera == null)
		{
			return worldPosition;
		}

		Vector3 screenPosition = referenceCamera.WorldToScreenPoint(worldPosition);
		if (screenPosition.z <= 0.0f)
		{
			return worldPosition;
		}

		Vector3 screenSize = referenceCamera.WorldToScreenPoint(worldPosition + colliderSize * 0.5f) - screenPosition;
		float marginX = Mathf.Min(Mathf.Abs(screenSize.x), Screen.width * 0.5f);
		float marginY = Mathf.Min(Mathf.Abs(screenSize.y), Screen.height * 0.5f);
		float maxY = Screen.height * Config.GetAvailableScreenHeight(true);

		Vector3 clamped = screenPosition;
		if (clampHorizontal)
		{
			clamped.x = Mathf.Clamp(clamped.x, marginX, Mathf.Max(marginX, Screen.width - marginX));
		}
		if (clampVertical)
		{
			clamped.y = Mathf.Clamp(clamped.y, 0.0f, Mathf.Max(0.0f, maxY - marginY));
		}

		if (clamped == screenPosition)
		{
			return worldPosition;
		}
		return referenceCamera.ScreenToWorldPoint(clamped);
	}

	/// <summary>
	/// Scrolls the game camera while a drag is held near the left or right screen edge. With
	/// moveWithCamera the object moves along, so it stays under the finger. Unless
	/// scrollImmediately, a drag has to leave its start point first, so grabbing something at the
	/// edge does not scroll.
	/// </summary>
	public void ApplyCameraScrolling(Vector3 screenPosition, Vector3 inputStart, bool moveWithCamera = false, bool scrollImmediately = false)
	{
		if (mCameraController == null)
		{
			mCameraController = GlobalGameObjects.CameraController;
			if (mCameraController == null)
			{
				return;
			}
		}

		if (!scrollImmediately)
		{
			Vector2 dragged = new Vector2(screenPosition.x - inputStart.x, screenPosition.y - inputStart.y);
			if (dragged.magnitude < LongPressable.maxMovementDelta)
			{
				return;
			}
		}

		Vector3 cameraMovement = mCameraController.ScrollAtScreenEdge(screenPosition);
		if (moveWithCamera && cameraMovement != Vector3.zero)
		{
			transform.position += cameraMovement;
		}
	}
}
