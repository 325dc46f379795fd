using UnityEngine;

/// <summary>
/// Module that reports a press held in place for Config.LongPressDuration seconds
/// (callbackSuccess, with the screen position) and the end of such a long press
/// (callbackInputEnd). While long presses are on, it claims presses for its object (callers that
/// must not be long pressed, e.g. a flashed sheep or a swing in use, switch it off). It never
/// consumes input, so the other modules still see the press. An ILongPressFilter on the same
/// object decides where a long press may fire.
/// </summary>
public class LongPressable : IInputModule
{
	public delegate void LongPressSuccess(Vector3 screenPosition);
	public delegate void LongPressInputEnd();

	public LongPressSuccess callbackSuccess;
	public LongPressInputEnd callbackInputEnd;

	/// <summary>
	/// Scales the drag tolerance of the next long press only, e.g. 0.5 for half of it.
	/// </summary>
	public float dragToleranceFactorForNextLongPress = 1.0f;

	// Switched off for every long press, e.g. while a speech bubble is shown.
	private static bool sLongpressActive = true;

	private bool mEnabled = true;
	private ILongPressFilter mFilter;

	private bool mPressing = false;
	private bool mFired = false;
	private float mPressStartTime = 0.0f;
	private float mExtraDelay = 0.0f;
	private Vector3 mMovement = Vector3.zero;
	private Vector3 mScreenPosition = Vector3.zero;

	private int mFingerId = -1;
	private int mMouseButton = -1;
	private int mGamePadIndex = -1;

	/// <summary>
	/// Distance in screen pixels a press may move and still count as held in place; it grows with
	/// the screen density.
	/// </summary>
	public static float maxMovementDelta
	{
		get
		{
			return 20.0f * ScreenData.densityScale;
		}
	}

	public static void SetLongpressActive(bool active)
	{
		sLongpressActive = active;
	}

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected override void Init()
	{
		base.Init();
		// Sees every press before the modules that may consume it.
		priority = Mathf.Max(priority, 1000);
	}

	protected override void Start()
	{
		base.Start();
		mFilter = GetComponent<ILongPressFilter>();
	}

	private void Update()
	{
		if (!mPressing || mFired)
		{
			return;
		}

		UpdateScreenPosition();

		if (Time.realtimeSinceStartup - mPressStartTime < Config.LongPressDuration + mExtraDelay)
		{
			return;
		}

		if (!mEnabled || !sLongpressActive)
		{
			return;
		}
		if (mFilter != null && !mFilter.IsValidLongpressLocation(mScreenPosition))
		{
			return;
		}

		mFired = true;
		if (callbackSuccess != null)
		{
			callbackSuccess(mScreenPosition);
		}
	}

	//===================================================================================
	//SETTINGS
	//===================================================================================
	/// <summary>
	/// Switches long presses of this object on or off; switching off ends a long press that is
	/// running.
	/// </summary>
	public void EnableLongpress(bool enable)
	{
		mEnabled = enable;
		if (!enable && mPressing)
		{
			EndPress();
		}
	}

	/// <summary>
	/// Makes the press running now, or the next one, wait delay seconds longer before it counts
	/// as a long press.
	/// </summary>
	public void SetDelay(float delay)
	{
		mExtraDelay = Mathf.Max(0.0f, delay);
		if (mPressing)
		{
			mPressStartTime = Time.realtimeSinceStartup - Config.LongPressDuration;
		}
	}

	public override bool WantsToClaim()
	{
		return mEnabled && sLongpressActive;
	}

	//===================================================================================
	//INPUT
	//===================================================================================
	public override bool MouseBegin(int mouseBtn)
	{
		BeginPress();
		mMouseButton = mouseBtn;
		return false;
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		TrackMovement(movement);
		return false;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		EndPress();
		return false;
	}

	public override bool TouchBegin(int fingerId)
	{
		BeginPress();
		mFingerId = fingerId;
		UpdateScreenPosition();
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		mScreenPosition = touch.position;
		TrackMovement(movement);
		return false;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		EndPress();
		return false;
	}

	public override bool GamePadBegin(int index)
	{
		// A pad handed back with A still held (by a closing popup, e.g. the need bubble a long
		// press opened) is no new press.
		GamePad gamePad = GamePadController.GetGamePad(index);
		if (gamePad != null && !gamePad.GetButtonDown(GamePadButton.kButtonA))
		{
			return false;
		}
		BeginPress();
		mGamePadIndex = index;
		UpdateScreenPosition();
		return false;
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		// A long press of the gamepad is a held A.
		if (mPressing && !gamePad.GetButton(GamePadButton.kButtonA))
		{
			EndPress();
		}
		return false;
	}

	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		EndPress();
		return false;
	}

	public override void ReleaseTouchInput(int fingerId)
	{
		if (fingerId == mFingerId)
		{
			EndPress();
		}
	}

	public override void ReleaseMouseInput(int mouseBtn)
	{
		if (mouseBtn == mMouseButton)
		{
			EndPress();
		}
	}

	public override void ReleaseControllerInput(int number)
	{
		if (number == mGamePadIndex)
		{
			EndPress();
		}
	}

	//===================================================================================
	//PRESS
	//===================================================================================
	private void BeginPress()
	{
		if (mPressing)
		{
			EndPress();
		}

		mPressing = true;
		mFired = false;
		mPressStartTime = Time.realtimeSinceStartup;
		mMovement = Vector3.zero;
		mFingerId = -1;
		mMouseButton = -1;
		mGamePadIndex = -1;
		mScreenPosition = Input.mousePosition;
	}

	/// <summary>
	/// A press that moves too far is a drag and no long press, unless the long press already
	/// started.
	/// </summary>
	private void TrackMovement(Vector3 movement)
	{
		if (!mPressing || mFired)
		{
			return;
		}

		mMovement += movement;
		float tolerance = maxMovementDelta * dragToleranceFactorForNextLongPress;
		if (mMovement.sqrMagnitude > tolerance * tolerance)
		{
			EndPress();
		}
	}

	private void EndPress()
	{
		if (!mPressing)
		{
			return;
		}

		bool fired = mFired;
		mPressing = false;
		mFired = false;
		mExtraDelay = 0.0f;
		dragToleranceFactorForNextLongPress = 1.0f;

		if (fired && callbackInputEnd != null)
		{
			callbackInputEnd();
		}
	}

	private void UpdateScreenPosition()
	{
		if (mFingerId >= 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.fingerId == mFingerId)
				{
					mScreenPosition = touch.position;
					return;
				}
			}
		}
		else if (mGamePadIndex >= 0)
		{
			GamePad gamePad = GamePadController.GetGamePad(mGamePadIndex);
			if (gamePad != null)
			{
				mScreenPosition = gamePad.GetCursorScreenPosition();
			}
		}
		else if (mMouseButton >= 0)
		{
			mScreenPosition = Input.mousePosition;
		}
	}
}
