/*
 * Builds a shop tile that raises the storage cap of one resource in exchange for a related
 * resource. InitModule builds everything under a new "Root" object: a clickable collider, two
 * layered boxes, a title, a bar showing the resource icon with its current and next capacity, and
 * a price button. When storage is already maxed, the tile is shorter, everything is grayed, and
 * there is no price button. A click pays and raises the limit when affordable; otherwise it opens
 * a gem popup and closes the parent, and the popup callbacks reopen the earlier popup using the
 * parameters saved on click. UpdateModule destroys and rebuilds Root, keeping its position and
 * scale, then eases the scale back to the value captured in Start.
 */
using galrerel;
using System;
using System.Collections;
using UnityEngine;

public class UpgradeResourceStorageModule : ResourceShopModule
{
	/// <summary>
	/// Base box width and height; InitModule copies this into mUsedSize and shrinks the height when
	/// storage is maxed.
	/// </summary>
	[Header("Main Settings")]
	public Vector2 size;

	/// <summary>
	/// Vertical shift added to the box corner and to the collider centre, moving the box relative
	/// to Root's origin.
	/// </summary>
	public float heightOffset;

	public float margin;

	public float borderSize;

	public Color backgroundColor;

	public Sprite stretchBox;

	public Sprite stretchBoxBackground;

	public Material defaultMaterial;

	public Material backgroundMaterial;

	public Material shadowMaterial;

	[Header("Text Settings")]
	public Material TextMaterial;

	public float textHeightOffset;

	public Color textColor;

	[Header("Bar Settings")]
	public Sprite barStretchBox;

	public Sprite barStretchBoxInner;

	public Sprite barStretchBoxBackground;

	/// <summary>
	/// Full bar dimensions; the two inner fill boxes use half of this width.
	/// </summary>
	public Vector2 barSize;

	public float barHeightOffset;

	[Header("Content Settings")]
	public float iconSize;

	public Sprite arrow;

	public Sprite arrowBackground;

	public float arrowHeight;

	public float arrowWidthOffset;

	/// <summary>
	/// Horizontal offset of the current-capacity text from the icon's right edge (icon x plus half
	/// of iconSize).
	/// </summary>
	public float currentMaxWidthOffset;

	/// <summary>
	/// Same kind of offset as currentMaxWidthOffset, applied to the next-capacity text.
	/// </summary>
	public float newMaxWidthOffset;

	[Header("Button Settings")]
	public Vector2 buttonSize;

	public float buttonHeightOffset;

	/// <summary>
	/// Z rotation in degrees, applied to the price box only after its children are laid out.
	/// </summary>
	public float buttonRotation;

	private GameObject mRoot;

	private CCText mPriceText;

	private CCText mCurrentMaxText;

	private CCText mNewMaxText;

	/// <summary>
	/// Popup parameters captured in OnClicked; the gem callbacks check their runtime type to decide
	/// which popup to reopen.
	/// </summary>
	private PopupQueue.PopupParameters mPopupParameters;

	/// <summary>
	/// Box size after the grayed-out shrink; CreateTitle, CreateContent and CreatePriceBox read it,
	/// so InitModule sets it before calling them.
	/// </summary>
	private Vector2 mUsedSize = Vector2.zero;

	/// <summary>
	/// Kept so that a new Shake can stop a shake that is still running before starting another.
	/// </summary>
	private IEnumerator mShakeAction;

	/// <summary>
	/// Handle to the endless pulse coroutine; InitModule stops it before possibly starting a new
	/// one, because UpdateModule calls InitModule again on the same component.
	/// </summary>
	private IEnumerator mScaleAction;

	/// <summary>
	/// Root scale captured in Start; UpdateScale eases toward it and UpdateModule passes it to the
	/// rebuilt button handler.
	/// </summary>
	private Vector3 mDefaultScale = Vector3.zero;

	[SerializeField]
	private bool useCustomResource;

	[SerializeField]
	private Resource customResourceType = Resource.Gem;

	protected override void InitModule()
	{
		mRoot = new GameObject("Root");
		mRoot.transform.parent = base.transform;
		// Centres Root in the module's grid area: half the grid width to the right and half the
		// grid height downward.
		mRoot.transform.localPosition = new Vector3((float)base.GridWidth * 0.5f, (float)(-base.GridHeight) * 0.5f, 0f);
		mRoot.gameObject.layer = LayerMask.NameToLayer("UI");
		// Must come before the graphics lookup and every later read of mResourceType, or the tile
		// would describe the inherited resource.
		if (useCustomResource)
		{
			mResourceType = customResourceType;
		}
		ResourceDisplay.ResourceGraphics graphicsForResource = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType);
		// A maxed storage switches the whole tile into its grayed layout and drops the price
		// button.
		bool grayedOut = GlobalGameObjects.ResourceManager.IsResourceStorageMaxed(graphicsForResource.type);
		mUsedSize = size;
		// Example: with size.y = 2, a maxed storage gives a height of 1.6.
		mUsedSize.y *= (((!grayedOut) ? 1f : 0.8f));
		BoxCollider mSelector = mRoot.AddComponent<BoxCollider>();
		// The collider is 1.1 times the box height and its centre sits 0.025 times the height
		// below the box centre. It therefore reaches 0.075h past the bottom edge and 0.025h past
		// the top; z -0.2 puts it in front of the visuals.
		mSelector.size = new Vector3(mUsedSize.x, mUsedSize.y * 1.1f, 0.2f);
		mSelector.center = new Vector3(0f, (0f - mUsedSize.y) * 0.025f + heightOffset, -0.2f);
		AddButtonComponents(mRoot, OnClicked);
		// Half the used size left and down from Root, plus heightOffset; both boxes are placed at
		// this corner.
		Vector3 corner = new Vector3((0f - mUsedSize.x) * 0.5f, (0f - mUsedSize.y) * 0.5f + heightOffset, 0f);
		// One material copy is shared by both boxes, so the global defaultMaterial asset is never
		// modified.
		Material material = new Material(defaultMaterial);
		// The background layer is tinted only when grayed; white turns into a luminance gray of
		// 1.0.
		StretchBox stretchBox = new StretchBox(mUsedSize.x, mUsedSize.y, borderSize, this.stretchBoxBackground, material);
		stretchBox.gameObject.transform.parent = mRoot.transform;
		stretchBox.gameObject.transform.localPosition = corner;
		stretchBox.gameObject.layer = mRoot.layer;
		if (grayedOut)
		{
			stretchBox.SetColor(GrayOutColor(Color.white));
		}
		stretchBox = new StretchBox(mUsedSize.x, mUsedSize.y, borderSize, this.stretchBox, material);
		stretchBox.gameObject.transform.parent = mRoot.transform;
		// Vector3.back moves the tinted face 0.05 closer to the camera than the background.
		stretchBox.gameObject.transform.localPosition = corner + Vector3.back * 0.05f;
		stretchBox.gameObject.layer = mRoot.layer;
		Color color = backgroundColor;
		if (grayedOut)
		{
			color = GrayOutColor(color);
		}
		stretchBox.SetColor(color);
		CreateTitle(mRoot, corner, graphicsForResource, grayedOut);
		CreateContent(mRoot, corner, graphicsForResource, grayedOut);
		// A maxed storage has nothing left to buy, so no price button is built.
		if (!grayedOut)
		{
			CreatePriceBox(mRoot, corner, buttonSize);
		}
		if (mScaleAction != null)
		{
			StopCoroutine(mScaleAction);
			mScaleAction = null;
		}
		// The pulse runs only when the owning layout is an UpdateStorageSpaceLayout.
		if (mParent != null && mParent is UpgradeStorageSpaceLayout)
		{
			mScaleAction = ScaleAnimation();
			StartCoroutine(mScaleAction);
		}
	}

	/// <summary>
	/// Endless pulse: the factor is 1 + (0.5 + 0.5·sin(π·t/0.66))·(-0.05), so the scale swings
	/// between 95% and 100% of the scale read at start, with one full cycle every 1.32 s. It uses
	/// Time.deltaTime, unlike the shake and rescale coroutines.
	/// </summary>
	protected virtual IEnumerator ScaleAnimation()
	{
		float timer = 0f;
		float frenquency = 0.66f;
		float amplitude = -0.05f;
		Vector3 defaultScale = mRoot.transform.localScale;
		while (true)
		{
			timer += Time.deltaTime;
			float ratio = timer / frenquency;
			mRoot.transform.localScale = defaultScale * (1f + (0.5f + Mathf.Sin(ratio * (float)Math.PI) * 0.5f) * amplitude);
			yield return null;
		}
	}

	/// <summary>
	/// Reads mRoot, so InitModule must already have run when Start is called, or this throws.
	/// </summary>
	private void Start()
	{
		mDefaultScale = mRoot.transform.localScale;
	}

	private void CreateTitle(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData, bool grayScaled)
	{
		GameObject title = new GameObject("Title");
		title.transform.parent = root.transform;
		// Centred horizontally over the box, textHeightOffset above its top edge, and in front of
		// both boxes.
		title.transform.localPosition = new Vector3(rootPosition.x + mUsedSize.x * 0.5f, rootPosition.y + mUsedSize.y + textHeightOffset, -0.25f);
		title.layer = root.layer;
		string text = Language.Get(resourceData.storageTitle);
		string stringWithParams = Language.GetStringWithParams("T_STORAGE_UPGRADE", "type", text);
		// After the swap, the plain storage title is displayed and the formatted T_STORAGE_UPGRADE
		// string goes unused.
		if (useCustomResource)
		{
			string swap = text;
			text = stringWithParams;
			stringWithParams = swap;
		}
		CCText cCText = Helper.CreateText(title, resourceData.textMaterial, stringWithParams);
		// Sizing is bounded by the box width minus a margin on each side and by a height of 0.25.
		title.transform.localScale = GetTextScale(cCText, mUsedSize.x - margin * 2f, 0.25f);
		// A grayed title gets the button-title material and a shadow with a tiny x offset, but no
		// background plate.
		if (grayScaled)
		{
			cCText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialButtonTitle;
			Helper.CreateTextShadow(title, shadowMaterial, new Vector2(0.001f, -0.03f));
		}
		else
		{
			Helper.CreateTextBackground(title, backgroundMaterial, 0f);
			Helper.CreateTextShadow(title, shadowMaterial, new Vector2(0f, -0.03f));
		}
	}

	/// <summary>
	/// Converts to gray using luminance weights of 0.3, 0.59 and 0.11 and leaves alpha unchanged.
	/// Example: pure red (1,0,0) becomes (0.3,0.3,0.3); white stays white.
	/// </summary>
	private Color GrayOutColor(Color c)
	{
		Vector3 luminanceWeights = new Vector3(0.3f, 0.59f, 0.11f);
		float luminance = Vector3.Dot(new Vector3(c.r, c.g, c.b), luminanceWeights);
		c.r = luminance;
		c.g = luminance;
		c.b = luminance;
		return c;
	}

	private void CreateContent(GameObject root, Vector3 rootPosition, ResourceDisplay.ResourceGraphics resourceData, bool grayedOut)
	{
		Material material = new Material(defaultMaterial);
		// The bar is centred in the box, shifted by barHeightOffset; z -0.1 puts it in front of
		// the box faces.
		Vector3 barPosition = new Vector3(rootPosition.x + (mUsedSize.x - barSize.x) * 0.5f, rootPosition.y + (mUsedSize.y - barSize.y) * 0.5f + barHeightOffset, -0.1f);
		if (grayedOut)
		{
			// Lowered a little in the grayed layout, which is also shorter.
			barPosition.y -= 0.1f;
		}
		Color color = default(Color);
		// Five bar layers stack by z: the outline at -0.1, the white face at -0.15, the 60%-alpha
		// deco overlay at -0.175, then the half-width inner outline at -0.2 and the half-width
		// button-colour fill at -0.25. The half-width fill does not depend on any resource amount.
		StretchBox stretchBox = new StretchBox(barSize.x, barSize.y, 0.225f, barStretchBoxBackground, material);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = barPosition;
		stretchBox.gameObject.layer = root.layer;
		color = resourceData.outlineColor;
		if (grayedOut)
		{
			color = GrayOutColor(color);
		}
		stretchBox.SetColor(color);
		stretchBox = new StretchBox(barSize.x, barSize.y, 0.225f, barStretchBox, material);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = barPosition + Vector3.back * 0.05f;
		stretchBox.gameObject.layer = root.layer;
		color = Color.white;
		if (grayedOut)
		{
			color = GrayOutColor(color);
		}
		stretchBox.SetColor(color);
		stretchBox = new StretchBox(barSize.x * 0.5f, barSize.y, 0.225f, barStretchBoxInner, material);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = barPosition + Vector3.back * 0.1f;
		stretchBox.gameObject.layer = root.layer;
		color = resourceData.outlineColor;
		if (grayedOut)
		{
			color = GrayOutColor(color);
		}
		stretchBox.SetColor(color);
		stretchBox = new StretchBox(barSize.x * 0.5f, barSize.y, 0.225f, barStretchBox, material);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = barPosition + Vector3.back * 0.15f;
		stretchBox.gameObject.layer = root.layer;
		color = resourceData.buttonColor;
		if (grayedOut)
		{
			color = GrayOutColor(color);
		}
		stretchBox.SetColor(color);
		stretchBox = new StretchBox(barSize.x, barSize.y, 0.225f, barStretchBox, material);
		stretchBox.gameObject.transform.parent = root.transform;
		stretchBox.gameObject.transform.localPosition = barPosition + Vector3.back * 0.075f;
		stretchBox.gameObject.layer = root.layer;
		color = new Color(resourceData.decoColor.r, resourceData.decoColor.g, resourceData.decoColor.b, 0.6f);
		if (grayedOut)
		{
			color = GrayOutColor(color);
		}
		stretchBox.SetColor(color);
		GameObject icon = new GameObject("ResourceIcon");
		icon.transform.parent = root.transform;
		icon.layer = root.layer;
		SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = resourceData.IconWithshadow;
		if (grayedOut)
		{
			iconRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites;
		}
		// Bounds are read while the scale is still 1, so dividing by the longer side makes that
		// side equal iconSize. Example: bounds of 2 × 1 give a scale of 0.5 × iconSize.
		float x = iconRenderer.bounds.size.x;
		float y = iconRenderer.bounds.size.y;
		float scale = ((x > y) ? (1f / x) : (1f / y));
		icon.transform.localScale = Vector3.one * scale * iconSize;
		// Sits near the bar's left end and is vertically centred on it.
		icon.transform.localPosition = new Vector3(barPosition.x + iconSize * 0.33f, barPosition.y + barSize.y * 0.5f, -0.35f);
		GameObject arrowBackgroundObject = new GameObject("ArrowBackground");
		arrowBackgroundObject.transform.parent = root.transform;
		arrowBackgroundObject.layer = root.layer;
		SpriteRenderer arrowBackgroundRenderer = arrowBackgroundObject.AddComponent<SpriteRenderer>();
		arrowBackgroundRenderer.sprite = arrowBackground;
		arrowBackgroundRenderer.color = resourceData.outlineColor;
		if (grayedOut)
		{
			arrowBackgroundRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites;
		}
		GameObject arrowObject = new GameObject("Arrow");
		arrowObject.transform.parent = root.transform;
		arrowObject.layer = root.layer;
		SpriteRenderer arrowRenderer = arrowObject.AddComponent<SpriteRenderer>();
		arrowRenderer.sprite = arrow;
		if (grayedOut)
		{
			arrowRenderer.material = GlobalGameObjects.ResourceDisplay.materialGrayscaleSprites;
		}
		// Both arrow sprites share the scale that sets the background's height to arrowHeight, and
		// both sit at Root's horizontal centre.
		scale = 1f / arrowBackgroundRenderer.bounds.size.y;
		arrowBackgroundObject.transform.localPosition = new Vector3(0f, barPosition.y + barSize.y * 0.5f, -0.4f);
		arrowBackgroundObject.transform.localScale = Vector3.one * scale * arrowHeight;
		arrowObject.transform.localPosition = new Vector3(0f, barPosition.y + barSize.y * 0.5f, -0.45f);
		arrowObject.transform.localScale = Vector3.one * scale * arrowHeight;
		GameObject currentMax = new GameObject("CurrentMax");
		currentMax.transform.parent = root.transform;
		currentMax.layer = root.layer;
		currentMax.transform.localPosition = new Vector3(icon.transform.localPosition.x + iconSize * 0.5f + currentMaxWidthOffset, barPosition.y + barSize.y * 0.5f, -0.5f);
		// Normally shows the current maximum; in the grayed layout it shows the previous storage
		// size instead.
		int maxAmount = ((!grayedOut) ? GlobalGameObjects.ResourceManager.ResourceMax[mResourceType] : GlobalGameObjects.ResourceManager.GetPreviousStorageSize(mResourceType));
		mCurrentMaxText = Helper.CreateText(currentMax, resourceData.amountMaterial, maxAmount.ToString());
		mCurrentMaxText.Font = resourceData.amountFont;
		// The arrow bounds are read after scaling, so the text is limited to 85% of the drawn
		// arrow width and to arrowHeight.
		currentMax.transform.localScale = GetTextScale(mCurrentMaxText, arrowRenderer.bounds.size.x * 0.85f, arrowHeight);
		if (grayedOut)
		{
			mCurrentMaxText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialGrayscaleText;
		}
		maxAmount = GlobalGameObjects.ResourceManager.GetNextStorageSize(mResourceType);
		GameObject newMax = new GameObject("NewMax");
		newMax.transform.parent = root.transform;
		newMax.layer = root.layer;
		newMax.transform.localPosition = new Vector3(icon.transform.localPosition.x + iconSize * 0.5f + newMaxWidthOffset, barPosition.y + barSize.y * 0.5f, -0.5f);
		mNewMaxText = Helper.CreateText(newMax, resourceData.amountMaterial, maxAmount.ToString());
		mNewMaxText.Font = resourceData.amountFont;
		newMax.transform.localScale = GetTextScale(mNewMaxText, barSize.x, arrowHeight);
		if (grayedOut)
		{
			mNewMaxText.GetComponent<Renderer>().material = GlobalGameObjects.ResourceDisplay.materialGrayscaleText;
		}
	}

	private void CreatePriceBox(GameObject root, Vector3 rootPosition, Vector2 buttonSize)
	{
		Material material = new Material(defaultMaterial);
		// Padding is 10% of the button height and is used around the price text and icon.
		float padding = buttonSize.y * 0.1f;
		int priceForStorageUpgrade = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		Resource relatedResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		GameObject priceBox = new GameObject("PriceBox");
		priceBox.transform.parent = root.transform;
		priceBox.layer = root.layer;
		// Horizontally centred under the box, buttonHeightOffset above the box's bottom edge; the
		// children are then offset by half the button size so they centre on this object.
		priceBox.transform.localPosition = new Vector3(rootPosition.x + mUsedSize.x * 0.5f, rootPosition.y + buttonHeightOffset, -0.25f);
		StretchBox stretchBox = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, stretchBoxBackground, material);
		stretchBox.gameObject.transform.parent = priceBox.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f, (0f - buttonSize.y) * 0.5f, -0.1f);
		stretchBox.gameObject.layer = root.layer;
		stretchBox = new StretchBox(buttonSize.x, buttonSize.y, 0.3f, this.stretchBox, material);
		stretchBox.gameObject.transform.parent = priceBox.transform;
		stretchBox.gameObject.layer = root.layer;
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f, (0f - buttonSize.y) * 0.5f, -0.15f);
		stretchBox.SetColor(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(relatedResource).buttonColor);
		GameObject priceIcon = new GameObject("PriceIcon");
		priceIcon.transform.parent = priceBox.transform;
		priceIcon.layer = root.layer;
		SpriteRenderer priceIconRenderer = priceIcon.AddComponent<SpriteRenderer>();
		priceIconRenderer.sprite = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(relatedResource).simpleIcon;
		float x = priceIconRenderer.bounds.size.x;
		float y = priceIconRenderer.bounds.size.y;
		float iconScale = ((x > y) ? (1f / x) : (1f / y));
		// The icon's longer side becomes 80% of the button height (height minus two paddings).
		priceIcon.transform.localScale = Vector3.one * iconScale * (buttonSize.y - padding * 2f);
		GameObject price = new GameObject("Price");
		price.transform.parent = priceBox.transform;
		price.layer = root.layer;
		mPriceText = Helper.CreateText(price, GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(relatedResource).priceMaterial, priceForStorageUpgrade.ToString());
		mPriceText.Font = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(relatedResource).priceFont;
		// The text may use the button width minus the icon width and both paddings, and the height
		// minus three paddings.
		price.transform.localScale = GetTextScale(mPriceText, buttonSize.x - priceIconRenderer.bounds.size.x - padding * 2f, buttonSize.y - padding * 3f);
		float priceWidth = mPriceText.mesh.bounds.size.x * mPriceText.transform.localScale.x;
		// Three equal gaps split the leftover width, in the order padding, gap, price, gap, icon,
		// gap, padding. Example: a 3 × 1 button with a price width of 1.0 and an icon width of 0.8
		// gives a padding of 0.1 and gaps of 0.333. The price centre is then at -0.567 and the
		// icon centre at 0.667.
		float gap = (buttonSize.x - padding * 2f - priceWidth - priceIconRenderer.bounds.size.x) / 3f;
		price.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f + padding + gap + priceWidth * 0.5f, 0f, -0.25f);
		priceIcon.transform.localPosition = new Vector3((0f - buttonSize.x) * 0.5f + padding + gap * 2f + priceWidth + priceIconRenderer.bounds.size.x * 0.5f, 0f, -0.25f);
		// Rotating last keeps all the layout above in unrotated local space.
		priceBox.transform.localRotation = Quaternion.Euler(0f, 0f, buttonRotation);
	}

	private void OnClicked()
	{
		// Ignores clicks while the parent popup is not accepting input.
		if (!mParent.popup.CanProcessInputs())
		{
			return;
		}
		// Saved before the parent closes, so the callbacks can still tell which popup to reopen.
		mPopupParameters = PopupQueue.currentlyOpenPopupParameters;
		Resource relatedResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		int priceForStorageUpgrade = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		if (GlobalGameObjects.ResourceManager.HasResource(relatedResource, priceForStorageUpgrade))
		{
			GlobalGameObjects.ResourceManager.UseResource(relatedResource, priceForStorageUpgrade, changeFxText: true);
			GlobalGameObjects.ResourceManager.IncreaseLimit(mResourceType);
			// The analytics event is logged only for a non-zero price.
			if (priceForStorageUpgrade > 0)
			{
				GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + relatedResource.ToString().ToUpper(), "increase storage", priceForStorageUpgrade);
			}
			mParent.TriggerModuleUpdate();
		}
		else
		{
			// When the gems themselves are short, the gem purchase popup is opened, and both its
			// callbacks reopen the previous popup. For any other resource, the pay-with-gems popup
			// covers the shortfall.
			if (relatedResource == Resource.Gem)
			{
				PopupQueue.PopupGemsParameters popupGemsParameters = new PopupQueue.PopupGemsParameters();
				popupGemsParameters.CallbackCancel = OnPayWithGemsCanceled;
				popupGemsParameters.CallbackSuccess = OnPayWithGemsCanceled;
				popupGemsParameters.AddBackgroundPlane = true;
				popupGemsParameters.ShopVisibility = PopupQueue.Visibility.kHide;
				popupGemsParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
				popupGemsParameters.ShouldPause = true;
				popupGemsParameters.AddBackgroundPlane = true;
				PopupQueue.CreatePopup<PopupGems>(popupGemsParameters);
			}
			else
			{
				CreateGemPopup();
			}
			mParent.ClosePopup();
		}
	}

	private void OnPayWithGemsCanceled()
	{
		// Branches on the saved parameters: a resource shop is rebuilt with this module's grid
		// position as the cursor, while a storage-increase popup is reopened with the very same
		// parameters object. For null or any other type, nothing reopens.
		if (mPopupParameters != null && mPopupParameters is PopupQueue.PopupResourceShopParameters)
		{
			PopupQueue.PopupResourceShopParameters popupResourceShopParameters = new PopupQueue.PopupResourceShopParameters();
			popupResourceShopParameters.Resource = mResourceType;
			popupResourceShopParameters.AddBackgroundPlane = true;
			popupResourceShopParameters.ShopVisibility = PopupQueue.Visibility.kHide;
			popupResourceShopParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
			GetPositionInGrid(out popupResourceShopParameters.cursorPosX, out popupResourceShopParameters.cursorPosY);
			PopupQueue.CreatePopup<PopupResourceShop>(popupResourceShopParameters);
		}
		else if (mPopupParameters != null && mPopupParameters is PopupQueue.PopupStorageIncreaseParameters)
		{
			PopupQueue.PopupParameters popupParams = mPopupParameters;
			PopupQueue.CreatePopup<PopupStorageIncrease>(popupParams);
		}
	}

	private void OnPayWithGemsConfirmed()
	{
		Resource relatedResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		int priceForStorageUpgrade = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		if (priceForStorageUpgrade > 0)
		{
			GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + relatedResource.ToString().ToUpper(), "increase storage", priceForStorageUpgrade);
		}
		// Spends the smaller of the price and the owned amount. Example: price 500 with 320 owned
		// spends 320.
		int amount = Mathf.Min(priceForStorageUpgrade, GlobalGameObjects.ResourceManager.ResourceAmounts[relatedResource]);
		GlobalGameObjects.ResourceManager.UseResource(relatedResource, amount, changeFxText: true);
		GlobalGameObjects.ResourceManager.IncreaseLimit(mResourceType);
		// Only the resource-shop case is reopened here; other saved popup types are not.
		if (mPopupParameters != null && mPopupParameters is PopupQueue.PopupResourceShopParameters)
		{
			PopupQueue.PopupResourceShopParameters popupResourceShopParameters = new PopupQueue.PopupResourceShopParameters();
			popupResourceShopParameters.Resource = mResourceType;
			popupResourceShopParameters.AddBackgroundPlane = true;
			popupResourceShopParameters.ShopVisibility = PopupQueue.Visibility.kHide;
			popupResourceShopParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
			GetPositionInGrid(out popupResourceShopParameters.cursorPosX, out popupResourceShopParameters.cursorPosY);
			PopupQueue.CreatePopup<PopupResourceShop>(popupResourceShopParameters);
		}
	}

	private void OnTeaserPopupClosed()
	{
		CreateGemPopup();
	}

	private void CreateGemPopup()
	{
		Resource relatedResource = GlobalGameObjects.ResourceManager.GetRelatedResource(mResourceType);
		int priceForStorageUpgrade = GlobalGameObjects.ResourceManager.GetPriceForStorageUpgrade(mResourceType);
		int gemCostForMissingResource = ResourceManager.GetGemCostForMissingResource(relatedResource, priceForStorageUpgrade);
		// Lists the shortfall as price minus the owned amount. Example: 500 − 320 = 180.
		ShopItem.CurrencyPrices[] missingResources = new ShopItem.CurrencyPrices[1]
		{
			new ShopItem.CurrencyPrices(relatedResource, priceForStorageUpgrade - GlobalGameObjects.ResourceManager.ResourceAmounts[relatedResource])
		};
		ResourceManager.CreatePayWithGemsPopup(OnPayWithGemsConfirmed, OnPayWithGemsCanceled, gemCostForMissingResource, missingResources, addResourceGraphic: true);
	}

	public void Shake()
	{
		if (mShakeAction != null)
		{
			StopCoroutine(mShakeAction);
		}
		mShakeAction = ShakeAction();
		StartCoroutine(mShakeAction);
	}

	/// <summary>
	/// Uses sin(progress·4π), which gives two full swings over 0.75 s, with an amplitude that falls
	/// linearly from 10° to 0. At the end it resets z to 0, keeps the other Euler angles, and
	/// clears the handle.
	/// </summary>
	private IEnumerator ShakeAction()
	{
		float timer = 0f;
		float progress = 0f;
		float duration = 0.75f;
		float shakes = 4f;
		float maxAngle = 10f;
		Vector3 rotation = mRoot.transform.localRotation.eulerAngles;
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			progress = timer / duration;
			rotation.z = Mathf.Sin(progress * shakes * (float)Math.PI) * Mathf.Lerp(maxAngle, 0f, progress);
			mRoot.transform.localRotation = Quaternion.Euler(rotation);
			yield return null;
		}
		rotation.z = 0f;
		mRoot.transform.localRotation = Quaternion.Euler(rotation);
		mShakeAction = null;
	}

	/// <summary>
	/// Eases from the current scale to mDefaultScale over 0.1 s. Vector3.Lerp clamps t, so an
	/// overshooting final step still lands exactly on the default.
	/// </summary>
	private IEnumerator UpdateScale()
	{
		float timer = 0f;
		float duration = 0.1f;
		Vector3 beginScale = mRoot.transform.localScale;
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			mRoot.transform.localScale = Vector3.Lerp(beginScale, mDefaultScale, timer / duration);
			yield return new WaitForEndOfFrame();
		}
	}

	public override void UpdateModule()
	{
		// Position and scale are saved because InitModule creates the new Root at the grid centre
		// with unit scale.
		Vector3 localPosition = mRoot.transform.localPosition;
		Vector3 localScale = mRoot.transform.localScale;
		// Unity destroys objects at the end of the frame, so the old Root lingers briefly; mRoot
		// is cleared before it is replaced.
		UnityEngine.Object.Destroy(mRoot);
		mRoot = null;
		InitModule();
		mRoot.transform.localPosition = localPosition;
		mRoot.transform.localScale = localScale;
		ButtonInputHandler componentInChildren = mRoot.GetComponentInChildren<ButtonInputHandler>();
		// The rebuilt button handler receives the scale captured in Start, not the carried-over
		// scale.
		componentInChildren.SetDefaultScale(mDefaultScale);
		StartCoroutine(UpdateScale());
		GamepadUIBaseInputHandler componentInParent = GetComponentInParent<GamepadUIBaseInputHandler>();
		if (componentInParent != null)
		{
			// The old input handler went away with the old Root, so the gamepad handler rescans
			// its handlers and highlights the new Root's handler.
			componentInParent.FindInputHandlers();
			componentInParent.HighlightInputHandler(mRoot.GetComponent<InputHandler>());
		}
	}
}
