using System;
using UnityEngine;

/// <summary>
/// A vertical scrollbar drawn from stretch boxes: a track and a thumb whose length is the visible
/// share of the content. The value runs from 0 (thumb at the bottom, content scrolled to its end)
/// to 1 (thumb at the top, content at its start). Drags on the bar (ScrollbarInputHandler, added
/// here with the collider and the ModularInputHandler it needs) set the value and report it to
/// the scroll callback; a scroll area that mirrors its own position sets it silently.
/// </summary>
public class Scrollbar : MonoBehaviour
{
	private StretchBox mTrack;
	private StretchBox mThumb;
	private BoxCollider mCollider;
	private Action<float> mOnScroll;
	private Vector2 mSize;
	private float mThumbLength;
	private float mThumbSize = 1f;
	private float mValue = 1f;

	/// <param name="size">Width and height of the bar; its origin is the lower-left corner.</param>
	/// <param name="contentLength">How far the content scrolls beyond the visible height; 0 or less
	/// gives a thumb filling the whole bar.</param>
	public void Init(Vector2 size, float contentLength, float priority, float border, Sprite backSprite, Vector4 backColor, Sprite frontSprite, Vector4 frontColor, Material material, Action<float> onScroll)
	{
		mSize = size;
		mOnScroll = onScroll;
		float visible = Mathf.Max(size.y, Mathf.Epsilon);
		mThumbSize = Mathf.Clamp01(visible / (visible + Mathf.Max(0f, contentLength)));
		mThumbLength = Mathf.Max(size.y * mThumbSize, Mathf.Min(size.x, size.y));

		mTrack = new StretchBox(size.x, size.y, border, backSprite, material, true);
		mTrack.gameObject.name = "Track";
		mTrack.gameObject.transform.parent = transform;
		mTrack.gameObject.transform.localPosition = Vector3.zero;
		mTrack.SetColor(backColor);

		mThumb = new StretchBox(size.x, mThumbLength, border, frontSprite, material, true);
		mThumb.gameObject.name = "Thumb";
		mThumb.gameObject.transform.parent = transform;
		mThumb.SetColor(frontColor);

		mCollider = gameObject.AddComponent<BoxCollider>();
		mCollider.size = new Vector3(size.x * 2f, size.y, 0.1f);
		mCollider.center = new Vector3(size.x * 0.5f, size.y * 0.5f, -0.05f);

		ModularInputHandler inputHandler = gameObject.GetComponent<ModularInputHandler>();
		if (inputHandler == null)
		{
			inputHandler = gameObject.AddComponent<ModularInputHandler>();
		}
		inputHandler.SetPriority(priority);
		if (gameObject.GetComponent<ScrollbarInputHandler>() == null)
		{
			gameObject.AddComponent<ScrollbarInputHandler>();
		}

		UpdateThumb();
	}

	public float GetValue()
	{
		return mValue;
	}

	/// <summary>The thumb's share of the bar, from 0 to 1.</summary>
	public float GetThumbSize()
	{
		return mThumbSize;
	}

	/// <summary>
	/// Sets the value, clamped to 0..1. silent: the value mirrors the content's position and is
	/// not reported back; otherwise the scroll callback gets the new value.
	/// </summary>
	public void SetValue(float value, bool silent)
	{
		mValue = Mathf.Clamp01(value);
		UpdateThumb();
		if (!silent && mOnScroll != null)
		{
			mOnScroll(mValue);
		}
	}

	/// <summary>The thumb's world-space box, for the input handler's hit tests and highlight.</summary>
	public Bounds GetThumbColliderBounds()
	{
		if (mThumb == null)
		{
			return new Bounds(transform.position, Vector3.zero);
		}
		Transform thumb = mThumb.gameObject.transform;
		Vector3 min = thumb.TransformPoint(Vector3.zero);
		Vector3 max = thumb.TransformPoint(new Vector3(mSize.x, mThumbLength, 0f));
		Bounds bounds = new Bounds((min + max) * 0.5f, Vector3.zero);
		bounds.Encapsulate(min);
		bounds.Encapsulate(max);
		return bounds;
	}

	private void UpdateThumb()
	{
		if (mThumb == null)
		{
			return;
		}
		float travel = Mathf.Max(0f, mSize.y - mThumbLength);
		mThumb.gameObject.transform.localPosition = new Vector3(0f, travel * mValue, -0.05f);
	}
}
