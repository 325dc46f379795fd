using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Module that turns short presses on its object into taps for the IActivatableOnTap components
/// registered with it. Activatables are called by descending priority; one returning true
/// consumes the press (OnTapBegan) or the tap (OnTapSuccess), and those after it are not called.
/// A press is a tap when it is released before a long press would start and without moving
/// further than a long press allows.
/// </summary>
public class ActivateOnTap : IInputModule
{
	public enum ActivatedByInputMethod
	{
		kTouch,
		kMouse,
		kGamePad
	}

	private List<IActivatableOnTap> mActivatables = new List<IActivatableOnTap>();

	private bool mTapRunning = false;
	private bool mTapConsumed = false;
	private float mTapStartTime = 0.0f;
	private Vector3 mTapMovement = Vector3.zero;

	//===================================================================================
	//REGISTRATION
	//===================================================================================
	public void RegisterActivatable(IActivatableOnTap activatable)
	{
		if (activatable != null && !mActivatables.Contains(activatable))
		{
			mActivatables.Add(activatable);
		}
	}

	public void UnregisterActivatable(IActivatableOnTap activatable)
	{
		mActivatables.Remove(activatable);
	}

	/// <summary>
	/// Registered activatables by descending priority; equal priorities keep the order of
	/// registration. Destroyed components are dropped.
	/// </summary>
	private List<IActivatableOnTap> GetActivatables(bool onlyHitReceivers)
	{
		mActivatables.RemoveAll(a => a == null || ((a is Object) && (a as Object) == null));

		IEnumerable<IActivatableOnTap> result = mActivatables.OrderByDescending(a => a.GetPriority());
		if (onlyHitReceivers)
		{
			result = result.Where(a => a.ReceiveHitEvents());
		}
		return result.ToList();
	}

	//===================================================================================
	//CLAIMING
	//===================================================================================
	/// <summary>
	/// The object takes presses only while something on it waits for a tap.
	/// </summary>
	public override bool WantsToClaim()
	{
		return isActiveAndEnabled && GetActivatables(false).Count > 0;
	}

	//===================================================================================
	//INPUT
	//===================================================================================
	public override bool MouseBegin(int mouseBtn)
	{
		return BeginTap(Input.mousePosition, ActivatedByInputMethod.kMouse);
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		return TrackTap(movement);
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return EndTap(Input.mousePosition, !Input.GetMouseButton(mouseBtn), justCleanUp, ActivatedByInputMethod.kMouse);
	}

	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (!FindTouch(fingerId, out touch))
		{
			return false;
		}
		return BeginTap(touch.position, ActivatedByInputMethod.kTouch);
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return TrackTap(movement);
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return EndTap(t.position, t.phase == TouchPhase.Ended, justCleanUp, ActivatedByInputMethod.kTouch);
	}

	public override bool GamePadBegin(int index)
	{
		return BeginTap(GetGamePadPosition(index), ActivatedByInputMethod.kGamePad);
	}

	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		GamePad gamePad = GamePadController.GetGamePad(index);
		bool stillHeld = gamePad != null && gamePad.GetButton(GamePadButton.kButtonA);
		return EndTap(GetGamePadPosition(index), !stillHeld, justCleanUp, ActivatedByInputMethod.kGamePad);
	}

	/// <summary>
	/// A press that hit the object without being claimed activates the activatables that want hit
	/// events.
	/// </summary>
	public override void HitTouch(int fingerId)
	{
		Touch touch;
		if (FindTouch(fingerId, out touch))
		{
			Activate(touch.position, ActivatedByInputMethod.kTouch, true);
		}
	}

	public override void HitMouseInput(int buttonNumber)
	{
		Activate(Input.mousePosition, ActivatedByInputMethod.kMouse, true);
	}

	public override void HitControllerInput(int number)
	{
		Activate(GetGamePadPosition(number), ActivatedByInputMethod.kGamePad, true);
	}

	//===================================================================================
	//TAPS
	//===================================================================================
	/// <summary>
	/// Taps the object from code, e.g. for a gamepad that collects what its cursor touches.
	/// </summary>
	public void InvokeActivation(Vector3 screenPosition, ActivatedByInputMethod inputMethod)
	{
		Activate(screenPosition, inputMethod, false);
	}

	private void Activate(Vector3 screenPosition, ActivatedByInputMethod inputMethod, bool onlyHitReceivers)
	{
		List<IActivatableOnTap> activatables = GetActivatables(onlyHitReceivers);

		for (int i = 0; i < activatables.Count; i++)
		{
			if (mActivatables.Contains(activatables[i]) && activatables[i].OnTapBegan(screenPosition, inputMethod))
			{
				return;
			}
		}

		CallTapSuccess(activatables, screenPosition, false, inputMethod);
	}

	/// <summary>
	/// Passes a finished tap on by descending priority until one activatable consumes it.
	/// </summary>
	private bool CallTapSuccess(List<IActivatableOnTap> activatables, Vector3 screenPosition, bool justCleanUp, ActivatedByInputMethod inputMethod)
	{
		for (int i = 0; i < activatables.Count; i++)
		{
			if (mActivatables.Contains(activatables[i]) && activatables[i].OnTapSuccess(screenPosition, justCleanUp, inputMethod))
			{
				return true;
			}
		}
		return false;
	}

	private bool BeginTap(Vector3 screenPosition, ActivatedByInputMethod inputMethod)
	{
		mTapRunning = true;
		mTapConsumed = false;
		mTapStartTime = Time.realtimeSinceStartup;
		mTapMovement = Vector3.zero;

		List<IActivatableOnTap> activatables = GetActivatables(false);
		for (int i = 0; i < activatables.Count && !mTapConsumed; i++)
		{
			if (mActivatables.Contains(activatables[i]))
			{
				mTapConsumed = activatables[i].OnTapBegan(screenPosition, inputMethod);
			}
		}
		return mTapConsumed;
	}

	/// <summary>
	/// A press that has not moved further than a tap may is held back from the modules after this
	/// one (e.g. the drag of a sheep, which would lift it off the ground a tap turns it on).
	/// </summary>
	private bool TrackTap(Vector3 movement)
	{
		mTapMovement += movement;
		float tolerance = LongPressable.maxMovementDelta;
		return mTapRunning && mTapMovement.sqrMagnitude <= tolerance * tolerance;
	}

	/// <summary>
	/// Ends the press. Only a tap reaches the activatables, and not when one consumed the press
	/// at its start. justCleanUp tells them that another module already handled the end.
	/// </summary>
	private bool EndTap(Vector3 screenPosition, bool released, bool justCleanUp, ActivatedByInputMethod inputMethod)
	{
		if (!mTapRunning)
		{
			return false;
		}
		mTapRunning = false;

		float tolerance = LongPressable.maxMovementDelta;
		bool isTap = released
		             && !mTapConsumed
		             && Time.realtimeSinceStartup - mTapStartTime < Config.LongPressDuration
		             && mTapMovement.sqrMagnitude <= tolerance * tolerance;
		if (!isTap)
		{
			return false;
		}

		return CallTapSuccess(GetActivatables(false), screenPosition, justCleanUp, inputMethod);
	}

	//===================================================================================
	//HELPERS
	//===================================================================================
	private static Vector3 GetGamePadPosition(int index)
	{
		GamePad gamePad = GamePadController.GetGamePad(index);
		return gamePad != null ? gamePad.GetCursorScreenPosition() : Vector3.zero;
	}

	private static bool FindTouch(int fingerId, out Touch touch)
	{
		for (int i = 0; i < Input.touchCount; i++)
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
}
