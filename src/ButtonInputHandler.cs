using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Module that makes its object a button: a press shrinks it a little, and a release over the
/// button without dragging bounces it and calls OnInputEnd (on a button that can also be long
/// pressed, only before the long press starts). A gamepad presses it with A, through
/// a hit (popups) or by holding the pad until A is released.
/// </summary>
public class ButtonInputHandler : IInputModule
{
	public delegate void InputEndDelegate();

	/// <summary>
	/// Called on every tap of the button.
	/// </summary>
	public InputEndDelegate OnInputEnd;

	private const float PRESSED_SCALE = 0.9f;
	private const float BOUNCE_SCALE = 1.1f;
	private const float PRESS_DURATION = 0.05f;
	private const float BOUNCE_DURATION = 0.15f;

	protected InputHandler mHandler;

	/// <summary>
	/// Scale the button rests at; press and bounce animate around it.
	/// </summary>
	protected Vector3 mDefaultScale = Vector3.one;

	/// <summary>
	/// The scale animation running on the button, if any.
	/// </summary>
	protected IEnumerator mAction;

	private bool mShouldBounce = true;
	private bool mDefaultScaleSet = false;

	private bool mPressed = false;
	private float mPressTime = 0.0f;
	private Vector3 mPressMovement = Vector3.zero;

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected override void Start()
	{
		base.Start();

		mHandler = GetComponent<InputHandler>();

		if (!mDefaultScaleSet)
		{
			mDefaultScale = transform.localScale;
			mDefaultScaleSet = true;
		}
	}

	//===================================================================================
	//SETTINGS
	//===================================================================================
	public void ShouldBounce(bool bounce)
	{
		mShouldBounce = bounce;
	}

	public void SetDefaultScale(Vector3 scale)
	{
		mDefaultScale = scale;
		mDefaultScaleSet = true;
	}

	//===================================================================================
	//CLAIMING
	//===================================================================================
	public override bool WantsToClaim()
	{
		return isActiveAndEnabled;
	}

	/// <summary>
	/// Buttons also work in the pause menu.
	/// </summary>
	public override bool ContinueOnPause()
	{
		return true;
	}

	//===================================================================================
	//INPUT
	//===================================================================================
	public override bool MouseBegin(int mouseBtn)
	{
		Press();
		return false;
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		TrackMovement(movement);
		return false;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		bool released = !Input.GetMouseButton(mouseBtn);
		return Release(!justCleanUp && released && IsOverButton(Input.mousePosition), ActivateOnTap.ActivatedByInputMethod.kMouse);
	}

	public override bool TouchBegin(int fingerId)
	{
		Press();
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		TrackMovement(movement);
		return false;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		bool released = t.phase == TouchPhase.Ended;
		return Release(!justCleanUp && released && IsOverButton(t.position), ActivateOnTap.ActivatedByInputMethod.kTouch);
	}

	/// <summary>
	/// Taking the pad counts as a press only while A is held, as when the button takes the pad
	/// on an A press.
	/// </summary>
	public override bool GamePadBegin(int index)
	{
		GamePad gamePad = GamePadController.GetGamePad(index);
		if (gamePad != null && gamePad.GetButton(GamePadButton.kButtonA))
		{
			Press();
		}
		return false;
	}

	/// <summary>
	/// The pad is let go when A is released, which counts as a tap; losing the pad while A is
	/// still held does not.
	/// </summary>
	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		GamePad gamePad = GamePadController.GetGamePad(index);
		bool released = gamePad == null || !gamePad.GetButton(GamePadButton.kButtonA);
		return Release(!justCleanUp && released, ActivateOnTap.ActivatedByInputMethod.kGamePad);
	}

	public override void HitControllerInput(int number)
	{
		OnTap(ActivateOnTap.ActivatedByInputMethod.kGamePad);
	}

	//===================================================================================
	//TAP
	//===================================================================================
	/// <summary>
	/// Runs the button: bounce, click sound and OnInputEnd.
	/// </summary>
	public void OnTap(ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		mPressed = false;

		if (mShouldBounce)
		{
			StartScaleAnimation(Bounce());
		}

		MasterAudio.PlaySound("Button");

		if (OnInputEnd != null)
		{
			OnInputEnd();
		}
	}

	private void Press()
	{
		mPressed = true;
		mPressTime = Time.realtimeSinceStartup;
		mPressMovement = Vector3.zero;

		if (mShouldBounce)
		{
			StartScaleAnimation(ScaleTo(mDefaultScale * PRESSED_SCALE, PRESS_DURATION));
		}
	}

	/// <summary>
	/// A press that moved further than a long press allows is a drag, e.g. scrolling a list the
	/// button lies on, and no tap.
	/// </summary>
	private void TrackMovement(Vector3 movement)
	{
		if (!mPressed)
		{
			return;
		}

		mPressMovement += movement;
		float tolerance = LongPressable.maxMovementDelta;
		if (mPressMovement.sqrMagnitude > tolerance * tolerance)
		{
			CancelPress();
		}
	}

	private bool Release(bool isTap, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (!mPressed)
		{
			return false;
		}

		// On a button that can be long pressed, a press held that long is a long press, no tap.
		if (isTap && Time.realtimeSinceStartup - mPressTime >= Config.LongPressDuration && GetComponent<LongPressable>() != null)
		{
			isTap = false;
		}

		if (isTap)
		{
			OnTap(inputMethod);
			return true;
		}

		CancelPress();
		return false;
	}

	private void CancelPress()
	{
		mPressed = false;

		if (mShouldBounce)
		{
			StartScaleAnimation(ScaleTo(mDefaultScale, PRESS_DURATION));
		}
	}

	/// <summary>
	/// True if the ray through screenPosition hits one of the button's colliders.
	/// </summary>
	private bool IsOverButton(Vector3 screenPosition)
	{
		InputHandler handler = mHandler != null ? mHandler : GetComponent<InputHandler>();
		Camera referenceCamera = handler != null ? handler.GetReferenceCamera() : Camera.main;
		Collider[] colliders = GetComponentsInChildren<Collider>();
		if (referenceCamera == null || colliders.Length == 0)
		{
			return true;
		}

		Ray ray = referenceCamera.ScreenPointToRay(screenPosition);
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i] != null && colliders[i].enabled && colliders[i].bounds.IntersectRay(ray))
			{
				return true;
			}
		}
		return false;
	}

	//===================================================================================
	//ANIMATION
	//===================================================================================
	private void StartScaleAnimation(IEnumerator animation)
	{
		if (mAction != null)
		{
			StopCoroutine(mAction);
			mAction = null;
		}

		if (!gameObject.activeInHierarchy)
		{
			transform.localScale = mDefaultScale;
			return;
		}

		mAction = animation;
		StartCoroutine(mAction);
	}

	private IEnumerator ScaleTo(Vector3 target, float duration)
	{
		Vector3 start = transform.localScale;
		float timer = 0.0f;
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			transform.localScale = Vector3.Lerp(start, target, timer / duration);
			yield return null;
		}
		transform.localScale = target;
		mAction = null;
	}

	/// <summary>
	/// Grows past the default scale and settles back on it, in real time so it also plays while
	/// the game is paused.
	/// </summary>
	private IEnumerator Bounce()
	{
		Vector3 start = transform.localScale;
		Vector3 peak = mDefaultScale * BOUNCE_SCALE;
		float half = BOUNCE_DURATION * 0.5f;

		float timer = 0.0f;
		while (timer < half)
		{
			timer += RealTimesystem.RealDeltaTime;
			transform.localScale = Vector3.Lerp(start, peak, timer / half);
			yield return null;
		}

		timer = 0.0f;
		while (timer < half)
		{
			timer += RealTimesystem.RealDeltaTime;
			transform.localScale = Vector3.Lerp(peak, mDefaultScale, timer / half);
			yield return null;
		}

		transform.localScale = mDefaultScale;
		mAction = null;
	}
}
