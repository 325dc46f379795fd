using UnityEngine;

/// <summary>
/// Shows the description of one shop entry at a time (ItemDescription): its name as a headline
/// and its description below, beside the shop next to the long-pressed entry. A newer description
/// replaces the one shown; a description is hidden only by the entry that showed it.
/// </summary>
public class ItemDescriptionManager : MonoBehaviour
{
	public const float TEXT_WIDTH = 3.0f;
	public const float HEADLINE_SCALE = 0.3f;
	public const float TEXT_SCALE = 0.22f;
	public const float MARGIN = 0.2f;

	private ItemDescription mCurrentSource;
	private GameObject mCarrier;
	private CCText mHeadline;
	private CCText mText;

	public ItemDescription GetCurrentDescription()
	{
		return mCurrentSource;
	}

	public bool IsShowing()
	{
		return mCurrentSource != null && mCarrier != null && mCarrier.activeSelf;
	}

	public string GetShownHeadline()
	{
		return mHeadline != null ? mHeadline.Text : string.Empty;
	}

	public string GetShownText()
	{
		return mText != null ? mText.Text : string.Empty;
	}

	/// <summary>
	/// Shows the texts for source on the given layer.
	/// </summary>
	public void Show(ItemDescription source, string headline, string text, int layer)
	{
		EnsureCarrier();
		mCurrentSource = source;

		SetLayer(layer);
		mHeadline.Text = headline ?? string.Empty;
		mText.Text = text ?? string.Empty;

		// The headline sits on top; without one the text moves up.
		float headlineHeight = string.IsNullOrEmpty(mHeadline.Text) ? 0.0f : mHeadline.LineCount * HEADLINE_SCALE * mHeadline.EffectiveFont.lineHeight;
		mText.transform.localPosition = new Vector3(0.0f, -headlineHeight, -0.01f);

		PlaceNextTo(source);
		mCarrier.SetActive(true);
	}

	/// <summary>
	/// Hides the description if source is the one shown.
	/// </summary>
	public void Hide(ItemDescription source)
	{
		if (source != mCurrentSource)
		{
			return;
		}
		mCurrentSource = null;
		if (mCarrier != null)
		{
			mCarrier.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if (mCarrier != null)
		{
			Destroy(mCarrier);
		}
	}

	void OnDisable()
	{
		if (mCarrier != null)
		{
			mCurrentSource = null;
			mCarrier.SetActive(false);
		}
	}

	private void EnsureCarrier()
	{
		if (mCarrier != null)
		{
			return;
		}
		mCarrier = new GameObject("item_description");
		mCarrier.transform.parent = transform;
		mCarrier.transform.localScale = Vector3.one;

		mHeadline = CreateText("headline", HEADLINE_SCALE);
		mText = CreateText("description", TEXT_SCALE);
		mCarrier.SetActive(false);
	}

	private CCText CreateText(string name, float scale)
	{
		GameObject textObject = new GameObject(name);
		textObject.transform.parent = mCarrier.transform;
		textObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.01f);
		textObject.transform.localScale = Vector3.one * scale;
		CCText text = textObject.AddComponent<CCText>();
		text.Font = BitmapManager.smallFont;
		text.Width = TEXT_WIDTH / scale;
		text.WordWrap = true;
		text.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		text.VerticalAnchor = CCText.VerticalAnchorMode.Top;
		text.Color = Color.white;
		return text;
	}

	private void SetLayer(int layer)
	{
		mCarrier.layer = layer;
		mHeadline.gameObject.layer = layer;
		mText.gameObject.layer = layer;
	}

	/// <summary>
	/// Right of the shop, at the height of the entry.
	/// </summary>
	private void PlaceNextTo(ItemDescription source)
	{
		float x = transform.position.x + MARGIN;
		ShopHud shopHud = GetComponent<ShopHud>();
		if (shopHud != null)
		{
			x = shopHud.transform.position.x + shopHud.GetShopExtentX() + MARGIN;
		}
		float y = source != null ? source.transform.position.y : transform.position.y;
		float z = source != null ? source.transform.position.z - 0.1f : transform.position.z;
		mCarrier.transform.position = new Vector3(x, y, z);
	}
}
