/*
 * Builds a scrollable vertical shop column for one category, with its subcategory tiles on top and
 * the category's shop items below, all parented under a wrapper object whose local y is the scroll
 * position. Touch, mouse and gamepad input all pass through InputBegin, InputUpdate and
 * InputEnded. A short, nearly still press becomes a click, vertical motion scrolls the wrapper,
 * and sideways motion past the shop's width turns a buyable item into either a placeable prop or a
 * dragged icon. LateUpdate clamps the scroll, adds rubber-band overdrag and carries momentum from
 * recent scroll deltas. Hit testing maps screen y back onto the layout stored in mItemHeights, so
 * it must match AddItems and UpdateItemLayout, and Init must run first because it creates the
 * wrapper, materials and lookup tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Acts as an input handler for the shop column, passes raw input on to registered input modules,
/// filters long presses and requests object highlights while an icon is dragged.
/// </summary>
public class ItemSelectionInputHandler : InputHandler, IInputModuleDispatcher, ILongPressFilter, IHighlightRequester
{
    /// <summary>
    /// Holds one height per laid-out tile in top-to-bottom order: each subcategory first (all
    /// itemEdgeLength), then the shop items. GetCurrentShopItem walks it to find which tile lies
    /// under the pointer.
    /// </summary>
    List<float> mItemHeights;

    const float CLIPPING_OFFSET_TOP = 0.05f;
    /// <summary>
    /// World-unit slack at both scroll limits. With overdrag it is also used as a fraction of the
    /// screen's world height, so on a screen 10 units high each limit widens by 1.
    /// </summary>
    float mMinScrollOffsetBorder = 0.1f;

    [HideInInspector]
    private GameObject _itemSelectionWrapper;

    /// <summary>
    /// The getter throws MethodAccessException while the backing field is null, so reading it
    /// before Init, or after the wrapper is destroyed (Unity's null comparison), fails at once.
    /// </summary>
    public GameObject itemSelectionWrapper
    {
        set{
            _itemSelectionWrapper = value;
        }

        get{
            if(_itemSelectionWrapper == null){
                throw new System.MethodAccessException("NOPE");
            }
            return _itemSelectionWrapper;
        }
    }

    /// <summary>
    /// World height of the visible area. It is the base of the lowest scroll position and sets the
    /// collider's height.
    /// </summary>
    float mHeightOfShownItems;

    public Material material;
    public Material materialGrayscaled;
    /// <summary>
    /// Holds one clipping text material per Resource value, indexed by the value cast to int.
    /// </summary>
    Material[] mMaterialPriceTagLabel;
    public Sprite backgroundBox;
    public Sprite backgroundBoxForeground;
    /// <summary>
    /// Magnitude of the total layout height, written by AddItems and UpdateItemLayout. It drives
    /// GetHighestScrollPosition.
    /// </summary>
    public float calculatedHeight = 0;

    [HideInInspector]
    public ShopItem.ShopItemCategory category;
    [HideInInspector]
    public ShopItem[] CategoryShopItems = new ShopItem[0];

    public Sprite subcategoryBackground;
    public Sprite iconBackground;
    public Sprite iconBackgroundSmall;

    protected ShopHud mShopHud = null;
    protected Vector2 mLastFramesInputPosition;
    protected Vector3 mInitialInputPosition;
    /// <summary>
    /// Set by InputBegin. It is cleared once the pointer moves more than 20 pixels from the start
    /// or a drag ends, and InputEnded only counts a click while it is still true.
    /// </summary>
    protected bool mInputStillClick = false;
    /// <summary>
    /// Real-time stamp of the last InputBegin. It is compared with Config.LongPressDuration to tell
    /// a tap from a long press.
    /// </summary>
    protected float mLastInputBegin;

    private ShopItem mCurrentlySelectedShopItem;
    /// <summary>
    /// Rebuilt by AddItems. Any ShopItem listed twice in CategoryShopItems makes Dictionary.Add
    /// throw there.
    /// </summary>
    private Dictionary<ShopItem, ShopHudItem> mShopItemShopHudItem;

    /// <summary>
    /// Set by InputUpdate only after DragStart returns false, meaning an icon drag rather than a
    /// handed-off prop. It is cleared by InputEnded and by OnShopOpenStateChanged.
    /// </summary>
    private bool mIsDragging;
    private bool mInitialized = false;
    /// <summary>
    /// Last pointer position of an icon drag. DragEnd drops the icon there and
    /// GetHighlightProperties reports it.
    /// </summary>
    private Vector3 mDraggingScreenPos;
    /// <summary>
    /// The item a sideways drag would take. It is chosen in InputBegin and nulled in InputUpdate
    /// when the item can't be bought.
    /// </summary>
    private ShopItem mDraggingShopItem;
    private GameObject mDragGameObject;

    /// <summary>
    /// Prop currently being placed. The accept and cancel callbacks set it back to null.
    /// </summary>
    public GameObject mPlacingGameObject = null;

    private List<IInputModule> mInputModules = new List<IInputModule>();

    public Material textGrayscaled;

    private ItemDescription mLongPressedItem = null;

    private List<HighlightableShopObject> mSubcategories;

    private Dictionary<ShopItem.ShopItemCategory, SubCategoryShopItem> mItemCategoryToSubcategoy;

    /// <summary>
    /// Tiles bounced up by InputBegin. InputEnded bounces them down and clears the list.
    /// </summary>
    private List<HighlightableShopObject> mBouncedShopObjects; 

    private List<HighlightableShopObject> mShopItems;

	/// <summary>
	/// Runs once and is guarded by mInitialized. The wrapper, visible height and materials must
	/// exist before AddItems, because AddItems parents tiles to the wrapper and gives their
	/// renderers these materials.
	/// </summary>
	public void Init ()
	{
        if (mInitialized)
        {
            return;
        }
        mInitialized = true;

        // Includes inactive children. Indexing [0] throws if no LongPressable exists below this
        // object.
        LongPressable longpressable = GetComponentsInChildren<LongPressable>(true)[0];
        longpressable.callbackSuccess += Longpressed;
        longpressable.callbackInputEnd += LongpressGone;

		mPriority = PRIORITY_HUD_SHOP;

        mShopHud = GlobalGameObjects.ShopHud;
        mBouncedShopObjects = new List<HighlightableShopObject>();

        itemSelectionWrapper = new GameObject("_Wrapper");
        itemSelectionWrapper.transform.parent = gameObject.transform;
        // A tiny z offset separates the wrapper's depth from this object's own.
        itemSelectionWrapper.transform.localPosition = new Vector3(0, 0, -0.0001f);
        itemSelectionWrapper.transform.localScale = Vector3.one;

        mHeightOfShownItems = ScreenHelper.GetScreenWorldHeight();
        
        SetupMaterials();
        calculatedHeight = 0;

        // AddItems builds the tile lists and lookup dictionaries that hit testing, RenewItems and
        // UpdateItemLayout use, so they stay unset when this branch is skipped.
        if(CategoryShopItems != null)
            AddItems();

        mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;
        // The wrapper starts at y 0, which clamps up to the lowest scroll position. For a visible
        // height of 10 that is 9.9, placing the first tile just under the top edge.
        itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false);

        Config.OnAdsDisabled += OnScreenLayoutChanged;
        Config.OnAdsEnabled += OnScreenLayoutChanged;

        Config.OnLayoutChanged += OnScreenLayoutChanged;

        // The collider is 90% of the visible height and centred at half of it. For a height of 10
        // it spans y 0.5 to 9.5.
        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        collider.size = new Vector3(mShopHud.GetShopWidth(), mHeightOfShownItems * 0.9f, 0);
        collider.center = new Vector3(0, mHeightOfShownItems / 2.0f, 0);
	}

    protected override void OnDestroy()
    {
        // The shop HUD callback is only detached while the application is not quitting or loading
        // a scene and the HUD reference is set.
        if(!Config.applicationHasQuit && !SceneManager.isLoadingScene && mShopHud != null)
            mShopHud.shopOpenStateChangedCallback -= OnShopOpenStateChanged;
        // The settings' events are static: a destroyed handler left on them would run (and throw)
        // when ads are removed after a scene reload.
        Config.OnAdsDisabled -= OnScreenLayoutChanged;
        Config.OnAdsEnabled -= OnScreenLayoutChanged;
        Config.OnLayoutChanged -= OnScreenLayoutChanged;
    }

    /// <summary>
    /// Opening or closing the shop cancels all input. An icon drag in progress is dropped: the shop
    /// slides back, highlighting stops and the icon is marked with ItemNotUsed.
    /// </summary>
    private void OnShopOpenStateChanged()
    {
        ReleaseAllInputs();

        if (mIsDragging)
        {
            mIsDragging = false;
            mDraggingShopItem = null;

            mShopHud.MoveShopIntoScreen(true);
            GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

            if (mDragGameObject != null)
            {
                mDragGameObject.AddComponent<ItemNotUsed>();
            }
        }   
    }

    /// <summary>
    /// Recomputes the visible height from the screen corners, rebuilds every tile and resizes the
    /// collider. It then shifts the scroll so the list keeps its place relative to the top edge.
    /// </summary>
    void OnScreenLayoutChanged()
    {
        // This is read before mHeightOfShownItems changes, because GetLowestScrollPosition depends
        // on it.
        float oldDracScrollPosition = GetLowestScrollPosition();

        Vector3 upperScreenBorder = ScreenHelper.GetScreenUpperRightCorner();
        Vector3 lowerScreenBorder = ScreenHelper.GetScreenLowerLeftCorner();

        mHeightOfShownItems = upperScreenBorder.y - lowerScreenBorder.y; 

        RenewItems();

        GetComponent<BoxCollider>().size = new Vector3(mShopHud.GetShopWidth(), mHeightOfShownItems * 0.9f, 0);
        GetComponent<BoxCollider>().center = new Vector3(0, mHeightOfShownItems / 2.0f, 0);

        // Only a drop in the lowest limit is applied. For example, going from 9.9 to 8.9 scrolls
        // by -1, while a rise gives 0 and LateUpdate's clamp eases the wrapper into the new bounds
        // instead.
        ScrollItemSelection(Mathf.Min(GetLowestScrollPosition() - oldDracScrollPosition, 0), false);
    }

    /// <summary>
    /// Creates the normal and grayscale sprite materials and one text material per resource, all
    /// with the same clipping rectangle. Update later feeds each of them the shop's world-to-local
    /// matrix.
    /// </summary>
    private void SetupMaterials()
    {
        float clippingWidth = 0.75f;
        float clippingHeight = 1;
        float clippingOffsetX = 0.125f;
        float clippingOffsetY = 0.6f;
        float fadeModifier = 29;

        material = new Material(Shader.Find("Custom/ClippingMatrixSprite"));
        material.SetColor("_Color", Color.white);
        SetMaterialClippingValues(material, clippingWidth, clippingHeight, clippingOffsetX, clippingOffsetY, fadeModifier);

        materialGrayscaled = new Material(Shader.Find("Custom/ClippingMatrixSprite"));
        materialGrayscaled.SetColor("_Color", Color.white);
        materialGrayscaled.SetFloat("_DesaturateFromAlpha", 1);
        SetMaterialClippingValues(materialGrayscaled, clippingWidth, clippingHeight, clippingOffsetX, clippingOffsetY, fadeModifier);

        Array resourceTypeValues = Enum.GetValues(typeof(Resource));

        // Indexing by (int)r stays within this array only when the Resource values run from 0
        // without gaps.
        mMaterialPriceTagLabel = new Material[resourceTypeValues.Length];

        foreach (Resource r in resourceTypeValues) {
            // Outline and main colours and their ranges are copied from the resource display's
            // price material onto a clipping text shader, so labels look the same but clip with
            // the list.
            Material priceMaterial = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(r).priceMaterial;
            mMaterialPriceTagLabel[(int)r] = new Material(Shader.Find("Custom/ClippingMatrixTextShader"));
            mMaterialPriceTagLabel[(int)r].mainTexture = priceMaterial.mainTexture;
            mMaterialPriceTagLabel[(int)r].SetColor("_OutlineColor", priceMaterial.GetColor("_OutlineColor"));
            mMaterialPriceTagLabel[(int)r].SetFloat("_OutlineMin", priceMaterial.GetFloat("_OutlineMin"));
            mMaterialPriceTagLabel[(int)r].SetFloat("_OutlineMax", priceMaterial.GetFloat("_OutlineMax"));
            mMaterialPriceTagLabel[(int)r].SetColor("_MainColor", priceMaterial.GetColor("_MainColor"));
            mMaterialPriceTagLabel[(int)r].SetFloat("_MainMin", priceMaterial.GetFloat("_MainMin"));
            mMaterialPriceTagLabel[(int)r].SetFloat("_MainMax", priceMaterial.GetFloat("_MainMax"));
            SetMaterialClippingValues(mMaterialPriceTagLabel[(int)r], clippingWidth, clippingHeight, clippingOffsetX, clippingOffsetY, fadeModifier);
        }

        // textGrayscaled refers to the same material instance as the crystal price-tag entry, so
        // the two colour changes below apply to both.
        textGrayscaled = mMaterialPriceTagLabel[(int)Resource.ResourceCrystal];
        textGrayscaled.SetColor("_OutlineColor", new Color(1, 1, 1, 1));
        textGrayscaled.SetColor("_MainColor", new Color(0.5f, 0.5f, 0.5f, 1));
    }

    private void SetMaterialClippingValues(Material _material, float clippingWidth, float clippingHeight, 
                                           float clippingOffsetX, float clippingOffsetY, float fadeModifier)
    {
        _material.SetFloat("_ClippingWidth", clippingWidth);
        _material.SetFloat("_ClippingHeight", clippingHeight);
        _material.SetFloat("_ClippingOffsetX", clippingOffsetX);
        _material.SetFloat("_ClippingOffsetY", clippingOffsetY);
        _material.SetFloat("_fadeModifier", fadeModifier);
    }

	/// <summary>
	/// Clears the bounce list and immediately destroys every subcategory and item object, then lays
	/// everything out again. DestroyImmediate removes the old children before AddItems adds their
	/// replacements in the same frame.
	/// </summary>
	public void RenewItems()
	{
        if (mBouncedShopObjects != null)
        {
            mBouncedShopObjects.Clear();
        }

        for (int i = 0; i < mSubcategories.Count; i++)
        {
            HighlightableShopObject shopObject = mSubcategories[i];
            DestroyImmediate(shopObject.gameObject);
        }

        for (int i = 0; i < mShopItems.Count; i++)
		{
			HighlightableShopObject shopObject = mShopItems[i];
			// mShopItems is only filled with ShopHudItem components by AddItems, so this cast
			// yields the item's HUD component.
			ShopHudItem item = shopObject as ShopHudItem;
			item.RemoveDelegateDependencies();
			item.RemoveUnlockedEffect(false);
			DestroyImmediate(shopObject.gameObject);
		}
		AddItems();
	}

    /// <summary>
    /// Lays tiles out top-down from a running margin. With a shop width of 10, offset is 1.5 and
    /// edge is 7.2, so the first subcategory sits at -8.7 and margin moves to -10.2, and a second
    /// at -17.4 takes margin to -18.9.
    /// </summary>
    private void AddItems()
    {
        mItemHeights = new List<float>();

        float offset = GlobalGameObjects.ShopHud.GetShopWidth() * 0.15f;
        float margin = -offset;

        mShopItemShopHudItem = new Dictionary<ShopItem, ShopHudItem>();

        calculatedHeight = 0;
        float height = 0;
        float maxHeight = 0;
        // The edge is 80% of the shop width times 0.9. GetCurrentCategory and GetCurrentShopItem
        // repeat this same formula.
        float itemEdgeLength = 80.0f / 100.0f * GlobalGameObjects.ShopHud.GetShopWidth() * 0.9f;

        mSubcategories = new List<HighlightableShopObject>();
        mItemCategoryToSubcategoy = new Dictionary<ShopItem.ShopItemCategory, SubCategoryShopItem>();

        mShopItems = new List<HighlightableShopObject>();

        foreach (ShopItem.ShopItemCategory subCategory in ShopItemCategoryRelations.GetChildCategorysFor(category))
        {
            GameObject subcategoryGameObject = new GameObject(subCategory.ToString());
            SubCategoryShopItem subCategoryShopItem = subcategoryGameObject.AddComponent<SubCategoryShopItem>();
            subcategoryGameObject.layer = this.gameObject.layer;

            subcategoryGameObject.transform.parent = itemSelectionWrapper.transform;
            subcategoryGameObject.transform.localPosition = new Vector3(0, margin - itemEdgeLength, -0.00001f);
            // Scales the tile so the background sprite's longer side equals the edge length.
            subcategoryGameObject.transform.localScale = Vector3.one * (itemEdgeLength / Mathf.Max(subcategoryBackground.bounds.size.y, subcategoryBackground.bounds.size.x));

			ItemDescription subcategoryItemDescription = subcategoryGameObject.AddComponent<ItemDescription>();
			subcategoryItemDescription.layer = this.gameObject.layer;
			subcategoryItemDescription.headline = GlobalGameObjects.ShopItemHolder.GetCategoryHeadline(subCategory);
			subcategoryItemDescription.description = GlobalGameObjects.ShopItemHolder.GetCategoryContent(subCategory);

			GameObject gameObject = new GameObject("subcategoryBackground");

            subCategoryShopItem.category = subCategory;
            Environments shopItemEnvironment = ShopItemHolder.GetInstance().GetCategoryEnvironment(subCategory);
            Environments currEnv = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;

            // A subcategory is locked when it belongs to a specific environment other than the
            // current one. kUndefined means it is never locked.
            subCategoryShopItem.SetLocked(
                shopItemEnvironment != Environments.kUndefined &&
                shopItemEnvironment != currEnv);

			SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();

			gameObject.transform.parent = subcategoryGameObject.transform;
            gameObject.transform.localScale = Vector3.one;
            gameObject.layer = LayerMask.NameToLayer("UI");

			spriteRenderer.sprite = subcategoryBackground;
			spriteRenderer.sharedMaterial = material;

			Sprite categoryIconSprite = GlobalGameObjects.ShopItemHolder.GetCategoryIcon(subCategory);

			GameObject categoryIconSpriteObject = new GameObject("_iconSprite");
			
			categoryIconSpriteObject.transform.parent = subcategoryGameObject.transform;
            categoryIconSpriteObject.transform.localPosition = new Vector3(0, 0, -0.000001f);
			categoryIconSpriteObject.layer = this.gameObject.layer;
            categoryIconSpriteObject.transform.localScale = Vector3.one;

            // The background is placed a hair deeper in z than the icon and takes the icon's
            // scale.
            gameObject.transform.localPosition = categoryIconSpriteObject.transform.localPosition + Vector3.forward * 0.000001f;
            gameObject.transform.localScale = categoryIconSpriteObject.transform.localScale;

			SpriteRenderer iconRenderer = categoryIconSpriteObject.AddComponent<SpriteRenderer>();
			iconRenderer.sprite = categoryIconSprite;

            // Locked icons get the grayscale material and a colour alpha of 0, while unlocked
            // icons share the normal clipping material.
            if (subCategoryShopItem.IsLocked())
            {
                iconRenderer.material = materialGrayscaled;

                Color col = iconRenderer.color;
                col.a = 0;

                iconRenderer.color = col;
            }
            else
            {
                iconRenderer.sharedMaterial = material;
            }

			if(maxHeight == 0)
				maxHeight = itemEdgeLength;

            mItemHeights.Add(itemEdgeLength);
            margin -= itemEdgeLength + offset;

            mSubcategories.Add(subCategoryShopItem);
            mItemCategoryToSubcategoy.Add(subCategory, subCategoryShopItem);
        }

        // Items begin half an edge plus one offset below the last subcategory slot. For the
        // two-subcategory example, -18.9 - 5.1 = -24.0.
        margin -= itemEdgeLength / 2.0f + offset;
        int i = 0;
        foreach (ShopItem shopItem in CategoryShopItems)
        {
            GameObject gameObject = new GameObject(shopItem.GetType().ToString());

            gameObject.layer = this.gameObject.layer;
            gameObject.transform.parent = itemSelectionWrapper.transform;
            gameObject.transform.localScale = Vector3.one;

            ShopHudItem shopHudItem = gameObject.AddComponent<ShopHudItem>();
			// The index given to Init is the item's position before UpdateItemLayout sorts the
			// array.
			shopHudItem.Init(this, shopItem, material, i);

			ShopItemDescription descriptionHandler = gameObject.AddComponent<ShopItemDescription>();
            descriptionHandler.layer = this.gameObject.layer;
			descriptionHandler.shopItem = shopItem;

            mShopItems.Add(shopHudItem);
            mShopItemShopHudItem.Add(shopItem, shopHudItem);

            height = shopHudItem.GetHeight();

            if (maxHeight == 0)
                maxHeight = height;

            margin -= height + offset;

            mItemHeights.Add(height);
            // Only unlocked items with an unseen unlock get the unlocked effect.
            if (shopItem.hasUnseenUnlock && !shopItem.isLocked)
            {
                shopHudItem.AddUnlockedEffect();
            }

            ++i;
        }

        // UpdateItemLayout then repositions the items in sorted order and rewrites both their
        // heights and calculatedHeight.
        calculatedHeight = Mathf.Abs(margin);
        UpdateItemLayout();
    }

    void Update()
    {
        // Scrolling moves only the wrapper child. The matrix is pushed again only after this
        // object's own transform has changed since the flag was last cleared.
        if (transform.hasChanged)
        {
            // Every clipping material gets the shop HUD's world-to-local matrix, so clipping is
            // evaluated in the shop's space.
            Matrix4x4 worldToClippingSpace = mShopHud.transform.worldToLocalMatrix;

			if (material != null)
            	material.SetMatrix("_Matrix", worldToClippingSpace);

			if (materialGrayscaled != null)
	            materialGrayscaled.SetMatrix("_Matrix", worldToClippingSpace);

			if (mMaterialPriceTagLabel != null)
			{
				for(int i = 0; i < mMaterialPriceTagLabel.Length; i++)
				{
					mMaterialPriceTagLabel[i].SetMatrix("_Matrix", worldToClippingSpace);
				}
			}
            transform.hasChanged = false;
        }
    }

	/// <summary>
	/// Called once the pointer leaves the shop sideways with a buyable item. Returns true when
	/// input has been handed to a new placeable prop, so InputUpdate ends its own input. Returns
	/// false after starting an icon drag that this handler continues to drive.
	/// </summary>
	public bool DragStart(Vector3 screenPosition)
    {
        // A placeable item turns straight into a prop under the pointer. Any other item, or a
        // placeable whose pointer is not past the shop width, becomes a floating icon.
        if (mDraggingShopItem.itemType == ShopItem.ShopItemType.kTypePlaceableItem &&
            screenPosition.x > mShopHud.GetCurrentWidth())
        {
            GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
            
            PlaceablePropInputHandler prop = PlaceablePropInputHandler.CreateObject(
                mDraggingShopItem.poolType,
                mDraggingShopItem.poolVariation,
                null,
                null,
                null,
                mDraggingShopItem,
                false,
                screenPosition);

            mPlacingGameObject = prop.gameObject;

            /* Because mPlacingGameObject is set to NULL when the OnLostSelectedItem is called
             * from the cancel callback we can't set the event handlers for Accept- and CancelButtonClicked
             * to the same as it does not get propagated correctly then (the events are executed but as
             * mPlacingGameObject is already set to NULL OnLostSelectedItem is not called.
             */
            prop.OnAcceptButtonClicked += OnLostSelectedItem;
            prop.OnCancelButtonClicked += () => OnLostSelectedItem(null);

            // Passes the current pointer to the prop so the same finger or mouse keeps moving it.
            GiveInputsToHandler(prop);

            prop.transform.position = prop.GetTargetPosition(screenPosition);

            mShopHud.MoveShopIntoScreen(false);
            GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
            
			return true;
        }
        else
        {
            mDragGameObject = mShopHud.GetDragShopItem(mDraggingShopItem.icon, mDraggingShopItem.overlayImage, mDraggingShopItem.overlayColor);
            mDragGameObject.transform.position = GetReferenceCamera().ScreenToWorldPoint(screenPosition - Vector3.forward);
            
            mDraggingScreenPos = screenPosition;

            // Registering as highlight requester makes objects in the scene light up according to
            // GetHighlightProperties while the icon moves.
            GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
            mShopHud.MoveShopIntoScreen(false);
            GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
            
			GlobalGameObjects.ScreenshotDisplay.DisableButton();
        }
		return false;
    }

	/// <summary>
	/// Clamping the zero vector always lands on the lowest scroll position, the top of the list,
	/// since y 0 lies below it whenever the visible height exceeds the 0.1 border.
	/// </summary>
	public void MoveToTop()
	{
		itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, Vector3.zero);
	}

    /// <summary>
    /// Keeps the drag icon under the pointer and records the position for DragEnd and
    /// GetHighlightProperties.
    /// </summary>
    private void DragUpdate(Vector3 screenPosition)
    {
        mDraggingScreenPos = screenPosition;

        mDragGameObject.transform.position = GetReferenceCamera().ScreenToWorldPoint(screenPosition - Vector3.forward);

        ApplyCameraScrolling(screenPosition, mInitialInputPosition, false, false);
    }

    /// <summary>
    /// Accept and cancel callback for a prop started from the shop. It slides the shop back in and
    /// restarts the discount timer.
    /// </summary>
    void OnLostSelectedItem(InputHandler sender)
    {
        mPlacingGameObject = null;

        mShopHud.MoveShopIntoScreen(true);
        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
    }

    /// <summary>
    /// Ends an icon drag. For non-placeable items it looks for a Highlightable on the highlighted
    /// object whose mask overlaps the item's mask. On a match it activates the item there and
    /// destroys the icon, and otherwise the icon is left at the last drag position and marked with
    /// ItemNotUsed.
    /// </summary>
    private void DragEnd(Vector3 screenPosition)
    {	
		GlobalGameObjects.ScreenshotDisplay.EnableButton();

        mShopHud.MoveShopIntoScreen(true);
        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
        if (mDraggingShopItem.itemType != ShopItem.ShopItemType.kTypePlaceableItem)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("Button");

            InputHandler highlightedObject = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);

            if (highlightedObject != null)
            {
                bool activationMatch = false;

                MonoBehaviour[] monoBehaviours = highlightedObject.GetComponentsInChildren<MonoBehaviour>();
                foreach (MonoBehaviour behaviour in monoBehaviours)
                {
                    Highlightable highlightable = behaviour as Highlightable;

                    if(highlightable != null)
                    {
                        // A bitwise overlap decides a match. For example, a highlight mask of 6
                        // and an item mask of 4 give 4, which is above 0, so the item can act on
                        // that object.
                        activationMatch |= (highlightable.GetHighlightMask() & mDraggingShopItem.GetHighlightBitMask()) > 0;
                        if(activationMatch)
                            break;
                    }
                }

                if (activationMatch)
                {
                    mDraggingShopItem.ActivateItem(highlightedObject);
                    Destroy(mDragGameObject);
                    return;
                }
            }

            mDragGameObject.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(mDraggingScreenPos);
            mDragGameObject.AddComponent<ItemNotUsed>();
        }

        mInputStillClick = false;
    }

    /// <summary>
    /// Stores where and when the input began and picks the drag candidate. The HUD's selected item
    /// takes precedence over the item under the pointer. The item tile and subcategory tile under
    /// the pointer are bounced up.
    /// </summary>
    public void InputBegin(Vector2 screenPosition, int claimedController = -1)
    {
        mInitialInputPosition = screenPosition;
        mLastFramesInputPosition = screenPosition;

        mLastInputBegin = Time.realtimeSinceStartup;

        if (mShopHud.GetSelectedShopItem() != null)
        {
            mDraggingShopItem = mShopHud.GetSelectedShopItem().GetShopItem();
        }
        else {
            mDraggingShopItem = GetCurrentShopItem(mInitialInputPosition);
        }

		mShopHud.chestAnimationController.PlayAnimation("chest_open_scrolling");

		mInputStillClick = true;

        ShopItem shopItem = GetCurrentShopItem(screenPosition);

        if (shopItem != null)
        {
            mShopItemShopHudItem[shopItem].BounceUp();
            mBouncedShopObjects.Add (mShopItemShopHudItem [shopItem]);
        }

        ShopItem.ShopItemCategory category = GetCurrentCategory(screenPosition);

        // GetCurrentCategory returns kNone off the tiles, and kNone is not a key in the map, so
        // nothing bounces then.
        if (mItemCategoryToSubcategoy.ContainsKey(category))
        {
            mItemCategoryToSubcategoy[category].BounceUp();
            mBouncedShopObjects.Add(mItemCategoryToSubcategoy[category]);
        }
    }

    /// <summary>
    /// Without a drag, an input counts as a click only if it moved no more than 20 pixels and ended
    /// before Config.LongPressDuration. Either way it finishes by clearing the drag flag, dropping
    /// the highlight request and bouncing every raised tile down.
    /// </summary>
    public void InputEnded(Vector2 screenPosition, int claimedController = -1)
    {
        if (!mIsDragging)
        {
            if (Vector3.Distance(screenPosition, mInitialInputPosition) > 20)
            {
                mInputStillClick = false;
            }

            if (mInputStillClick && Time.realtimeSinceStartup - mLastInputBegin < Config.LongPressDuration)
            {
                Clicked(screenPosition, claimedController);
            }
        } 
        else
        {
            DragEnd(screenPosition);
        }

        mIsDragging = false;
        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

        foreach (HighlightableShopObject shopObj in mBouncedShopObjects)
        {
            shopObj.BounceDown();
        }

        mBouncedShopObjects.Clear();
    }

    float mYChangePerSecond = 0;
    Dictionary<float, float> mYChangeOverTime;
    /// <summary>
    /// Moves the wrapper by yChange, ignoring changes of 0.001 or less, and clamps only when
    /// dontOvershoot is true. The change actually applied is stored under the current level time
    /// for momentum. A second call with the same timestamp is not recorded.
    /// </summary>
    public void ScrollItemSelection(float yChange, bool dontOvershoot = false)
    {
        float oldPos = itemSelectionWrapper.transform.localPosition.y;

		if (Mathf.Abs (yChange) > 0.001f)
        {
            Vector3 tmpPost = itemSelectionWrapper.transform.localPosition;
            tmpPost.y += yChange;

            if (dontOvershoot)
            {
                tmpPost = ClampItemSelectionPositionInBounds(false, tmpPost);
            }

            itemSelectionWrapper.transform.localPosition = tmpPost;
        }

		if (mYChangeOverTime == null) 
		{
			mYChangeOverTime = new Dictionary<float, float>();
		}
		
		if (!mYChangeOverTime.ContainsKey (Time.timeSinceLevelLoad))
		{
			mYChangeOverTime.Add(Time.timeSinceLevelLoad, itemSelectionWrapper.transform.localPosition.y - oldPos);
		}
    }

    /// <summary>
    /// Scales a pixel delta to world units per axis. With 1000 pixels of screen height and a world
    /// height of 10, a 50-pixel move gives 0.5.
    /// </summary>
    Vector3 ScreenToUIWorldDelta(Vector3 screenDelta)
    {
        Vector3 ret = new Vector3();
        ret.x = ScreenHelper.GetScreenWorldWidth() * (Mathf.Abs(screenDelta.x) / Screen.width) * Mathf.Sign(screenDelta.x);
        ret.y = ScreenHelper.GetScreenWorldHeight() * (Mathf.Abs(screenDelta.y) / Screen.height) * Mathf.Sign(screenDelta.y);

        return ret;
    }

    /// <summary>
    /// Scrolls by the pointer's vertical movement since the last frame unless an icon drag is
    /// running. Moving past the shop's width with an unlocked candidate starts a drag, but an item
    /// that can't be bought is dropped as candidate instead. Returns true only when DragStart
    /// handed the input to a prop.
    /// </summary>
    public bool InputUpdate(Vector3 screenPosition, int claimedController = -1)
    {
		bool endInput = false;

        if (mIsDragging)
        {
            DragUpdate(screenPosition);
        }
        else
        {
            Vector3 change = ScreenToUIWorldDelta(screenPosition - (Vector3)mLastFramesInputPosition);

            ScrollItemSelection(change.y);

            if (mDraggingShopItem != null && screenPosition.x > mShopHud.GetCurrentWidth() && !mDraggingShopItem.IsLocked())
            {
                if (!mDraggingShopItem.CanBeBought())
                {
                    mDraggingShopItem = null;
                    return endInput;
                }

                // No drag starts while another handler holds input exclusively, and the candidate
                // is kept for later frames.
                if (!GlobalGameObjects.InputMaster.HasExclusiveHandler())
                {
                    if (DragStart(screenPosition))
                    {
                        endInput = true;
                        return endInput;
                    }
                    mIsDragging = true;
                }
            }
        }
        mLastFramesInputPosition = screenPosition;

        return endInput;
    }

    /// <summary>
    /// Clamps the index into the array and returns the clamped value. With 5 items, 7 gives 4 and
    /// -2 gives 0. An empty array leaves the selection unchanged and returns 0.
    /// </summary>
    public int SelectShopItem(int index)
    {
        if (CategoryShopItems.Length > 0)
        {
            mCurrentlySelectedShopItem = CategoryShopItems[Mathf.Clamp(index, 0, CategoryShopItems.Length - 1)];
            
            return Mathf.Clamp(index, 0, CategoryShopItems.Length - 1);
        }
        return 0;
    }

	public bool PositionIsShopItem(Vector3 screenPosition)
	{
		return GetCurrentShopItem(screenPosition) != null;
	}

	/// <summary>
	/// Fractions of the shop width. The hit-test methods use these, while AddItems and
	/// UpdateItemLayout repeat the same numbers as literals.
	/// </summary>
	public const float SHOP_ITEM_EDGE_LENGTH = 80.0f / 100.0f;
	public const float SHOP_PRICETAG_HEIGHT = 30.0f / 100.0f;
	public const float SHOP_ITEM_OFFSET = 0.15f;
	
    /// <summary>
    /// Converts the pointer's screen y into a subcategory index using pixels per world unit, k =
    /// shop pixels / world height. With k 100 and width 10, a tile is 720 pixels and a gap 150,
    /// making an 870-pixel slot. The gap below a tile counts as part of that tile.
    /// </summary>
    private ShopItem.ShopItemCategory GetCurrentCategory(Vector3 screenPosition)
    {
        ShopItem.ShopItemCategory[] categories = ShopItemCategoryRelations.GetChildCategorysFor(category);
        if (categories.Length > 0)
        {
            float screenWorldHeight = ScreenHelper.GetScreenWorldHeight();
            float screenSpaceShopHeight = Screen.height - Config.GetAdHeight();

            // The tile edge as AddItems lays it: SHOP_ITEM_EDGE_LENGTH times 0.9.
            float itemSelectionHeight = GlobalGameObjects.ShopHud.GetShopWidth() * SHOP_ITEM_EDGE_LENGTH * 0.9f / screenWorldHeight * screenSpaceShopHeight;
            float shopMargin = GlobalGameObjects.ShopHud.GetShopWidth() *  SHOP_ITEM_OFFSET / screenWorldHeight * screenSpaceShopHeight;
            float shopPos = screenSpaceShopHeight / screenWorldHeight * (this.itemSelectionWrapper.transform.localPosition.y - mHeightOfShownItems);

            // One margin is taken off because the first tile starts one offset below the
            // wrapper's top.
            float local = screenSpaceShopHeight - screenPosition.y + shopPos - shopMargin;

            float shopSubCategoryHeight = itemSelectionHeight + shopMargin;

            // A pointer above the first tile gives a negative value, whose floor is below 0, so
            // kNone is returned.
            int index = Mathf.FloorToInt(local / shopSubCategoryHeight);

            if (index < 0 || index >= categories.Length)
            {
                return ShopItem.ShopItemCategory.kNone;
            }

            return categories[Mathf.Clamp(index, 0, categories.Length - 1)];

        }
        return ShopItem.ShopItemCategory.kNone;
    }

    /// <summary>
    /// Walks mItemHeights in pixels from the wrapper's top. A pointer in a gap or on a subcategory
    /// tile returns null, so a click there falls through to the category handling in Clicked.
    /// </summary>
    private ShopItem GetCurrentShopItem(Vector3 screenPosition)
    {
        if (CategoryShopItems.Length > 0)
        {
            float screenWorldHeight = ScreenHelper.GetScreenWorldHeight();
            float screenSpaceShopHeight = Screen.height - Config.GetAdHeight();

            // Despite the name, this is pixels per world unit: shop pixels divided by the world
            // height.
            float localWorldHeight = screenSpaceShopHeight / screenWorldHeight;

            float shopMargin = GlobalGameObjects.ShopHud.GetShopWidth() *  SHOP_ITEM_OFFSET * localWorldHeight;
            // How far the wrapper sits above the visible top, converted to pixels. At the top
            // scroll limit this is -0.1 world units.
            float shopPos = localWorldHeight * (this.itemSelectionWrapper.transform.localPosition.y - mHeightOfShownItems);

            // The result is the distance in pixels from the wrapper's origin down to the pointer.
            float local = screenSpaceShopHeight - screenPosition.y + shopPos;
            local -= shopMargin;

            for (int i = 0; i < mItemHeights.Count; i++)
            {
                // The items begin half an edge plus one offset below the last subcategory, as
                // AddItems and UpdateItemLayout lay them (also in a category without any).
                if (i == ShopItemCategoryRelations.GetChildCategorysFor(category).Length)
                {
                    local -= (GlobalGameObjects.ShopHud.GetShopWidth() * SHOP_ITEM_EDGE_LENGTH * 0.9f / 2.0f) * localWorldHeight + shopMargin;
                }

                // A negative value at the start of an iteration means the pointer lies in the gap
                // above tile i.
                if (local < 0)
                {
                    return null;
                }

                local -= mItemHeights[i] * localWorldHeight;

                if (local <= 0)
                {
                    // Subcategory tiles come first in mItemHeights, so subtracting their count
                    // gives the CategoryShopItems index. A subcategory hit turns negative and
                    // returns null.
                    i -= ShopItemCategoryRelations.GetChildCategorysFor(category).Length;

                    if (i >= CategoryShopItems.Length || i < 0)
                    {
                        return null;
                    }

                    return CategoryShopItems[i];
                }
                local -= shopMargin;
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Optionally highlights the item for the gamepad, then scrolls so the item comes into view.
    /// The scroll range is spread evenly over all tile indices: with range 20, border 0.1 and 6
    /// tiles the step is 20.1 / 5 = 4.02, so index 4 sits at 16.08 plus the collider height before
    /// clamping.
    /// </summary>
    public void ShowItem(ItemEnum item, bool showHighlight = true, int subcategory = 10000)
    {
        int shopItemIndex = GetShopObjectIndex(item, subcategory);

        // Only shop items can be highlighted; subcategory indices come before them, so the item's
        // own index is the list index less the subcategory count.
        if (showHighlight && shopItemIndex >= GetSubCategoryAmount())
        {
            mShopHud.GetGamePadInputHandler().SetSelectedItem(shopItemIndex - GetSubCategoryAmount());
            mShopHud.GetGamePadInputHandler().RemoveAllHighlights();

            mShopItemShopHudItem[CategoryShopItems[shopItemIndex - GetSubCategoryAmount()]].AddHighlight();
        }

        float stretch = GetHighestScrollPosition() - GetLowestScrollPosition();

        float positionPerItem = (stretch + mMinScrollOffsetBorder) / (GetSubCategoryAmount() + CategoryShopItems.Length - 1);
        float positionOfItem = shopItemIndex * positionPerItem;

        float offsetToShow = GetComponent<Collider>().bounds.size.y;

        Vector3 scrollPos = new Vector3(0, offsetToShow + positionOfItem, 0);

        itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, scrollPos);
    }

    /// <summary>
    /// Returns subcategory when it lies between 0 and the subcategory count. Otherwise it returns
    /// the count plus the item's array index; for example, 3 subcategories and an item at [2] give
    /// 5. The default 10000 skips the first case, and PlaceHolder or an unknown item throws.
    /// </summary>
    public int GetShopObjectIndex(ItemEnum item, int subcategory = 10000)
    {
        for (int i = 0; i < GetSubCategoryAmount(); i++)
        {
            if (i == subcategory) return i;
        }

        if (item != ItemEnum.PlaceHolder)
        {
            for (int i = 0; i < CategoryShopItems.Length; i++)
            {
                if (CategoryShopItems[i].itemIdentifier == item)
                {
                    return GetSubCategoryAmount() + i;
                }
            }
        }
        throw new System.Exception("item is not part of the category");
    }

    /// <summary>
    /// Nothing happens while an exclusive handler holds input or the item can't be bought. A
    /// placeable item becomes a prop, a gamepad click on any other item arms a cursor that
    /// activates it, and a plain click toggles the HUD selection.
    /// </summary>
    public void Clicked(ShopItem item, int claimController = -1)
    {
        if (GlobalGameObjects.InputMaster.HasExclusiveHandler())
        {
            return;
        }

        if (item != null && item.CanBeBought())
        {
            mCurrentlySelectedShopItem = item;
            ShopHudItem shopHudItem = mShopItemShopHudItem[item];

            DarkTonic.MasterAudio.MasterAudio.PlaySound("Button");

            if (mCurrentlySelectedShopItem.itemType == ShopItem.ShopItemType.kTypePlaceableItem)
            {
                PlaceablePropInputHandler handler = PlaceablePropInputHandler.CreateObject(
                    mCurrentlySelectedShopItem.poolType,
                    mCurrentlySelectedShopItem.poolVariation,
                    null,
                    null, null,
                    mCurrentlySelectedShopItem,
                    false,
                    null);

                mPlacingGameObject = handler.gameObject;
                handler.SaveOffset();

                if (claimController >= 0)
                {
                    // With a controller, the prop starts where that pad's cursor was before the
                    // shop opened, and the pad is claimed for the prop.
                    handler.gameObject.transform.position = Helper.GetWorldPositionForScreenPosition(mShopHud.cursorScreenPositionBeforeOpeningShop[claimController]);
                    handler.ClaimControllerInput(claimController);
                    GlobalGameObjects.InputMaster.ClaimInputHandler(handler);

                    var gameObjects = mShopHud.GetComponentInChildren<ShopGamePadInputHandler>();

                    // Accept and cancel have different delegate signatures, so both wrap one
                    // action. It returns the pad's input to the shop's gamepad handler and ignores
                    // the rest of that frame, so the same button press is not read again.
                    var handleShopBehaviour = new Action(() => {
                        mPlacingGameObject = null;
                        handler.GiveInputsToHandler(gameObjects);
                        gameObjects.IgnoreInputForTheRestOfTheFrame();
                        mShopHud.MoveShopIntoScreen(true);
                        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
                    });

                    handler.OnCancelButtonClicked += () => handleShopBehaviour();
                    handler.OnAcceptButtonClicked += (sender) => handleShopBehaviour();

                    GiveInputsToHandler(handler);
                    mShopHud.MoveShopIntoScreen(false);
                    GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
                }
                else {
                    handler.OnAcceptButtonClicked += OnLostSelectedItem;
                    handler.OnCancelButtonClicked += () => OnLostSelectedItem(null);
                    mShopHud.MoveShopIntoScreen(false);
                    GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
                }
            }
            else if (claimController != -1)
            {
                GamePad gamePad = GamePadController.GetGamePad(claimController);
                CursorInputHandler cursorInputHandler = gamePad.GetCursorInputHandler();

                // The cursor carries the item icon and calls ActivateItem on use. Its completion
                // callback restores the cursor position and the shop and gives input back to the
                // shop's gamepad handler.
                cursorInputHandler.SetInteractModule(CursorInteractModule.Create(mCurrentlySelectedShopItem.icon, 
                    mCurrentlySelectedShopItem.ActivateItem, cursorInputHandler , mCurrentlySelectedShopItem, () => {
                        mShopHud.UpdateCursorPosition();
                        mShopHud.MoveShopIntoScreen(true);
                        GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
                        cursorInputHandler.GiveInputsToHandler(mShopHud.gameObject.GetComponentInChildren<ShopGamePadInputHandler>());
                }));

                cursorInputHandler.SetScreenPosition(mShopHud.cursorScreenPositionBeforeOpeningShop[claimController], false);
                GiveInputsToHandler(cursorInputHandler);
                mShopHud.MoveShopIntoScreen(false);
                GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
            }
            else {
                // Clicking the already selected item clears the selection.
                mShopHud.SetSelectedShopItem(mShopHud.GetSelectedShopItem() == shopHudItem ? null : shopHudItem);
            }
        }
    }

    /// <summary>
    /// Tries the item under the pointer first. Only when there is none does a subcategory tile
    /// under the pointer switch the shop to that category.
    /// </summary>
    public void Clicked(Vector3 screenPosition, int claimController = -1)
    {
        if (GlobalGameObjects.InputMaster.HasExclusiveHandler())
        {
            return;
        }

        ShopItem item = GetCurrentShopItem(screenPosition);

        Clicked(item, claimController);

        if (item == null)
        {
            ShopItem.ShopItemCategory category = GetCurrentCategory(screenPosition);

            if (category != ShopItem.ShopItemCategory.kNone)
            {
                GlobalGameObjects.ShopHud.ChangeCategory(category);
                DarkTonic.MasterAudio.MasterAudio.PlaySound("Button");
            }
        }
    }

    /// <summary>
    /// Closes an open description once the long press input ends.
    /// </summary>
    void LongpressGone()
    {
        if (mLongPressedItem != null)
        {
            mLongPressedItem.OnLongPressEnded();
            mLongPressedItem = null;
        }
    }

    /// <summary>
    /// Opens the description of the item or subcategory under the pointer. Only item descriptions
    /// finish the long-press tutorial.
    /// </summary>
    void Longpressed(Vector3 screenPosition)
    {
        ShopItem shopItem = GetCurrentShopItem(screenPosition);

        if (shopItem != null)
        {
            mLongPressedItem = mShopItemShopHudItem[shopItem].gameObject.GetComponent<ItemDescription>();
            
			if (mLongPressedItem != null)
			{
				mLongPressedItem.OnLongPress();
				TutorialSystem.GetInstance().FinishTutorial<TutorialLongpressItem>();
			}
        } 
        else
        {
            ShopItem.ShopItemCategory category = GetCurrentCategory(screenPosition);

			if (mItemCategoryToSubcategoy.ContainsKey(category)) 
			{
				mLongPressedItem = mItemCategoryToSubcategoy[category].GetComponent<ItemDescription>();
	
				if (mLongPressedItem != null)
				{
					mLongPressedItem.OnLongPress();
				}
			}
        }
    }

    #region scrolling

    /// <summary>
    /// Clamps pos, or the wrapper's current position when pos is null, between the scroll limits.
    /// With overdrag each limit widens by the border times the screen's world height; at height 10
    /// the range 9.9 to 15 becomes 8.9 to 16.
    /// </summary>
    protected Vector3 ClampItemSelectionPositionInBounds(bool overdrag, Vector3? pos = null)
    {
        float overdragAmount = mMinScrollOffsetBorder;
		
		Vector3 newPos = Vector3.zero;
		if (pos.HasValue)
		{
			newPos = pos.Value;
		}
		else
		{ 
			newPos = itemSelectionWrapper.transform.localPosition;
		}
		
		float lowestScrollPos = GetLowestScrollPosition();
		float highestScrollPos = GetHighestScrollPosition();

        if (overdrag)
        {
            float screenHeight = ScreenHelper.GetScreenWorldHeight();
            lowestScrollPos -= overdragAmount * screenHeight;
            highestScrollPos += overdragAmount * screenHeight;
        }

        newPos .y = Mathf.Clamp(newPos.y, lowestScrollPos, highestScrollPos);

        return newPos;
    }

    /// <summary>
    /// Never goes below the visible height. A list 5 high on a screen 10 high still gets the range
    /// 9.9 to 10.
    /// </summary>
    float GetHighestScrollPosition()
    {
        return Mathf.Max(calculatedHeight + mMinScrollOffsetBorder, mHeightOfShownItems);
    }

    float GetLowestScrollPosition()
    {
        return mHeightOfShownItems - mMinScrollOffsetBorder;
    }

	/// <summary>
	/// Re-clamps after reactivation, because the layout or screen may have changed while disabled.
	/// Before Init the wrapper getter would throw, hence the guard.
	/// </summary>
	void OnEnable()
	{
        if (mInitialized)
        {
            itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(false, itemSelectionWrapper.transform.localPosition);
        }
	}

	/// <summary>
	/// Runs after input handling. While the user scrolls, it allows overdrag. Without input, it
	/// turns recent scroll deltas into a velocity and lets that decay. In both the no-input and
	/// dragging cases it eases the wrapper back inside the strict limits.
	/// </summary>
	protected override void LateUpdate()
    {
        if (!mInitialized)
        {
            return;
        }

        // add overdrag while user manually scrolls
        if (HasUserInput() && !mIsDragging)
        {
            itemSelectionWrapper.transform.localPosition = ClampItemSelectionPositionInBounds(true);
        } else if (!HasUserInput()) {

			if (mYChangeOverTime != null)
			{
				float averageSpeedDuration = 0.2f;
				// Keeps only deltas from the last 0.2 seconds. Deltas of 0.1, 0.15 and 0.05 give
				// 0.3 / 0.2 = 1.5 units per second.
				mYChangeOverTime = mYChangeOverTime.Where(x => x.Key > Time.timeSinceLevelLoad - averageSpeedDuration).
                    ToDictionary(x => x.Key, x => x.Value);

				if (mYChangeOverTime.Count() > 0)
				{
					float ySum = 0;
					foreach(var item in mYChangeOverTime)
					{
						ySum += item.Value;
					}
					mYChangePerSecond = ySum / averageSpeedDuration;
				}

				// Clearing the history means the velocity is measured once, on the first frame
				// without input, and is not recomputed on later frames.
				mYChangeOverTime.Clear();
			}

			// free scrolling
			if (Mathf.Abs (mYChangePerSecond) > 0.001f)
            {
                Vector3 tmpPost = itemSelectionWrapper.transform.localPosition;
                tmpPost.y += mYChangePerSecond * Time.deltaTime;
                itemSelectionWrapper.transform.localPosition = tmpPost;

                // Decays the velocity by deltaTime times 5 each frame, about 8% per frame at 60
                // frames per second.
                mYChangePerSecond = Mathf.Lerp(mYChangePerSecond, 0, Time.deltaTime * 5);
            }
        }

        Vector3 newPosition = ClampItemSelectionPositionInBounds(false);
        
        if (!HasUserInput() || mIsDragging)
        {
            // Outside the strict limits, the wrapper moves a tenth of a second's worth (deltaTime
            // times 10) toward the limit, and momentum and history are dropped so the list doesn't
            // keep pushing past the edge.
            if (Mathf.Abs(newPosition.y - itemSelectionWrapper.transform.localPosition.y) > 0.001f)
            {
                itemSelectionWrapper.transform.localPosition = Vector3.Lerp(
                    itemSelectionWrapper.transform.localPosition, newPosition, Time.deltaTime * 10);

                mYChangePerSecond = 0;
				mYChangeOverTime = new Dictionary<float, float>();
            }
        }
    }

    #endregion

    /// <summary>
    /// Drag icons convert screen positions through the UI camera.
    /// </summary>
    public override Camera GetReferenceCamera()
    {
        return GlobalGameObjects.UICamera;
    }

	/// <summary>
	/// Input is only claimed while the game is not paused.
	/// </summary>
	public override bool WantsToClaim()
	{
		return !GlobalGameObjects.PauseHandler.IsPaused();
	}

    protected override float GetInputValue(Vector3 screenPosition)
    {
        return 1;
    }

    /// <summary>
    /// Clears gamepad highlights and starts input from the touch with this finger id, if it is
    /// still present. Every module is then told of the touch.
    /// </summary>
    protected override void TouchBegin(int fingerId)
    {
        mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
        IEnumerable<Touch> touches = Input.touches.Where(x => x.fingerId == fingerId);
        if (touches.Any ())
        {
            Touch tmpTouch = touches.ToArray() [0];
            InputBegin(tmpTouch.position);
        }

        foreach (IInputModule inputModule in mInputModules)
        {
            inputModule.TouchBegin(fingerId);
        }
    }

    protected override void MouseBegin(int mouseBtn)
    {
        InputBegin(Input.mousePosition);
        mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
        foreach (IInputModule inputModule in mInputModules)
        {
            inputModule.MouseBegin(mouseBtn);
        }
    }

    /// <summary>
    /// Applies the same 20-pixel click threshold as InputEnded. When InputUpdate reports a hand-off
    /// to a prop, this handler releases the finger, but modules still receive the update.
    /// </summary>
    protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        if (Vector3.Distance(touch.position, mInitialInputPosition) > 20)
        {
            mInputStillClick = false;
        }

		if (InputUpdate(touch.position))
		{
            ReleaseTouchInput(fingerId);
		}

        foreach (IInputModule inputModule in mInputModules)
        {
            inputModule.TouchUpdate(fingerId, movement, touch);
        }
    }

    public bool IsItemClicked()
    {
        return mInputStillClick;
    }

    /// <summary>
    /// The mouse counterpart of TouchUpdate, using the current mouse position.
    /// </summary>
    protected override void MouseUpdate(int btnId, Vector3 movement)
    {
        if (Vector3.Distance(Input.mousePosition, mInitialInputPosition) > 20)
        {
            mInputStillClick = false;
        }

        if (InputUpdate(Input.mousePosition))
		{
            ReleaseMouseInput(btnId);
		}

        foreach (IInputModule inputModule in mInputModules)
        {
            inputModule.MouseUpdate(btnId, movement);
        }
    }

	/// <summary>
	/// Each module learns whether an earlier module consumed the end. Once one returns true, every
	/// later module is passed true.
	/// </summary>
	protected override void TouchEnded(int fingerId, Touch t) 
	{
        InputEnded(t.position);

        bool anotherHandlerConsumed = false;
        foreach (IInputModule inputModule in mInputModules)
        {
            anotherHandlerConsumed |= inputModule.TouchEnded(fingerId, t, anotherHandlerConsumed);
        }
	}

	protected override void MouseEnded(int mouseBtn) 
	{
        InputEnded(Input.mousePosition);

        bool anotherHandlerConsumed = false;
        foreach (IInputModule inputModule in mInputModules)
        {
            anotherHandlerConsumed |= inputModule.MouseEnded(mouseBtn, anotherHandlerConsumed);
        }
	}

    /// <summary>
    /// The first module that returns true stops the rest from receiving the event.
    /// </summary>
    protected override void GamePadBegin(int index)
    {
        base.GamePadBegin(index);

        foreach (IInputModule inputModule in mInputModules)
        {
            if (inputModule.GamePadBegin(index))
            {
                break;
            }
        }
    }

    /// <summary>
    /// The A button acts as a pointer at the gamepad's highlighted screen position: press begins,
    /// hold updates, release ends. On release over an item, a quick tap on a buyable item gives the
    /// pad to its cursor. Anything else, including a subcategory, returns the pad to the shop's
    /// gamepad handler before InputEnded fires the click.
    /// </summary>
    protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
    {
        base.GamePadUpdate(gamePad, movement);

        foreach (IInputModule inputModule in mInputModules)
        {
            if (inputModule.GamePadUpdate(gamePad, movement))
            {
                break;
            }
        }

        // Modules still receive the update when the shop is off screen, but A-button handling
        // stops there.
        if (!mShopHud.IsShopOnScreen()) return;

        if (gamePad.GetButtonDown(GamePadButton.kButtonA))
        {
            InputBegin(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
        }

        if (gamePad.GetButton(GamePadButton.kButtonA))
        {
            InputUpdate(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
        }

        if (gamePad.GetButtonUp(GamePadButton.kButtonA))
        {

            if (GetCurrentCategory(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition()) == ShopItem.ShopItemCategory.kNone)
            {
                ShopItem clickedItem = GetCurrentShopItem(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition());
                if (Time.realtimeSinceStartup - mLastInputBegin < Config.LongPressDuration && clickedItem != null && clickedItem.CanBeBought())
                {
                    gamePad.GetCursorInputHandler().ClaimControllerInput(gamePad.GetIndex());
                    mShopHud.ResetCursorPositions();
                }
                else
                {
                    GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
                }
            }
            else
            {
                GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
            }
            InputEnded(GlobalGameObjects.ShopHud.GetGamePadInputHandler().GetHighlightedScreenPosition(), gamePad.GetIndex());
        }
    }

    protected override void GamePadEnd(int index)
    {
        bool anotherHandlerConsumed = false;
        foreach (IInputModule inputModule in mInputModules)
        {
            anotherHandlerConsumed |= inputModule.GamePadEnd(index, anotherHandlerConsumed);
        }
    }

	/// <summary>
	/// Claims the handler with the input master, then passes on whichever mouse button, touch and
	/// gamepad this handler currently holds. The touch is matched by finger id among the current
	/// touches.
	/// </summary>
	private void ClaimHandler(InputHandler handler)
	{
		GlobalGameObjects.InputMaster.ClaimInputHandler(handler);

		int index;
		index = this.GetClaimedMouseIndex();
		if (index >= 0)
		{
			handler.ClaimMouseInput(index);
		}

		index = this.GetClaimedTouchIndex();
		if (index >= 0)
		{
			foreach(Touch t in Input.touches)
			{
				if (t.fingerId == index)
				{
					handler.ClaimTouch(t);
					break;
				}
			}
		}

		index = this.GetClaimedGamepadIndex();
		if (index >= 0)
		{
			handler.ClaimControllerInput(index);
		}
	}

    /// <summary>
    /// Adding a module that is already registered has no effect.
    /// </summary>
    public void AddInputModule(IInputModule module)
    {
        if (mInputModules.Contains(module))
        {
            return;
        }

        mInputModules.Add(module);
    }

    public void RemoveInputModule(IInputModule module)
    {
        mInputModules.Remove(module);
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect dispatch.
    /// </summary>
    public List<IInputModule> GetModules()
    {
        return mInputModules;
    }

    /// <summary>
    /// Removes the unlocked effect from every HUD item built by AddItems.
    /// </summary>
    public void BecameInactive()
    {
        if (mShopItemShopHudItem != null)
        {
            foreach (ShopHudItem hudItem in mShopItemShopHudItem.Values)
            {
                hudItem.RemoveUnlockedEffect(true);
            }
        }
    }

    /// <summary>
    /// Repositions items in sorted order below the subcategory block, using the same margins as
    /// AddItems. It then rewrites their heights in mItemHeights and refreshes calculatedHeight.
    /// Every item must already be in mShopItemShopHudItem, so AddItems has to run first.
    /// </summary>
    public void UpdateItemLayout()
    {
        float itemEdgeLength = 80.0f / 100.0f * GlobalGameObjects.ShopHud.GetShopWidth() * 0.9f;
        float offset = GlobalGameObjects.ShopHud.GetShopWidth() * 0.15f;
        float margin = -offset;

        margin -= ShopItemCategoryRelations.GetChildCategorysFor(category).Length * (itemEdgeLength + offset);

        margin -= itemEdgeLength / 2.0f + offset;

        float height = itemEdgeLength;

        int heightIndex = ShopItemCategoryRelations.GetChildCategorysFor(category).Length;

        ShopItem[] sortedShopItems = CategoryShopItems;

        SortShopItems(ref sortedShopItems);

        foreach (ShopItem shopItem in sortedShopItems)
        {
            ShopHudItem shopHudItem = mShopItemShopHudItem[shopItem];
            Transform shopHudTransform = shopHudItem.transform;

            shopHudTransform.transform.parent = itemSelectionWrapper.transform;
            // The y offset uses half of 0.8 times the shop width. For width 10 and margin -24, the
            // first item goes to -28.
            shopHudTransform.localPosition = new Vector3(
                0, 
                margin - SHOP_ITEM_EDGE_LENGTH * mShopHud.GetShopWidth() / 2.0f, 
                -0.000001f);

            height = shopHudItem.GetHeight();
            margin -= height + offset;

            // Heights follow the sorted order from the subcategory count onward, which keeps hit
            // testing aligned with the new positions.
            mItemHeights[heightIndex] = height;

            heightIndex++;
        }

        calculatedHeight = Mathf.Abs(margin);
    }

    /// <summary>
    /// Writes unlocked items first and locked items after, each group ordered by ShopItem's default
    /// comparison, back into the given array. For example, [A locked, B, C locked] becomes [B, A,
    /// C] when A sorts before C. Here that array is CategoryShopItems itself.
    /// </summary>
    private void SortShopItems(ref ShopItem[] shopItems)
    {
        // first half set: not grayed out shop items
        List<ShopItem> openShopItems = new List<ShopItem>();
        // second half set: grayed out shop items
        List<ShopItem> closedShopItems = new List<ShopItem>();

        for (int i = 0; i < shopItems.Length; i++)
        {
            if (shopItems[i].isLocked)
            {
                closedShopItems.Add(shopItems[i]);
            }
            else
            {
                openShopItems.Add(shopItems[i]);
            }
        }

        openShopItems.Sort();
        closedShopItems.Sort();

        int v;
        for (v = 0; v < openShopItems.Count; v++)
        {
            shopItems[v] = openShopItems[v];
        }

        for (v = openShopItems.Count; v < closedShopItems.Count + openShopItems.Count; v++)
        {
            shopItems[v] = closedShopItems[v - openShopItems.Count];
        }
    }

    /// <summary>
    /// Used while an icon is dragged. It asks for highlights on objects matching the dragged item's
    /// mask, near the last drag position.
    /// </summary>
    public HighlightProperties GetHighlightProperties()
    {
        int mask = mDraggingShopItem.GetHighlightBitMask();
        return new HighlightProperties(gameObject, mask, mDraggingScreenPos, true);
    }

	public Material GetPriceTagMaterial(Resource r)
	{
		return mMaterialPriceTagLabel [(int)r];
	}

	public ShopHudItem GetShopHudItemForShopItem(ShopItem si){
		return mShopItemShopHudItem[si];
	}

    /// <summary>
    /// Recomputed from the category relations on each call rather than read from mSubcategories.
    /// </summary>
    public int GetSubCategoryAmount()
    {
        return ShopItemCategoryRelations.GetChildCategorysFor(category).Length;
    }

    /// <summary>
    /// An index out of range returns null rather than throwing.
    /// </summary>
    public HighlightableShopObject GetSubCategory(int index)
    {
        if (index < 0 || index >= mSubcategories.Count)
        {
            return null;
        }
        return mSubcategories[index];
    }

    /// <summary>
    /// A long press counts only over an item tile or a subcategory slot.
    /// </summary>
    public bool IsValidLongpressLocation(Vector3 screenPosition)
    {
        return (GetCurrentShopItem(screenPosition) != null || 
                GetCurrentCategory(screenPosition) != ShopItem.ShopItemCategory.kNone);
    }

    /// <summary>
    /// Uses the modules' default comparison. The resulting order decides which module handles
    /// gamepad events first.
    /// </summary>
    public void SortModules()
    {
        mInputModules.Sort();
    }

    /// <summary>
    /// Either a drag icon or a placing prop counts. A destroyed icon compares equal to null under
    /// Unity's object comparison.
    /// </summary>
    public bool GetIsPlacingProp()
    {
        return mDragGameObject != null || mPlacingGameObject != null;
    }

    public GameObject GetPlacedProp()
    {
        return (mPlacingGameObject != null) ? mPlacingGameObject : mDragGameObject;
    }

    public void SetPlacingGameObject(GameObject go)
    {
        mPlacingGameObject = go;
    }
}
