/*
 * Turns taps on a sheep into toy taps while a StateUseToy has activated the module. Begin records
 * the starting world position and, when active, switches the handler into toy mode. Updates
 * accumulate net movement and elapsed time, and a drag beyond MAX_DELTA_DISTANCE hands the gesture
 * to sheep movement and deactivates. A short enough gesture is passed to the toy state as a tap.
 */
using UnityEngine;

public class SheepToyModule : IInputModule
{
	private const float MAX_DELTA_DISTANCE = 1.25f;

	bool mActive;

	Vector3 mDelta = Vector3.zero;

	ModularInputHandler mInputHandler;

	StateUseToy mToyState;

	Vector3 mLastInputPosition = Vector3.zero;

	float mInputTime;

	protected override void Start()
	{
		base.Start();

		priority = 800;

		mInputHandler = GetComponent<ModularInputHandler>();
	}

	public void Activate(StateUseToy toyState)
	{
		mActive = true;
		mToyState = toyState;
	}

	public void Deactivate(bool canceled = false)
	{
		mActive = false;
		mToyState = null;
	}

	private void InputBegin(Vector3 screenPosition)
	{
		if (mActive)
		{
			mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepToy;
		}

		mInputTime = 0f;
		mDelta = Vector3.zero;
		mLastInputPosition = GetWorldPosition(screenPosition);
	}

	private void InputUpdate(Vector3 screenPosition)
	{
		if (mActive)
		{
			Vector3 current = GetWorldPosition(screenPosition);

			mInputTime += Time.deltaTime;
			// mDelta is a vector sum, so it measures net displacement: moving 1 unit right and
			// back gives 0, while a straight 1.3-unit drag exceeds 1.25 and cancels toy mode.
			mDelta += (current - mLastInputPosition);

			mLastInputPosition = current;
			if (mDelta.magnitude > MAX_DELTA_DISTANCE)
			{
				mInputHandler.inputMode = ModularInputHandler.InputMode.kModeSheepMove;
				Deactivate(true);
			}
		}
	}

	private Vector3 GetWorldPosition(Vector3 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		// The ray length is the camera's z distance from zero divided by the ray's z direction.
		float time = -Camera.main.transform.position.z / ray.direction.z;

		return ray.origin + (ray.direction * time);
	}

	private bool InputEnd(ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// A tap needs an active module and a gesture shorter than Config.TapDuration; the mouse
		// position is passed even for touch input.
		if (mActive && mInputTime < Config.TapDuration)
		{
			if(mToyState != null)
			{
				mToyState.Tapped(Input.mousePosition, inputMethod);
			}
			return true;
		}

		return false;
	}

	#region Mouse Callbacks

	public override bool MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
		return false;
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		InputUpdate(Input.mousePosition);

		// Claims mouse updates only while active.
		return mActive;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(ActivateOnTap.ActivatedByInputMethod.kMouse);
	}

	#endregion

	#region Touch Callbacks
	public override bool TouchBegin(int fingerId)
	{
		Touch theTouch;
		if (Helper.GetTouchByFingerId(fingerId, out theTouch))
		{
			InputBegin(theTouch.position);
		}
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(touch.position);

		return mActive;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd(ActivateOnTap.ActivatedByInputMethod.kTouch);
	}
	#endregion
}
