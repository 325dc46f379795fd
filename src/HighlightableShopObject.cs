using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the shop's tiles and tabs (ShopHudItem, CategoryTab, SubCategoryShopItem): shows the
/// four-corner gamepad highlight around the object (AddHighlight / RemoveHighlight) and bounces
/// it up while it is pressed (BounceUp / BounceDown). mDefaultScale is the scale the object rests
/// at; subclasses that change their size set it.
/// </summary>
public class HighlightableShopObject : MonoBehaviour
{
	public const float BOUNCE_SCALE = 1.1f;
	public const float BOUNCE_DURATION = 0.1f;
	public const float HIGHLIGHT_CORNER_SCALE = 0.2f;

	protected Vector3 mDefaultScale = Vector3.one;

	private bool mDefaultScaleSet = false;
	private bool mIsHighlighted = false;
	private bool mIsBounced = false;
	private float mBounceProgress = 0.0f;

	private GameObject mHighlightCarrier;
	private SpriteRenderer[] mHighlightCorners;
	private Coroutine mWobbleCoroutine;

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	public virtual void Start()
	{
		if (!mDefaultScaleSet)
		{
			mDefaultScale = transform.localScale;
			mDefaultScaleSet = true;
		}
	}

	protected virtual void OnEnable()
	{
		// Coroutines stop when the object is disabled, so the wobble is started again.
		mWobbleCoroutine = null;
		if (mIsHighlighted)
		{
			ShowHighlight();
		}
	}

	protected virtual void Update()
	{
		if (!mDefaultScaleSet)
		{
			mDefaultScale = transform.localScale;
			mDefaultScaleSet = true;
		}

		// Bounces in real time, so the shop also reacts while the game is paused.
		float target = mIsBounced ? 1.0f : 0.0f;
		if (mBounceProgress != target)
		{
			float step = RealTimesystem.RealDeltaTime / BOUNCE_DURATION;
			mBounceProgress = mIsBounced ? Mathf.Min(mBounceProgress + step, 1.0f) : Mathf.Max(mBounceProgress - step, 0.0f);
			transform.localScale = mDefaultScale * Mathf.Lerp(1.0f, BOUNCE_SCALE, mBounceProgress);
		}

		if (mIsHighlighted)
		{
			PlaceHighlight();
		}
	}

	protected virtual void OnDestroy()
	{
		if (mHighlightCarrier != null)
		{
			Destroy(mHighlightCarrier);
		}
	}

	//===================================================================================
	//SIZE
	//===================================================================================
	/// <summary>
	/// Size of the object in its own (unscaled) coordinates; the highlight frames it.
	/// </summary>
	public virtual Vector3 GetAbsoluteSize()
	{
		SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		if (spriteRenderer != null && spriteRenderer.sprite != null)
		{
			return spriteRenderer.sprite.bounds.size;
		}
		return Vector3.one;
	}

	//===================================================================================
	//HIGHLIGHT
	//===================================================================================
	public bool IsHighlighted()
	{
		return mIsHighlighted;
	}

	public void AddHighlight()
	{
		mIsHighlighted = true;
		ShowHighlight();
	}

	public void RemoveHighlight()
	{
		mIsHighlighted = false;
		if (mWobbleCoroutine != null)
		{
			StopCoroutine(mWobbleCoroutine);
			mWobbleCoroutine = null;
		}
		if (mHighlightCarrier != null)
		{
			mHighlightCarrier.SetActive(false);
		}
	}

	private void ShowHighlight()
	{
		if (mHighlightCarrier == null)
		{
			CreateHighlight();
		}
		mHighlightCarrier.SetActive(true);
		PlaceHighlight();

		if (mWobbleCoroutine == null && gameObject.activeInHierarchy)
		{
			// The wobble takes the corners in the order 1, 2, 3, 0.
			SpriteRenderer[] corners = new SpriteRenderer[] { mHighlightCorners[1], mHighlightCorners[2], mHighlightCorners[3], mHighlightCorners[0] };
			mWobbleCoroutine = StartCoroutine(CursorInputHandler.Wobble(corners, true));
		}
	}

	/// <summary>
	/// Corners 0 to 3 are top-left, top-right, bottom-left and bottom-right.
	/// </summary>
	private void CreateHighlight()
	{
		mHighlightCarrier = new GameObject("shop_highlight");
		mHighlightCarrier.layer = gameObject.layer;
		mHighlightCarrier.transform.parent = transform;
		mHighlightCarrier.transform.localPosition = Vector3.zero;
		mHighlightCarrier.transform.localRotation = Quaternion.identity;
		mHighlightCarrier.transform.localScale = Vector3.one;

		Sprite[] frames = PopupConfiguration.HighlightFrames();
		mHighlightCorners = new SpriteRenderer[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject cornerCarrier = new GameObject("cornerCarrier");
			cornerCarrier.layer = gameObject.layer;
			cornerCarrier.transform.parent = mHighlightCarrier.transform;
			cornerCarrier.transform.localPosition = Vector3.zero;
			cornerCarrier.transform.localScale = Vector3.one;

			mHighlightCorners[i] = new GameObject("" + i).AddComponent<SpriteRenderer>();
			mHighlightCorners[i].gameObject.layer = gameObject.layer;
			if (frames != null && frames.Length > i)
			{
				mHighlightCorners[i].sprite = frames[i];
			}
			mHighlightCorners[i].transform.parent = cornerCarrier.transform;
		}
	}

	private void PlaceHighlight()
	{
		if (mHighlightCarrier == null)
		{
			return;
		}

		Vector3 size = GetAbsoluteSize();
		float halfX = Mathf.Max(Mathf.Abs(size.x), 0.1f) * 0.5f;
		float halfY = Mathf.Max(Mathf.Abs(size.y), 0.1f) * 0.5f;

		// The corners keep their size on screen however the object is scaled.
		Vector3 lossy = transform.lossyScale;
		Vector3 cornerScale = new Vector3(
			HIGHLIGHT_CORNER_SCALE / (Mathf.Abs(lossy.x) > 0.0001f ? lossy.x : 1.0f),
			HIGHLIGHT_CORNER_SCALE / (Mathf.Abs(lossy.y) > 0.0001f ? lossy.y : 1.0f),
			1.0f);

		Vector3[] positions = new Vector3[] {
			new Vector3(-halfX, halfY, -0.1f),
			new Vector3(halfX, halfY, -0.1f),
			new Vector3(-halfX, -halfY, -0.1f),
			new Vector3(halfX, -halfY, -0.1f)
		};
		for (int i = 0; i < 4; i++)
		{
			if (mHighlightCorners[i] == null)
			{
				continue;
			}
			// The corner sits at its place inside its carrier; the wobble moves the carrier.
			mHighlightCorners[i].transform.localScale = cornerScale;
			mHighlightCorners[i].transform.localPosition = positions[i];
		}
	}

	//===================================================================================
	//BOUNCE
	//===================================================================================
	/// <summary>
	/// Grows the object a little while it is pressed.
	/// </summary>
	public void BounceUp()
	{
		if (!mDefaultScaleSet)
		{
			mDefaultScale = transform.localScale;
			mDefaultScaleSet = true;
		}
		mIsBounced = true;
	}

	public void BounceDown()
	{
		mIsBounced = false;
	}
}
