/*
 * Wraps one InControl input device as a player gamepad, pairing it with a cursor handler object
 * created in the constructor and tracking whether the pad is active, claimed, occupied or has its
 * cursor blocked. Button and axis queries read the device and, whenever they see input, mark the
 * pad active and zero its idle timer, so merely polling a held button wakes the pad. Activation
 * changes go through SetIsActive, which keeps GamePadController's active list, the highlight
 * handler and the two callbacks in step. Changes to the claiming handler or the handler under the
 * cursor call UpdateGamePadHints, which rebuilds the on-screen button hints.
 */
using InControl;
using UnityEngine;
using System.Linq;

public class GamePad
{
	public delegate void BecomeActiveCallback();
	public delegate void BecomeInactiveCallback();

	InputDevice mAttachedDevice = null;
	bool mClaimed=false;
	bool mActive=false;
	/// <summary>
	/// When true, the cursor handler is kept out of the highlight requesters; see SetCursorBlocked.
	/// </summary>
	bool mBlockCursorPosition=false;
	CursorInputHandler mCursorHandler;
	/// <summary>
	/// Handler currently under the cursor; when set it takes precedence over the claimee in
	/// UpdateGamePadHints.
	/// </summary>
	InputHandler mCursorOver=null;
	int mIndex=-1;
	/// <summary>
	/// Seconds since the last seen input; accumulated in UpdateLastInputTime and compared against
	/// GamePadController.TIME_TO_INACTIVITY.
	/// </summary>
	float mLastInputTime=0.0f;
	bool mIsOccupied = false;

	public BecomeActiveCallback becomeActiveCallback;
	public BecomeInactiveCallback becomeInactiveCallback;

	public GamePad(int index)
	{
		mIndex = index;
		// Each pad owns its own GameObject hosting the cursor handler, which is initialised with a
		// back reference to this pad.
		GameObject go = new GameObject();
		mCursorHandler = go.AddComponent<CursorInputHandler>();
		mCursorHandler.Init(this);
	}

	public bool HasDeviceAttached()
	{
		return (mAttachedDevice != null);
	}

	public void AttachDevice(InputDevice device)
	{
		mAttachedDevice = device;
	}

	public void DetachDevice()
	{
		mAttachedDevice = null;
	}
	
	public bool IsClaimed()
	{
		return mClaimed;
	}

    public bool IsActive()
	{
		return mActive;
	}

	public bool IsOccupied()
	{
		return mIsOccupied;
	}

	public void SetIsOccupied(bool val)
	{
		mIsOccupied = val;
	}
	
	/// <summary>
	/// The claimed flag and the handler are set independently: the same handler, possibly null,
	/// goes to both the cursor handler and the InputMaster before the hints are rebuilt.
	/// </summary>
	public void SetIsClaimed(bool claimed, InputHandler ih=null)
	{
		mClaimed = claimed;
		mCursorHandler.SetIsClaimed(ih);
		GlobalGameObjects.InputMaster.ClaimInputHandler(ih);
		UpdateGamePadHints();		
	}

	/*
	 * This function returns the InputHandler that has claimed
	 * the control of the gamepad's cursor.
	 */
	public InputHandler GetClaimee()
	{
		return mCursorHandler.ClaimedBy;
	}

	public void SetIsActive(bool active)
	{
		// Repeated calls with the same state return early, so callbacks and list changes happen
		// only on a real transition.
		if(active == mActive)
		{
			return;
		}
		mActive = active;
		mCursorHandler.SetIsVisible(active, false);
		
		// Both transitions restart the idle timer, so a freshly activated pad gets the full
		// inactivity period.
		mLastInputTime = 0.0f;

		if(active)
		{
			GamePadController.AddActiveGamePad(this);
			if(becomeActiveCallback != null)
			{
				becomeActiveCallback();
			}
			// Highlighting is requested only when the cursor handler itself holds the claim.
			if(GetClaimee() == mCursorHandler)
                GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(mCursorHandler);
		}
		else
		{
			// The inactive callback runs before the pad leaves the active list, so listeners still
			// find it there.
			if(becomeInactiveCallback != null)
			{
				becomeInactiveCallback();
			}
			GamePadController.RemoveActiveGamePad(this);
			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(mCursorHandler);
		}

		if(!active)
		{
			// Clearing the hovered handler also rebuilds the hints through SetCursorOver.
			SetCursorOver(null);
		}
	}
	/// <summary>
	/// The controller's index (e.g. GamePad 1 = 0) 
	/// </summary>
	public int GetIndex()
	{
		return mIndex;
	}
	
	public bool IsCursorBlocked()
	{
		return mBlockCursorPosition;
	}
	
	public void SetCursorBlocked(bool blocked)
	{
		mBlockCursorPosition = blocked;

		if(mBlockCursorPosition)
			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(mCursorHandler);
		else
		{
			// Unblocking re-adds the cursor as a highlight requester unless a
			// GamepadUIBaseInputHandler holds the claim.
			if(GetClaimee() == null || !(GetClaimee() is GamepadUIBaseInputHandler))
				GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(mCursorHandler);
		}

	}

	public InputHandler GetCursorOver()
	{
		return mCursorOver;
	}

	public CursorInputHandler GetCursorInputHandler()
	{
		return mCursorHandler;
	}

	public bool UpdateLastInputTime()
	{
		// A held button resets the timer and then this frame's delta is added, so right after a
		// press the timer equals one frame; at 60 fps the 5 second threshold is crossed after
		// roughly 300 idle frames.
		if(GetAnyButtonPressed())
		{
			mLastInputTime = 0.0f;
		}

		mLastInputTime += Time.deltaTime;
		return mLastInputTime > GamePadController.TIME_TO_INACTIVITY;
	}

	public void SetCursorOver(InputHandler handler)
	{
		mCursorOver = handler;
		UpdateGamePadHints();
	}

	public bool GetButtonDown(GamePadButton button)
	{
		// A press is reported only on the transition frame: the value is above zero and the
		// control changed in the latest update. With no device the result is false.
		bool ret = (mAttachedDevice!=null) ? GamePadButtonToDevice(button) > 0.0f && GamePadButtonToDeviceNow(button) : false;
		if(ret)
		{
			SetIsActive(true);
			mLastInputTime = 0.0f;
		}
		return ret;
	}
	
	/// <summary>
	/// Maps the abstract button to the device control's current value; X and Y map to Action4 and
	/// Action3, and Start and Select always read zero.
	/// </summary>
	float GamePadButtonToDevice(GamePadButton button)
	{
		if(mAttachedDevice != null)
		{
		switch(button)
		{
		case GamePadButton.kButtonA:
			return mAttachedDevice.Action1;
		case GamePadButton.kButtonB:
			return mAttachedDevice.Action2;
		case GamePadButton.kButtonX:
			return mAttachedDevice.Action4;
		case GamePadButton.kButtonY:
			return mAttachedDevice.Action3;
		case GamePadButton.kButtonRightShoulderUpper:
			return mAttachedDevice.RightBumper;
		case GamePadButton.kButtonLeftShoulderUpper:
			return mAttachedDevice.LeftBumper;
		case GamePadButton.kButtonStart: 
		case GamePadButton.kButtonSelect:
			return 0;
		case GamePadButton.kButtonPushAnalogRight:
			return mAttachedDevice.RightStickButton;
		case GamePadButton.kButtonPushAnalogLeft:
			return mAttachedDevice.LeftStickButton;		
		default:
			return 0.0f;
		}
		}
		return 0.0f;
	}


	/// <summary>
	/// Same mapping as GamePadButtonToDevice, but returns whether the control changed in the latest
	/// input update.
	/// </summary>
	bool GamePadButtonToDeviceNow(GamePadButton button)
	{
		if(mAttachedDevice != null)
		{
			switch(button)
			{
				case GamePadButton.kButtonA:
					return mAttachedDevice.Action1.HasChanged;
				case GamePadButton.kButtonB:
					return mAttachedDevice.Action2.HasChanged;
				case GamePadButton.kButtonX:
					return mAttachedDevice.Action4.HasChanged;
				case GamePadButton.kButtonY:
					return mAttachedDevice.Action3.HasChanged;
				case GamePadButton.kButtonRightShoulderUpper:
					return mAttachedDevice.RightBumper.HasChanged;
				case GamePadButton.kButtonLeftShoulderUpper:
					return mAttachedDevice.LeftBumper.HasChanged;
				case GamePadButton.kButtonStart: 
				case GamePadButton.kButtonSelect:
					return false;
				case GamePadButton.kButtonPushAnalogRight:
					return mAttachedDevice.RightStickButton.HasChanged;
				case GamePadButton.kButtonPushAnalogLeft:
					return mAttachedDevice.LeftStickButton.HasChanged;		
				default:
					return false;
			}
		}
		return false;
	}

	public string GetName()
	{
		return (mAttachedDevice != null) ? mAttachedDevice.Name : string.Empty;
	}

	public bool GetButtonUp(GamePadButton button)
	{
		// A release is a changed control whose value is now zero; without a device both helpers
		// return neutral values, so this is false.
		bool ret = (GamePadButtonToDevice(button)==0 && GamePadButtonToDeviceNow(button));
		if(ret)
		{
			SetIsActive(true);
			mLastInputTime = 0.0f;
		}
		return ret;
	}
	
	public bool GetButton(GamePadButton button)
	{
		bool ret = GamePadButtonToDevice(button) > 0.0f;
		if(ret)
		{
			SetIsActive(true);
			mLastInputTime = 0.0f;
		}
		return ret;
	}
	
	/// <summary>
	/// Each GetButton hit already activates the pad; because Start and Select read zero, only the
	/// face, shoulder and stick buttons can make this return true.
	/// </summary>
	public bool GetAnyButtonPressed()
	{
		if(GetButton(GamePadButton.kButtonA))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonB))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonX))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonY))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonLeftShoulderUpper))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonRightShoulderUpper))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonStart))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonPushAnalogLeft))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonPushAnalogRight))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonSelect))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		if(GetButton(GamePadButton.kButtonStart))
		{
			mLastInputTime = 0.0f;
			return true;
		}
		return false;	
	}

	public bool GetAnyAxisMoved()
	{
		if(mAttachedDevice != null) 
		{
			// Only the sticks and the D-pad count as movement; triggers are not checked, and
			// unlike GetAxis this does not activate the pad.
			if(mAttachedDevice.LeftStickVector == Vector2.zero && mAttachedDevice.RightStickVector == Vector2.zero && mAttachedDevice.DPadVector == Vector2.zero)
			{
				return false;
			}
			else 
			{
				return true;
			}
		}
		return false;
	}

	public InputDevice GetInputDevice()
	{
		return mAttachedDevice;
	}
	
	public float GetAxis(GamePadAxis axis)
	{
		if(mAttachedDevice == null) return 0.0f;

		float val = 0.0f;

		switch(axis)
		{
		case GamePadAxis.kAxisRightAnalogX:
			val = mAttachedDevice.RightStickX.Value;
			break;
		case GamePadAxis.kAxisRightAnalogY:
			val = mAttachedDevice.RightStickY.Value;
			break;
		case GamePadAxis.kAxisDPadX:
			val = mAttachedDevice.DPadX;
			break;
		case GamePadAxis.kAxisDPadY:
			val = mAttachedDevice.DPadY;
			break;
		case GamePadAxis.kAxisLeftAnalogX:
			val = mAttachedDevice.LeftStickX.Value;
			break;
		case GamePadAxis.kAxisLeftAnalogY:
			val = mAttachedDevice.LeftStickY.Value;
			break;
		case GamePadAxis.kAxisShoulderLeft:
			val = mAttachedDevice.LeftTrigger.Value;
			break;
		case GamePadAxis.kAxisShoulderRight:
			val = mAttachedDevice.RightTrigger.Value;
			break;
		default:
			break;
		}

		// Any nonzero reading counts as input, activating the pad and resetting its idle timer;
		// axes not listed above return zero.
		if(val != 0.0f) 
		{
			mLastInputTime=0.0f;
			SetIsActive(true);
		}

		return val;

	}

	public Vector3 GetCursorScreenPosition(bool onlyCursorPosition=false)
	{
		// While the shop is on screen and not moving, the pad points at the shop's highlighted
		// element unless the caller asks for the raw cursor position.
		if(GlobalGameObjects.ShopHud.IsShopOnScreen() && !GlobalGameObjects.ShopHud.IsShopMoving() && !onlyCursorPosition)
			return GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition();
		else
			return mCursorHandler.GetScreenPosition();
	}

	public void SetCursorScreenPosition(Vector2 screenPos, bool instant=false)
	{
		mCursorHandler.SetScreenPosition(screenPos, instant);
	}

	public bool IsClaimedBy(InputHandler handler)
	{
		return (mCursorHandler.ClaimedBy == handler);
	}

	public void ForceHintUpdate()
	{
		UpdateGamePadHints();
	}

	/*
	 * This update uses the helper class GamePadHints to
	 * display the correct hints for the gamepad.
	 */
	public void UpdateGamePadHints()
	{
		// Cursor-over handling
		InputHandler handledHandler = (mCursorOver != null) ? mCursorOver : GetClaimee();
		if(handledHandler != null)
		{
			// Hints come from RegisterButtonCombination attributes on the handler's runtime type,
			// inherited ones included, filtered by CheckIfButtonCombiAllowed for that handler.
			var buttonCombis = handledHandler.GetType().GetCustomAttributes(true).OfType<RegisterButtonCombination>().Where(x => RegisterButtonCombination.CheckIfButtonCombiAllowed(x, handledHandler)).ToList();
			
			// Handlers that dispatch to modules also contribute each module's allowed
			// combinations.
			var mod = handledHandler as IInputModuleDispatcher;
            if (mod != null)
            {
                foreach (var module in mod.GetModules())
                {
                    buttonCombis.AddRange(module.GetType().GetCustomAttributes(true).OfType<RegisterButtonCombination>().Where(x => RegisterButtonCombination.CheckIfButtonCombiAllowed(x, module)));
                }
            }
            GlobalGameObjects.GamePadHints.SetHints(buttonCombis.ToArray(), handledHandler);
		}
		else
		{
            // With no handler the hints are cleared by passing an empty array and null.
            GlobalGameObjects.GamePadHints.SetHints(new RegisterButtonCombination[0], null);
        }
	}
}
