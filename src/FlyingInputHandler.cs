using UnityEngine;

/// <summary>
/// Input handler of an object that floats in the air, e.g. a heart: it is picked up by a touch, a
/// mouse button or the gamepad (A on the highlighted object) and follows the finger, the mouse or
/// the gamepad cursor freely at its depth, without being put on the ground. It stays where it is
/// let go. A gamepad lets go of it when A is released.
/// </summary>
public class FlyingInputHandler : InputHandler
{
	public const float DEFAULT_PRIORITY = 150f;

	/// <summary>
	/// Offset from the press to the object's position on screen, so the object does not jump to
	/// the finger when it is picked up.
	/// </summary>
	protected Vector3 mGrabOffset = Vector3.zero;

	protected override void Start()
	{
		base.Start();

		mPriority = DEFAULT_PRIORITY;
	}

	public override bool WantsToClaim()
	{
		return isActiveAndEnabled && !HasUserInput();
	}

	//===================================================================================
	//TOUCH
	//===================================================================================
	protected override void TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			Grab(touch.position);
		}
	}

	protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		MoveToScreenPosition(new Vector3(touch.position.x, touch.position.y, 0.0f));
	}

	//===================================================================================
	//MOUSE
	//===================================================================================
	protected override void MouseBegin(int mouseBtn)
	{
		Grab(Input.mousePosition);
	}

	protected override void MouseUpdate(int btnId, Vector3 movement)
	{
		MoveToScreenPosition(Input.mousePosition);
	}

	//===================================================================================
	//GAMEPAD
	//===================================================================================
	protected override void GamePadBegin(int index)
	{
		// The cursor stands still while the object holds the pad; the object moves itself.
		mGrabOffset = Vector3.zero;
	}

	protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);

		if (gamePad.GetButtonUp(GamePadButton.kButtonA) || !gamePad.GetButton(GamePadButton.kButtonA))
		{
			ReleaseControllerInput(gamePad.GetIndex());
			return;
		}

		if (movement != Vector3.zero)
		{
			MoveToScreenPosition(GetScreenPosition() + movement);
		}
	}

	//===================================================================================
	//MOVING
	//===================================================================================
	private void Grab(Vector3 screenPosition)
	{
		Vector3 objectScreenPosition = GetScreenPosition();
		mGrabOffset = objectScreenPosition - screenPosition;
		mGrabOffset.z = 0.0f;
	}

	private Vector3 GetScreenPosition()
	{
		Camera referenceCamera = GetReferenceCamera();
		if (referenceCamera == null)
		{
			return Vector3.zero;
		}
		return referenceCamera.WorldToScreenPoint(transform.position);
	}

	/// <summary>
	/// Moves the object under the given screen position, at the depth it has now, kept on screen.
	/// </summary>
	protected void MoveToScreenPosition(Vector3 screenPosition)
	{
		Camera referenceCamera = GetReferenceCamera();
		if (referenceCamera == null)
		{
			return;
		}

		Vector3 target = screenPosition + mGrabOffset;
		target.z = referenceCamera.WorldToScreenPoint(transform.position).z;
		transform.position = ClampInScreenBounds(referenceCamera.ScreenToWorldPoint(target));
	}
}
