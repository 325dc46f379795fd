using System;
using UnityEngine;

/// <summary>
/// A horizontal slider drawn from stretch boxes: a track, a filling from the left end up to the
/// thumb, and a thumb carrying an icon. Dragging with the mouse or a finger, or pushing the
/// gamepad's stick left and right, moves the value between min and max and reports it to the
/// callback; an optional sound plays while the value changes. The object carries the collider and
/// the ModularInputHandler that feed it.
/// </summary>
public class Slider : IInputModule
{
	private const float GAMEPAD_SPEED = 0.5f;

	private StretchBox mBackground;
	private StretchBox mFilling;
	private StretchBox mThumb;
	private SpriteRenderer mIconRenderer;
	private BoxCollider mCollider;
	private ModularInputHandler mInputHandler;
	private Action<float> mCallback;
	private string mSound;
	private Vector3 mPosition;
	private float mWidth;
	private float mHeight;
	private float mBorder;
	private float mThumbWidth;
	private float mMin;
	private float mMax = 1f;
	private float mValue;
	private bool mInitialized;

	/// <summary>The value, as the uGUI slider names it.</summary>
	public float value
	{
		get { return GetValue(); }
		set { SetValue(value); }
	}

	/// <param name="position">World position of the track's lower-left corner.</param>
	/// <param name="thumbWidth">Width of the thumb, in units of the track width.</param>
	public void Init(Vector3 position, Vector2 size, float priority, float border, Sprite backgroundSprite, Vector4 backColor, Sprite foregroundSprite, Vector4 frontColor, Sprite thumbSprite, Vector4 thumbColor, Sprite thumbIcon, float thumbWidth, float min, float max, float startValue, Material mat, Action<float> callback, string sound = null)
	{
		mPosition = position;
		mWidth = size.x;
		mHeight = size.y;
		mBorder = border;
		mMin = min;
		mMax = max;
		mCallback = callback;
		mSound = sound;
		mThumbWidth = Mathf.Max(size.x * thumbWidth * 0.5f, size.y * 2f);
		float thumbHeight = size.y * 3f;

		mBackground = new StretchBox(size.x, size.y, border, backgroundSprite, mat, true);
		mBackground.gameObject.name = "Track";
		mBackground.gameObject.transform.parent = transform;
		mBackground.gameObject.transform.position = position;
		mBackground.SetColor(backColor);

		mFilling = new StretchBox(size.x, size.y, border, foregroundSprite, mat, true);
		mFilling.gameObject.name = "Filling";
		mFilling.gameObject.transform.parent = mBackground.gameObject.transform;
		mFilling.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		mFilling.SetColor(frontColor);

		mThumb = new StretchBox(mThumbWidth, thumbHeight, Mathf.Min(border * 4f, mThumbWidth * 0.5f), thumbSprite, mat, true);
		mThumb.gameObject.name = "Thumb";
		mThumb.gameObject.transform.parent = mBackground.gameObject.transform;
		mThumb.gameObject.transform.localPosition = new Vector3(0f, (size.y - thumbHeight) * 0.5f, -0.1f);
		mThumb.SetColor(thumbColor);

		GameObject icon = new GameObject("Icon");
		icon.transform.parent = mThumb.gameObject.transform;
		mIconRenderer = icon.AddComponent<SpriteRenderer>();
		mIconRenderer.sprite = thumbIcon;
		if (mat != null)
		{
			mIconRenderer.sharedMaterial = mat;
		}
		icon.transform.localPosition = new Vector3(mThumbWidth * 0.5f, thumbHeight * 0.5f, -0.05f);
		float iconSize = Mathf.Max(mIconRenderer.bounds.size.x, mIconRenderer.bounds.size.y);
		if (iconSize > Mathf.Epsilon)
		{
			icon.transform.localScale = Vector3.one * ((thumbHeight - 2f * border) / iconSize);
		}

		// The collider covers the track and the thumb's overhang, so a press anywhere on the
		// slider grabs it.
		mCollider = gameObject.AddComponent<BoxCollider>();
		Vector3 localCorner = transform.InverseTransformPoint(position);
		mCollider.size = new Vector3(size.x + mThumbWidth, thumbHeight, 0.1f);
		mCollider.center = new Vector3(localCorner.x + size.x * 0.5f, localCorner.y + size.y * 0.5f, localCorner.z);

		mInputHandler = gameObject.GetComponent<ModularInputHandler>();
		if (mInputHandler == null)
		{
			mInputHandler = gameObject.AddComponent<ModularInputHandler>();
		}
		mInputHandler.SetPriority(priority);

		mInitialized = true;
		mValue = Mathf.Clamp(startValue, Mathf.Min(mMin, mMax), Mathf.Max(mMin, mMax));
		UpdateGraphics();
	}

	public float GetValue()
	{
		return mValue;
	}

	/// <summary>
	/// Sets the value from code, e.g. the stored volume; the callback is not called, since the
	/// caller already knows the value.
	/// </summary>
	public void SetValue(float newValue)
	{
		mValue = Mathf.Clamp(newValue, Mathf.Min(mMin, mMax), Mathf.Max(mMin, mMax));
		UpdateGraphics();
	}

	/// <summary>A change made by the player: the value is set, reported and the sound plays.</summary>
	private void ChangeValue(float newValue)
	{
		float old = mValue;
		SetValue(newValue);
		if (Mathf.Abs(old - mValue) > Mathf.Epsilon)
		{
			if (mCallback != null)
			{
				mCallback(mValue);
			}
			if (!string.IsNullOrEmpty(mSound))
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySound(mSound);
			}
		}
	}

	private float GetNormalizedValue()
	{
		float range = mMax - mMin;
		return Mathf.Abs(range) < Mathf.Epsilon ? 0f : Mathf.Clamp01((mValue - mMin) / range);
	}

	private void UpdateGraphics()
	{
		if (!mInitialized)
		{
			return;
		}
		float normalized = GetNormalizedValue();
		float thumbCenter = normalized * mWidth;
		// The filling keeps at least two borders of width, so an empty slider still shows a stub.
		mFilling.SetSize(Mathf.Max(thumbCenter, 2f * mBorder), mHeight);
		Vector3 thumbPos = mThumb.gameObject.transform.localPosition;
		mThumb.gameObject.transform.localPosition = new Vector3(thumbCenter - mThumbWidth * 0.5f, thumbPos.y, thumbPos.z);
	}

	/// <summary>Maps a screen position onto the track: its left end is min, its right end max.</summary>
	private void SetValueFromScreenPosition(Vector3 screenPosition)
	{
		Camera camera = GlobalGameObjects.UICamera;
		if (camera == null || mBackground == null)
		{
			return;
		}
		Transform track = mBackground.gameObject.transform;
		float left = camera.WorldToScreenPoint(track.TransformPoint(Vector3.zero)).x;
		float right = camera.WorldToScreenPoint(track.TransformPoint(new Vector3(mWidth, 0f, 0f))).x;
		if (Mathf.Abs(right - left) < Mathf.Epsilon)
		{
			return;
		}
		float normalized = Mathf.Clamp01((screenPosition.x - left) / (right - left));
		ChangeValue(mMin + normalized * (mMax - mMin));
	}

	//===================================================================================
	//INPUT
	//===================================================================================
	public override bool WantsToClaim()
	{
		return isActiveAndEnabled;
	}

	public override bool ContinueOnPause()
	{
		return true;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		SetValueFromScreenPosition(Input.mousePosition);
		return true;
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		SetValueFromScreenPosition(Input.mousePosition);
		return true;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return true;
	}

	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			SetValueFromScreenPosition(new Vector3(touch.position.x, touch.position.y, 0f));
		}
		return true;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		SetValueFromScreenPosition(new Vector3(touch.position.x, touch.position.y, 0f));
		return true;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return true;
	}

	/// <summary>The stick or d-pad moves the value by half the range per second.</summary>
	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		float horizontal = Mathf.Clamp(gamePad.GetAxis(GamePadAxis.kAxisDPadX) + gamePad.GetAxis(GamePadAxis.kAxisLeftAnalogX), -1f, 1f);
		if (Mathf.Abs(horizontal) > Mathf.Epsilon)
		{
			ChangeValue(mValue + horizontal * (mMax - mMin) * GAMEPAD_SPEED * RealTimesystem.RealDeltaTime);
		}
		return false;
	}

	public override Func<Vector3> GetHighlightPositionMethodPointer()
	{
		return () => mThumb != null ? mThumb.gameObject.transform.TransformPoint(new Vector3(mThumbWidth * 0.5f, mThumb.height * 0.5f, 0f)) : transform.position;
	}
}
