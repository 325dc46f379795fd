/*
 * Builds an on/off switch from three stretch boxes: a track, a filling just in front of it, and a
 * thumb carrying an icon. A box collider and input handler components take the taps. SetValue
 * resizes the filling, slides the thumb to one end, fires the callback and plays the button sound;
 * Init calls it once with the start value. UpdateButtonToggle hides or shows every part and
 * switches input off or on with them.
 */
using UnityEngine;

public class Toggle : MonoBehaviour
{
	protected Vector3 mPosition;
	protected Vector2 mSize;
	protected Sprite mBackgroundSprite;
	protected Mesh mBackgroundMesh;
	protected MeshRenderer mBackgroundMeshRenderer;
	protected MeshFilter mBackgroundMeshFilter;
	protected Vector3 mForegroundSize;
	protected Sprite mForegroundSprite;
	protected Mesh mForegroundMesh;
	protected MeshRenderer mForegroundMeshRenderer;
	protected MeshFilter mForegroundMeshFilter;

	private BoxCollider mCollider;
	private StretchBox mSliderBackground;
	private StretchBox mSliderFilling;
	private StretchBox mSliderThumb;
	private SpriteRenderer mIconRenderer;
	private Vector4 mForegroundColor;
	private System.Action<bool> mCallback;
	private Vector2 thumbSize;
	private float mHeight, mWidth, mBorder;
	private bool value;

	/// <summary>
	/// mCallback is assigned before SetValue runs because SetValue invokes it, and a null callback
	/// would throw there. The thumb is 0.6 of the width and 1.4 of the height.
	/// </summary>
	public void Init(Vector3 position, Vector2 size, float priority, float border, Sprite backgroundSprite, Vector4 backColor, Sprite foregroundSprite, Vector4 frontColor, Sprite thumbSprite, Vector4 thumbColor, Sprite thumbIcon, bool startValue, Material mat, System.Action<bool> callback)
	{
		mSize = size;
		mWidth = size.x;
		mHeight = size.y;
		mBorder = border;
		value = startValue;
		mForegroundColor = frontColor;
		thumbSize = new Vector2(size.x * 0.6F, size.y * 1.4F);
		mCallback = callback;

		mSliderBackground = new StretchBox(size.x, size.y, border, backgroundSprite, mat, true);
		mSliderBackground.gameObject.transform.parent = gameObject.transform;
		mSliderBackground.gameObject.transform.localPosition = position;
		mSliderBackground.SetColor(backColor);

		mSliderFilling = new StretchBox(size.x, size.y, border, foregroundSprite, mat, true);
		mSliderFilling.gameObject.transform.parent = mSliderBackground.gameObject.transform;
		mSliderFilling.gameObject.name = "Filling";
		mSliderFilling.gameObject.transform.localPosition = new Vector3(0, 0, -0.05F);
		mSliderFilling.SetColor(frontColor);

		mSliderThumb = new StretchBox(thumbSize.x, thumbSize.y, border * 7, thumbSprite, mat, true);
		mSliderThumb.gameObject.transform.parent = mSliderBackground.gameObject.transform;
		mSliderThumb.gameObject.name = "Thumb";
		// Lowers the thumb by half its height difference with the track, plus a quarter border.
		mSliderThumb.gameObject.transform.localPosition = new Vector3(0, -0.5F * thumbSize.y + size.y * 0.5F - border * 0.25F, -0.1F);
		mSliderThumb.SetColor(thumbColor);

		SetValue(startValue);

		GameObject icon = new GameObject("Icon");
		icon.transform.parent = mSliderThumb.gameObject.transform;
		mIconRenderer = icon.AddComponent<SpriteRenderer>();
		mIconRenderer.sharedMaterial = PopupConfiguration.CloudStorageButtonMaterial();
		mIconRenderer.sprite = thumbIcon;
		icon.transform.localPosition = new Vector3(0.5F * thumbSize.x, 0.55f * thumbSize.y, -0.1F);
		// Scales the icon so its larger side equals the thumb height minus three borders.
		icon.transform.localScale = Vector3.one * ((thumbSize.y - 3f * border) / Mathf.Max(mIconRenderer.bounds.size.x, mIconRenderer.bounds.size.y));

		mCollider = gameObject.AddComponent<BoxCollider>();
		mCollider.size = new Vector2(size.x, thumbSize.y);
		mCollider.center = new Vector3(position.x + 0.5F * size.x, position.y + 0.5F * size.y, position.z);

		ModularInputHandler inputHandler = gameObject.AddComponent<ModularInputHandler>();
		inputHandler.SetPriority(priority);
		gameObject.AddComponent<ToggleInputHandler>();
	}

	public void SetScale(Vector3 scale)
	{
		transform.localScale = scale;
	}

	public bool GetValue()
	{
		return value;
	}

	public void SetValue(bool newValue)
	{
		value = newValue;

		// When off, the filling shrinks to twice the border.
		mSliderFilling.SetSize(value ? mWidth : 2F * mBorder, mHeight);
		mSliderFilling.RecalculateMesh();
		mSliderFilling.SetColor(mForegroundColor);
		PositionThumb();

		// Fires on every call, including Init's first one, whether or not the value changed.
		mCallback(value);

		DarkTonic.MasterAudio.MasterAudio.PlaySound("Button");
	}

	public void PositionThumb()
	{
		Vector3 thumbPos = mSliderThumb.gameObject.transform.localPosition;
		// With width 2 and thumb width 1.2, off gives -0.6 clamped to -0.012 and on gives 1.4
		// clamped to 0.86, keeping the thumb inside the track.
		float posX = Mathf.Clamp(-0.5F * thumbSize.x + mWidth * (value ? 1F : 0F), thumbSize.x * -0.01f, mWidth - (0.95f * thumbSize.x));
		mSliderThumb.gameObject.transform.localPosition = new Vector3(posX, thumbPos.y, thumbPos.z);
	}

	public Vector3 GetSize()
	{
		return mSize;
	}

	public void ReplaceToggleSprite(Sprite icon)
	{
		mIconRenderer.sprite = icon;
	}

	public void UpdateButtonToggle(bool enable)
	{
		Color col = mSliderBackground.GetColor();
		col.a = enable ? 1.0f : 0.0f;
		mSliderBackground.SetColor(col);

		col = mSliderFilling.GetColor();
		col.a = enable ? 1.0f : 0.0f;
		mSliderFilling.SetColor(col);

		col = mSliderThumb.GetColor();
		col.a = enable ? 1.0f : 0.0f;
		mSliderThumb.SetColor(col);

		col = mIconRenderer.color;
		col.a = enable ? 1.0f : 0.0f;
		mIconRenderer.color = col;

		// Disabling the collider stops the hidden toggle from taking input.
		mCollider.enabled = enable;
	}
}
