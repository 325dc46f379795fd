/*
 * Builds and refreshes one shop tile for a ShopItem: a tilted container holding a counter-rotated
 * item sprite, an optional overlay, two stacked StretchBox backgrounds and a lock icon, plus a
 * separate price tag with one or two currency rows. Init builds everything and subscribes to the
 * item's unlock, use, charge and price events and to discount changes. Each of these leads to
 * UpdateItemDisplay, which destroys the built objects, unsubscribes, calls Init again and asks the
 * input handler to lay the items out anew. Update creates a radial cooldown overlay the first time
 * it is needed and shows it only while the item is in cooldown.
 */
using System;
using UnityEngine;
using System.Linq;

public class ShopHudItem : HighlightableShopObject {
    private const float PRICE_MAX_HEIGHT_PERCENTAGE = 0.85f;
    /// <summary>
    /// Fraction of GetShopWidth() used as the side of the square icon tile; the icon, both
    /// backgrounds, the price tag offset, the cooldown overlay and GetAbsoluteSize are all derived
    /// from 0.8 × shop width.
    /// </summary>
    private const float RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE = 0.8f;

    private static ShopHudItem sDescriptionInstance;

    private ItemSelectionInputHandler mItemSelectionInputHandler;

    private ShopHud mShopHud;
    private ShopItem mShopItem;

    private Material mCooldownMaterial;

    /// <summary>
    /// Kept so UpdateItemDisplay can call Init again with the same index; its parity chooses the
    /// tilt direction in GetRotationForPricetag.
    /// </summary>
    private int mItemIndex;

    /// <summary>
    /// Rotated root holding the counter-rotator with the icon, both background boxes, the lock icon
    /// and the new-item marker; destroying it removes all of them at once.
    /// </summary>
    private GameObject mShopIconContainer;

    /// <summary>
    /// Parented to this transform, not to the rotated icon container, so it has to be destroyed on
    /// its own; Init leaves it unassigned when the item is locked or has no positive price.
    /// </summary>
    private GameObject mPriceTagContainer;

    private StretchBox mItemBackgroundStretchBox;
    private Material mItemDescriptionBackgroundMaterial;

    // "new item" icon
    private GameObject mRecentlyUnlockedEffect;

    /// <summary>
    /// Starts at the background box height and grows by the price tag's share in each Init;
    /// GetHeight returns it.
    /// </summary>
    private float mObjectHeight;

    /// <summary>
    /// Created on the first frame the item is in cooldown and reused afterwards; Update then only
    /// switches it on or off.
    /// </summary>
    private CooldownMeshGenerator mCooldownMeshGenerator;

    /// <summary>
    /// Builds the whole tile and subscribes to change events. It also runs again from
    /// UpdateItemDisplay, which must first unsubscribe and destroy the old objects, because Init
    /// neither checks for existing objects nor removes earlier subscriptions. The tilt is computed
    /// first because both the icon's counter-rotation and the price tag rotation are derived from
    /// it.
    /// </summary>
    public void Init(ItemSelectionInputHandler itemSelectionInputHandler, ShopItem currentItem, Material cooldownMaterial, int itemIndex) {
        Quaternion rotation = GetRotationForPricetag(itemIndex);
        mItemSelectionInputHandler = itemSelectionInputHandler;
        mShopHud = GlobalGameObjects.ShopHud;
        mShopItem = currentItem;
        mItemIndex = itemIndex;
        mCooldownMaterial = cooldownMaterial;

        // Every one of these events rebuilds the tile from scratch through UpdateItemDisplay.
        mShopItem.OnItemUnlocked += UpdateItemDisplay;
        mShopItem.OnItemUsed += UpdateItemDisplay;
        mShopItem.OnChargesAdded += UpdateItemDisplay;
        mShopItem.OnPriceChanged += UpdateItemDisplay;

        GlobalGameObjects.DiscountManager.OnDiscountChanged += OnDiscountChanged;

        Material spriteMaterial = mItemSelectionInputHandler.material;
        Color colorModifierForBackground = mShopItem.backgroundColor;
        // Greyscaled items get the greyscale sprite material and a slightly dimmed background tint
        // in place of the item's background color.
        if (mShopItem.ShowGreyscaledInShop()) {
            spriteMaterial = mItemSelectionInputHandler.materialGrayscaled;

            // this is just a mod for a good looking greyed out item
            colorModifierForBackground = new Color(0.9f, 0.9f, 0.9f, 1);
        }

        mShopIconContainer = new GameObject("shopIconContainer");
        mShopIconContainer.transform.parent = this.transform;
        mShopIconContainer.transform.localPosition = Vector3.zero;
        mShopIconContainer.transform.localScale = Vector3.one;

        // THIS IS THE MOST RETARDED COUNTER ROTATION EVER... QUATENIONS ARE STOOPID
        GameObject counterRotator = new GameObject("counterRotator");
        counterRotator.transform.parent = mShopIconContainer.transform;
        counterRotator.transform.localScale = Vector3.one;
        counterRotator.transform.localPosition = Vector3.zero;
        // Inverts the container's tilt so the icon sprite stays upright. With an even index the
        // tilt is z = 4 and this gives 356, i.e. −4; with an odd index eulerAngles reports z =
        // 356, so this gives 4. The x and y terms become 360, which equals 0.
        counterRotator.transform.localRotation = Quaternion.Euler(360 - rotation.eulerAngles.x, 360 - rotation.eulerAngles.y, 360 - rotation.eulerAngles.z);

        GameObject itemIcon = new GameObject("_iconSprite");
        itemIcon.transform.parent = counterRotator.transform;
        itemIcon.layer = this.gameObject.layer;
        // Scales the sprite so its longer side becomes 0.8 × 0.75 = 0.6 of the shop width.
        // Example: shop width 2 and a 1 × 0.5 sprite give 0.8 × 2 / 1 × 0.75 = 1.2, so the 1-unit
        // side renders 1.2 units long.
        itemIcon.transform.localScale = Vector3.one * (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / Mathf.Max(currentItem.icon.bounds.size.y, currentItem.icon.bounds.size.x)) * 0.75f;
        itemIcon.transform.localRotation = Quaternion.identity;

        SpriteRenderer itemIconRenderer = itemIcon.AddComponent<SpriteRenderer>();
        itemIconRenderer.sprite = currentItem.icon;
        itemIconRenderer.material = spriteMaterial;
        // For greyscaled items the icon is made fully transparent, so only the tinted background
        // stays visible; the overlay below gets the same treatment.
        if (currentItem.ShowGreyscaledInShop()) {
            Color color = itemIconRenderer.color;
            color.a = 0;
            itemIconRenderer.color = color;
        }

        // Tiny z offsets give the icon, the overlay and the background layers distinct depths
        // instead of one shared plane.
        itemIcon.transform.localPosition = new Vector3(0, 0, -0.000001f);

        if (currentItem.hasOverlay) {
            GameObject itemIconOverlay = new GameObject("_iconSpriteOverlay");
            itemIconOverlay.transform.parent = itemIcon.transform;
            itemIconOverlay.transform.localPosition = new Vector3(0, 0, -0.000002f);
            itemIconOverlay.layer = this.gameObject.layer;
            itemIconOverlay.transform.localScale = Vector3.one;
            itemIconOverlay.transform.localRotation = Quaternion.identity;

            SpriteRenderer itemIconOverlayRenderer = itemIconOverlay.AddComponent<SpriteRenderer>();
            itemIconOverlayRenderer.sprite = currentItem.overlayImage;
            itemIconOverlayRenderer.sharedMaterial = spriteMaterial;
            itemIconOverlayRenderer.color = currentItem.overlayColor;
            if (currentItem.ShowGreyscaledInShop()) {
                Color color = itemIconOverlayRenderer.color;
                color.a = 0;
                itemIconOverlayRenderer.color = color;
            }
        }

        // Outer background: a square StretchBox whose side is the tile size, always drawn with the
        // regular sprite material whatever the item state.
        mItemBackgroundStretchBox = new StretchBox(
            (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()),
            (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()),
            0.0735f,
            itemSelectionInputHandler.iconBackground,
            mItemSelectionInputHandler.material,
            false);

        mItemBackgroundStretchBox.gameObject.layer = LayerMask.NameToLayer("UI");
        mItemBackgroundStretchBox.gameObject.transform.parent = mShopIconContainer.transform;
        // Shifted left and down by half the tile side, with a small positive z, opposite to the
        // icon's negative offset.
        mItemBackgroundStretchBox.gameObject.transform.localPosition = new Vector3(-(RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2f), -(RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2f), 0.000001f);
        mItemBackgroundStretchBox.gameObject.transform.localScale = Vector3.one;

        // Inner background of the same size using the small background sprite; it carries the
        // item's background tint and is nested under the outer box so both move together.
        StretchBox sb = new StretchBox(
            (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()),
            (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()),
            0.0735f,
            itemSelectionInputHandler.iconBackgroundSmall,
            mItemSelectionInputHandler.material,
            false);

        sb.SetColor(colorModifierForBackground);
        sb.gameObject.layer = mItemBackgroundStretchBox.gameObject.layer;
        sb.gameObject.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
        sb.gameObject.transform.localPosition = new Vector3(0, 0, -0.0000001f);
        sb.gameObject.transform.localScale = Vector3.one;

        // Base tile height; the price tag's share is added further down.
        mObjectHeight = mItemBackgroundStretchBox.height;

        // Locked items get a lock sprite at the inner box's height, scaled by the chest's x scale,
        // the same scale source the price tags use.
        if (currentItem.isLocked) {
            GameObject lockIcon = new GameObject("_lockIcon");
            lockIcon.transform.parent = mItemBackgroundStretchBox.gameObject.transform;
            lockIcon.layer = this.gameObject.layer;
            lockIcon.transform.localScale = Vector3.one * mShopHud.GetChest().transform.localScale.x;
            lockIcon.transform.localPosition = new Vector3(0, sb.height, -0.0001f);
            SpriteRenderer lockIconRenderer = lockIcon.AddComponent<SpriteRenderer>();
            lockIconRenderer.sprite = mShopHud.lockedIcon;
            lockIconRenderer.material = itemSelectionInputHandler.material;
        }

        // Only currencies with a positive amount count, and how many remain picks the price tag
        // layout, so a free item shows no tag.
        ShopItem.CurrencyPrices[] prices = currentItem.itemPrice.Where(x => x.amount > 0).ToArray();
        // Price tags hang from this transform rather than the tilted container, so this inverse
        // rotation tilts them opposite to the icon: −4 degrees when the icon leans +4.
        Quaternion priceTagRotation = Quaternion.Euler(360 - rotation.eulerAngles.x, 360 - rotation.eulerAngles.y, 360 - rotation.eulerAngles.z);

        // The tilt is applied only after all children exist; the counter-rotator above cancels it
        // for the icon sprite alone.
        mShopIconContainer.gameObject.transform.localRotation = rotation;

        int numberOfCurrencies = prices.Length;
        // Items that are locked, or locked by the environment, never get a price tag and only
        // reserve a small fixed height in the else branch.
        if (!currentItem.isLocked && !currentItem.IsLockedByEnvironment()) {
            switch (numberOfCurrencies) {
                case 1:
                    ShopItem.CurrencyPrices currencyPrice = prices[0];
                    Vector3 priceScale = GlobalGameObjects.ShopHud.GetChest().transform.localScale;
                    Material textMaterial = mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(currencyPrice.resource);
                    CCFont textFont = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(currencyPrice.resource).priceFont;
                    Sprite priceBackground = mShopHud.priceTagBackgroundBoxSmall;
                    Sprite priceForeground = mShopHud.priceTagBackgroundBoxSmallForeground;
                    // The tag adds 90% of its chest-scaled background height. Example: chest scale
                    // y 1.5 and a background 0.4 high add 1.5 × 0.4 × 0.9 = 0.54.
                    mObjectHeight += priceScale.y * priceBackground.bounds.size.y * 0.9f;
                    mPriceTagContainer = CreatePriceTagSingle(currencyPrice, priceScale, priceTagRotation, this.transform, spriteMaterial, textMaterial, textFont, priceBackground, priceForeground);
                    break;
                case 2:
                    Vector3 priceTagScale = GlobalGameObjects.ShopHud.GetChest().transform.localScale;
                    Material textMaterialUpper = mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(prices[0].resource);
                    Material textMaterialLower = mShopItem.ShowGreyscaledInShop() ? mItemSelectionInputHandler.textGrayscaled : mItemSelectionInputHandler.GetPriceTagMaterial(prices[1].resource);
                    CCFont textFontUpper = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[0].resource).priceFont;
                    CCFont textFontLower = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(prices[1].resource).priceFont;
                    Sprite background = mShopHud.priceTagBackgroundBoxBig;
                    Sprite foregroundTop = mShopHud.priceTagBackgroundBoxBigForegroundUpper;
                    Sprite foregroundBottom = mShopHud.priceTagBackgroundBoxBigForegroundLower;
                    // Two currencies use the taller double background, counted the same way at 90%
                    // of its chest-scaled height.
                    mObjectHeight += priceTagScale.y * background.bounds.size.y * 0.9f;
                    // The upper material and font go into the parameters named lower; inside, row
                    // 0 (prices[0]) reads exactly those parameters, so each row gets its own
                    // currency's material and font.
                    mPriceTagContainer = CreatePriceTagDouble(prices, priceTagScale, priceTagRotation, this.transform, spriteMaterial, textMaterialUpper, textMaterialLower, textFontUpper, textFontLower, background, foregroundTop, foregroundBottom);
                    break;
                case 0:
                    break;
                default:
                    // Three or more positive prices stop Init with an exception after the icon
                    // part has already been built.
                    throw new InvalidOperationException("can not handle " + numberOfCurrencies + " price tags");
            }
        } else {
            // Locked tiles add 40% of the chest-scaled small tag height in place of a full tag.
            mObjectHeight += mShopHud.priceTagBackgroundBoxSmall.bounds.size.y * GlobalGameObjects.ShopHud.GetChest().transform.localScale.y * 0.4f;
        }
    }

    /// <summary>
    /// Builds a two-row price tag: one shared background, a tinted foreground per row and, for each
    /// currency, a carrier holding a text label and a resource icon. Each row is fitted into 75% ×
    /// 35% of the background. Row 0 sits above the center with text left and icon right; row 1 sits
    /// below, mirrored. Rotation and scale are applied to the container only at the end, after all
    /// measuring.
    /// </summary>
    public static GameObject CreatePriceTagDouble(ShopItem.CurrencyPrices[] costs, Vector3 scale, Quaternion rotation, Transform root, Material spriteMaterial, Material lowerTextMaterial, Material upperTextMaterial, CCFont lowerTextFont, CCFont upperTextFont, Sprite background, Sprite foregroundTop, Sprite foregroundBottom) {
        Vector2 backgroundDimensions = background.bounds.size;

        GameObject priceTagContainer = new GameObject("priceTagContainer");
        priceTagContainer.transform.parent = root;
        // Puts the tag below the icon square: half the tile side down, plus 7% of the background
        // height.
        priceTagContainer.transform.localPosition = new Vector3(0, -(RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2.0f) - (backgroundDimensions.y * 0.07f), -0.000005f);

        GameObject priceTagBackground = new GameObject("priceBackground");
        SpriteRenderer priceTagBackgroundRenderer = priceTagBackground.AddComponent<SpriteRenderer>();
        priceTagBackgroundRenderer.sprite = background;
        priceTagBackgroundRenderer.sharedMaterial = spriteMaterial;
        priceTagBackgroundRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
        priceTagBackgroundRenderer.gameObject.transform.parent = priceTagContainer.transform;
        priceTagBackgroundRenderer.gameObject.transform.localPosition = Vector3.zero;
        priceTagBackground.transform.localScale = Vector3.one;

        int i = 0;

        GameObject priceWrapper = new GameObject("priceWrapper");
        priceWrapper.transform.parent = priceTagContainer.transform;
        priceWrapper.transform.localScale = Vector3.one;
        priceWrapper.transform.localPosition = Vector3.zero + Vector3.forward * -0.00001f;

        // i counts rows. Even rows go up and odd rows go down, so Init's two prices form an upper
        // and a lower row.
        foreach (ShopItem.CurrencyPrices currencyPrice in costs) {
            int amount = currencyPrice.amount;
            Resource type = currencyPrice.resource;

            Sprite icon = GlobalGameObjects.ResourceManager.GetShopResourceIcon(type);

            // Space each row may fill: 75% of the background width and 35% of its height, in the
            // same units as backgroundDimensions.
            Vector2 contentSpace = new Vector2(backgroundDimensions.x * 0.75f, backgroundDimensions.y * 0.35f);

            GameObject priceTagForeground = new GameObject("priceTagForeground");
            SpriteRenderer priceTagForegroundRenderer = priceTagForeground.AddComponent<SpriteRenderer>();
            // Row 0 takes the top foreground piece and later rows the bottom one, each tinted with
            // its resource's popup color.
            priceTagForegroundRenderer.sprite = (i == 0) ? foregroundTop : foregroundBottom;
            priceTagForegroundRenderer.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(type).popupColor;
            priceTagForegroundRenderer.sharedMaterial = spriteMaterial;
            priceTagForeground.layer = LayerMask.NameToLayer("UI");
            priceTagForeground.transform.parent = priceTagBackground.transform;
            priceTagForeground.transform.localPosition = Vector3.forward * -0.00001f;
            priceTagForeground.transform.localScale = Vector3.one;

            GameObject carrier = new GameObject("priceCarrier");
            carrier.transform.parent = priceWrapper.transform;
            carrier.transform.localScale = Vector3.one;

            // Row 0 gets the first material and font arguments, later rows the second.
            GameObject label = CreateTextLabel(amount, type, (i == 0) ? lowerTextMaterial : upperTextMaterial);
            label.transform.parent = carrier.transform;
            label.transform.localScale = Vector3.one;

            CCText labelText = label.GetComponent<CCText>();
            labelText.WordWrap = false;
            labelText.mesh.RecalculateBounds();
            labelText.Font = (i == 0) ? lowerTextFont : upperTextFont;

            // This first measurement is replaced after the label is rescaled below.
            Vector3 textDimensions = labelText.GetComponent<Renderer>().bounds.size;
            labelText.transform.localScale = Vector3.one;

            GameObject iconHolder = new GameObject("_" + type.ToString() + "_icon");
            iconHolder.transform.parent = carrier.transform;
            iconHolder.transform.localScale = Vector3.one;
            iconHolder.layer = LayerMask.NameToLayer("UI");
            SpriteRenderer iconRenderer = iconHolder.AddComponent<SpriteRenderer>();
            iconRenderer.sharedMaterial = spriteMaterial;
            iconRenderer.sprite = icon;

            Vector2 iconDimensions = iconRenderer.bounds.size;
            // Scales the label so its text height equals the icon height. Example: an icon 0.5
            // high and text 0.25 high give a label scale of 2.
            float iconScale = iconDimensions.y / labelText.GetComponent<Renderer>().bounds.size.y;
            label.transform.localScale = Vector3.one * iconScale;

            labelText.mesh.RecalculateBounds();
            textDimensions = labelText.GetComponent<Renderer>().bounds.size;

            // Converts the measured world width into the label's local units, so the text box is
            // exactly as wide as its unwrapped text.
            float textScale = Helper.GetGlobalScaleForTransform(labelText.transform).x;
            labelText.Width = textDimensions.x / textScale;

            float combinedSize = textDimensions.x - iconDimensions.x;

            // Largest uniform scale that fits the row into contentSpace: text height against row
            // height, and text plus icon width against row width. Example: space 0.9 × 0.3, text
            // 1.0 × 0.2 and an icon 0.5 wide give min(1.5, 0.6) = 0.6.
            float carrierScale = Mathf.Min(contentSpace.y / textDimensions.y,
                contentSpace.x / (textDimensions.x + iconDimensions.x));
            carrier.transform.localScale = Vector3.one * carrierScale;

            // The icon position is divided by carrierScale because its bounds are read after the
            // carrier is scaled. The text was measured before scaling, so it is used as is.
            iconHolder.transform.localPosition = new Vector3(((i % 2 == 0) ? 1 : -1) * (iconRenderer.bounds.size.x / 2.0f) / carrierScale, 0f, 0f);
            labelText.transform.localPosition = new Vector3(((i % 2 == 0) ? -1 : 1) * (textDimensions.x / 2.0f), 0f, -0.001f);

            float carrierScaleGlobal = Helper.GetGlobalScaleForTransform(carrier.transform).x;

            // Centers the text-and-icon pair by shifting the carrier half of (text width − icon
            // width): even rows move right and up a quarter of the background height, odd rows
            // left and down by the same amounts. Only the horizontal shift is multiplied by the
            // carrier's global scale.
            carrier.transform.localPosition = (Vector3.right * combinedSize / 2.0f * carrierScaleGlobal * ((i % 2 == 0) ? 1 : -1)) + (Vector3.up * backgroundDimensions.y / 4.0f * ((i % 2 == 0) ? 1 : -1)) + Vector3.back * 0.0001f;
            i++;
        }

        // Rotation and scale come last, once every child has been measured and placed.
        priceTagContainer.transform.localRotation = rotation;
        priceTagContainer.transform.localScale = scale;
        return priceTagContainer;
    }

    public float GetHeight() {
        return mObjectHeight;
    }

    /// <summary>
    /// Creates a UI-layer CCText showing the amount, white and anchored at its center, with the
    /// small bitmap font as a default that both price tag builders replace. Its mesh bounds are
    /// recalculated so callers can measure it right away.
    /// </summary>
    static GameObject CreateTextLabel(int amount, Resource resource, Material textMaterial) {
        GameObject label = new GameObject("_" + resource.ToString() + "_label");
        label.layer = LayerMask.NameToLayer("UI");
        CCText labelText = label.AddComponent<CCText>();
        labelText.Text = amount.ToString();
        labelText.Alignment = CCText.AlignmentMode.Justify;
        labelText.GetComponent<Renderer>().sharedMaterial = textMaterial;
        labelText.Font = BitmapManager.smallFont;
        labelText.Color = Color.white;
        labelText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        labelText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        labelText.mesh.RecalculateBounds();
        return label;
    }

    /// <summary>
    /// Builds a single-currency tag: a background scaled by size, a tinted foreground, and a
    /// carrier with the text label left of the resource icon, fitted into 60% of the background and
    /// centered. Unlike the double tag, size goes on the background only, the container keeps scale
    /// 1, and the carrier's children are placed in world space.
    /// </summary>
    public static GameObject CreatePriceTagSingle(ShopItem.CurrencyPrices currencyPrice, Vector3 size, Quaternion rotation, Transform root, Material spriteMaterial, Material textMaterial, CCFont textFont, Sprite background, Sprite foreground) {
        int amount = currencyPrice.amount;
        Resource type = currencyPrice.resource;
        Sprite icon = GlobalGameObjects.ResourceManager.GetShopResourceIcon(type);

        GameObject priceTagContainer = new GameObject("priceTagContainer");
        priceTagContainer.transform.parent = root;
        priceTagContainer.transform.localScale = Vector3.one;

        GameObject itemPriceBackground = new GameObject("ItemPriceBackground");

        SpriteRenderer itemPriceBackgroundRenderer = itemPriceBackground.AddComponent<SpriteRenderer>();
        itemPriceBackgroundRenderer.sprite = background;
        itemPriceBackgroundRenderer.sharedMaterial = spriteMaterial;
        itemPriceBackground.gameObject.layer = LayerMask.NameToLayer("UI");
        itemPriceBackground.gameObject.transform.parent = priceTagContainer.transform;
        itemPriceBackground.gameObject.transform.localPosition = Vector3.zero;
        itemPriceBackground.gameObject.transform.localScale = size;

        // Measured after the size scale; each axis is floored at 0.1, so the fitting below never
        // starts from a zero-sized background.
        Vector2 itemPriceBackgroundDimensions = new Vector2(Mathf.Max(0.1f, itemPriceBackgroundRenderer.bounds.size.x), Mathf.Max(0.1f, itemPriceBackgroundRenderer.bounds.size.y));

        GameObject itemPriceBackgroundSmall = new GameObject("ItemPriceBackgroundSmall");
        SpriteRenderer itemPriceBackgroundSmallRenderer = itemPriceBackgroundSmall.AddComponent<SpriteRenderer>();
        itemPriceBackgroundSmallRenderer.sprite = foreground;
        itemPriceBackgroundSmallRenderer.material = spriteMaterial;
        itemPriceBackgroundSmall.gameObject.layer = LayerMask.NameToLayer("UI");
        itemPriceBackgroundSmall.gameObject.transform.parent = itemPriceBackground.gameObject.transform;
        itemPriceBackgroundSmall.gameObject.transform.localPosition = Vector3.forward * -0.00001f;
        itemPriceBackgroundSmallRenderer.color = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(type).popupColor;
        itemPriceBackgroundSmall.gameObject.transform.localScale = Vector3.one;

        GameObject itemPriceCarrier = new GameObject("priceCarrier");
        itemPriceCarrier.transform.parent = priceTagContainer.transform;
        itemPriceCarrier.transform.localScale = Vector3.one;

        // Drops the tag below the icon square by half the tile side plus half the measured
        // background height, multiplied again by size.y.
        priceTagContainer.transform.localPosition = new Vector3(0, -(RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth() / 2.0f) - (itemPriceBackgroundDimensions.y * 0.5f * size.y), -0.000005f);

        GameObject label = CreateTextLabel(amount, type, textMaterial);
        label.transform.parent = itemPriceCarrier.transform;
        label.transform.localScale = Vector3.one;
        CCText labelText = label.GetComponent<CCText>();
        labelText.Font = textFont;
        labelText.WordWrap = false;
        labelText.mesh.RecalculateBounds();

        // Together the label and icon may fill 60% of the background on each axis.
        Vector2 contentSpace = new Vector2(itemPriceBackgroundDimensions.x * 0.6f, itemPriceBackgroundDimensions.y * 0.6f);

        GameObject iconHolder = new GameObject("_" + type.ToString() + "_icon");
        iconHolder.transform.parent = itemPriceCarrier.transform;
        iconHolder.layer = LayerMask.NameToLayer("UI");
        iconHolder.transform.localScale = Vector3.one;
        SpriteRenderer iconRenderer = iconHolder.AddComponent<SpriteRenderer>();
        iconRenderer.material = spriteMaterial;
        iconRenderer.sprite = icon;

        Vector2 iconDimensions = iconRenderer.bounds.size;
        // Matches the text height to the icon height, as in the double tag.
        float iconScale = iconDimensions.y / labelText.GetComponent<Renderer>().bounds.size.y;
        label.transform.localScale = Vector3.one * iconScale;

        labelText.mesh.RecalculateBounds();
        float textScale = Helper.GetGlobalScaleForTransform(labelText.transform).x;
        // The width is taken 1% larger than measured and converted into the label's local units
        // for the text box.
        Vector2 textDimensions = labelText.GetComponent<Renderer>().bounds.size * 1.01f;
        labelText.Width = textDimensions.x / textScale;

        // Here the height fit uses the icon height, not the text height. Example: space 0.6 × 0.3,
        // an icon 0.5 × 0.5 and text 1.0 wide give min(0.3 / 0.5, 0.6 / 1.5) = min(0.6, 0.4) =
        // 0.4.
        float carrierScale = Mathf.Min(contentSpace.y / iconDimensions.y, contentSpace.x / (textDimensions.x + iconDimensions.x));

        // A NaN scale is logged with its inputs and replaced by 0, which collapses the carrier's
        // contents instead of writing NaN into the transform.
        if (float.IsNaN(carrierScale)) {
            Debug.Log(string.Format("carrierScale was NaN... contentSpace.y {0} | textDimensions.y {1} | contentSpace.x {2} | textDimensions.x {3} | iconDimensions.x {4}", contentSpace.y, textDimensions.y, contentSpace.x, textDimensions.x, iconDimensions.x));
            carrierScale = 0;
        }

        itemPriceCarrier.transform.localScale = Vector3.one * carrierScale;

        // Icon size after the carrier scale; the text width is read again from its bounds below
        // for the same reason.
        iconDimensions *= carrierScale;

        float textDimensionsX = labelText.GetComponent<Renderer>().bounds.size.x;
        
        // A NaN width falls back to 0.1, so the positions below stay finite.
        textDimensionsX = float.IsNaN(textDimensionsX) ? 0.1f : textDimensionsX;

        // Set in world space around the carrier's current position: the icon to its right and the
        // label to its left, the two meeting at the carrier origin.
        iconHolder.transform.position = itemPriceCarrier.transform.position + new Vector3(iconDimensions.x / 2.0f, 0f, -0.0001f);
        labelText.transform.position = itemPriceCarrier.transform.position + new Vector3(-textDimensionsX / 2.0f, 0f, -0.0001f);

        float combinedSize = textDimensionsX - iconDimensions.x;
        // Shifts the pair by half of (text width − icon width) to center it. Example: text 0.4 and
        // icon 0.2 span −0.4 to 0.2 around the origin, so a shift of 0.1 centers them.
        itemPriceCarrier.transform.localPosition = (Vector3.right * combinedSize / 2.0f) + (Vector3.back * 0.00001f);
        priceTagContainer.transform.localRotation = rotation;

        return priceTagContainer;
    }

    private Quaternion GetRotationForPricetag(int counter) {
        // Alternates the tilt by index parity: even indices lean +4 degrees about z, odd indices
        // −4.
        return Quaternion.Euler(0, 0, 4 * ((counter % 2 == 0) ? 1 : -1));
    }

    /// <summary>
    /// Leaves the item and discount events when the tile is destroyed.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        RemoveDelegateDependencies();
    }

    /// <summary>
    /// Unsubscribes from the item's four events and, while a DiscountManager still exists, from
    /// discount changes; it does nothing when mShopItem was never set.
    /// </summary>
    public void RemoveDelegateDependencies() {
        if (mShopItem != null) {
            mShopItem.OnItemUnlocked -= UpdateItemDisplay;
            mShopItem.OnItemUsed -= UpdateItemDisplay;
            mShopItem.OnChargesAdded -= UpdateItemDisplay;
            mShopItem.OnPriceChanged -= UpdateItemDisplay;

            DiscountManager discountManager = GlobalGameObjects.DiscountManager;
            if (discountManager != null) {
                discountManager.OnDiscountChanged -= OnDiscountChanged;
            }
        }
    }

    protected override void Update() {
        base.Update();
        // Builds the cooldown overlay on the first frame the item is in cooldown; afterwards it is
        // only updated or switched off.
        if (mShopItem.IsInCooldown()) {
            if (mCooldownMeshGenerator == null) {
                GameObject cooldownMesh = new GameObject("_CooldownMesh");
                cooldownMesh.transform.parent = this.transform;
                // Places the overlay toward the tile's top-left corner, 45% of the tile side left
                // and up, divided by this transform's scale so the offset is in local units.
                cooldownMesh.transform.localPosition = new Vector3(-(RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()) / this.transform.localScale.x * 0.45f, (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()) / this.transform.localScale.y * 0.45f, -0.00015f);
                
                cooldownMesh.layer = this.gameObject.layer;
                // Scales so the cooldown sprite's half-width equals 15% of the shop width, so the
                // sprite spans 30% of it. Example: width 2 and extents.x 0.5 give a scale of 0.6.
                cooldownMesh.transform.localScale = Vector3.one * ((mShopHud.GetShopWidth() * 0.15f) / mShopHud.cooldownSprite.bounds.extents.x);

                GameObject meshBackground = new GameObject("meshBackground");
                meshBackground.transform.parent = cooldownMesh.transform;
                SpriteRenderer meshBackgroundRenderer = meshBackground.AddComponent<SpriteRenderer>();
                meshBackgroundRenderer.sprite = mShopHud.cooldownBackground;
                meshBackgroundRenderer.sharedMaterial = mCooldownMaterial;

                meshBackground.transform.localPosition = new Vector3(0, 0, 0.00005f);
                meshBackground.transform.localScale = Vector3.one;
                meshBackground.layer = this.gameObject.layer;

                mCooldownMeshGenerator = cooldownMesh.AddComponent<CooldownMeshGenerator>();
                mCooldownMeshGenerator.sprite = mShopHud.cooldownSprite;
                mCooldownMeshGenerator.radius = mShopHud.cooldownSprite.bounds.extents.x;
                mCooldownMeshGenerator.Init(null);
                mCooldownMeshGenerator.GetComponent<Renderer>().sharedMaterial = mCooldownMaterial;
            }
            mCooldownMeshGenerator.gameObject.SetActive(true);
            // Redraws the mesh every frame from the item's current cooldown progress.
            mCooldownMeshGenerator.UpdateMesh(mShopItem.GetCooldownProgress(), 1f);
        } else if (mCooldownMeshGenerator != null) {
            mCooldownMeshGenerator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds only when the discount concerns this tile's item; the flag itself is not used.
    /// </summary>
    void OnDiscountChanged(bool active) {
        if (GlobalGameObjects.DiscountManager.currentDiscountItem == GetShopItem()) {
            UpdateItemDisplay();
        }
    }

    /// <summary>
    /// Tears the tile down and builds it again. The four item events and the discount event are
    /// removed before Init adds them back, so each rebuild leaves exactly one subscription of each.
    /// Destroy takes effect at the end of the frame, so old and new objects exist side by side
    /// until then.
    /// </summary>
    private void UpdateItemDisplay() {
        if (mShopIconContainer != null) {
            Destroy(mShopIconContainer);
            this.mShopIconContainer = null;
        }

        if (this.mPriceTagContainer != null) {
            Destroy(this.mPriceTagContainer);
            this.mPriceTagContainer = null;
        }

        mShopItem.OnItemUnlocked -= UpdateItemDisplay;
        mShopItem.OnItemUsed -= UpdateItemDisplay;
        mShopItem.OnChargesAdded -= UpdateItemDisplay;
        mShopItem.OnPriceChanged -= UpdateItemDisplay;
        
        GlobalGameObjects.DiscountManager.OnDiscountChanged -= OnDiscountChanged;

        // The marker is removed without marking the item seen, so hasUnseenUnlock survives and the
        // marker can be added again after Init.
        if (mRecentlyUnlockedEffect != null) {
            RemoveUnlockedEffect();
        }

        Init(this.mItemSelectionInputHandler, this.mShopItem, this.mCooldownMaterial, this.mItemIndex);

        // Restores the new-item marker while the unlock is still unseen and the item is unlocked.
        if (mShopItem.hasUnseenUnlock && !mShopItem.isLocked) {
            AddUnlockedEffect();
        }

        // mObjectHeight was just recomputed and may differ, so the handler lays the items out
        // again.
        this.mItemSelectionInputHandler.UpdateItemLayout();
    }

    public void OnLongPress() {

    }

    private Camera GetCamera() {
        return GlobalGameObjects.UICamera;
    }

    /// <summary>
    /// Removes the new-item marker if one exists. The item's unseen flag is cleared only when
    /// itemSeen is true, but the parent ShopChestController is told either way. DestroyImmediate
    /// removes the marker at once rather than at frame end.
    /// </summary>
    public void RemoveUnlockedEffect(bool itemSeen = false) {
        if (mRecentlyUnlockedEffect != null) {
            if (itemSeen && mShopItem.hasUnseenUnlock) {
                mShopItem.hasUnseenUnlock = false;
            }

            this.GetComponentInParent<ShopChestController>().OnUnlockedItemSeen(mShopItem);
            DestroyImmediate(mRecentlyUnlockedEffect);
        }
    }

    /// <summary>
    /// Creates the new-item marker inside the icon container, so it tilts with the icon, and
    /// reports the unlock to the parent ShopChestController.
    /// </summary>
    public void AddUnlockedEffect() {
        mRecentlyUnlockedEffect = new GameObject("recentlyUnlocked");
        mRecentlyUnlockedEffect.transform.parent = mItemBackgroundStretchBox.gameObject.transform.parent;
        mRecentlyUnlockedEffect.layer = LayerMask.NameToLayer("UI");
        // Places the marker half the box width left of the center and 45% of the box height above
        // it, with a small negative z.
        mRecentlyUnlockedEffect.transform.localPosition = new Vector3(-mItemBackgroundStretchBox.width * 0.5f, mItemBackgroundStretchBox.height * 0.45f, -0.0001f);
        SpriteRenderer recentlyUnlockedRenderer = mRecentlyUnlockedEffect.AddComponent<SpriteRenderer>();
        recentlyUnlockedRenderer.sprite = GlobalGameObjects.ShopHud.shopItemUnlockIcon;
        recentlyUnlockedRenderer.sharedMaterial = mItemSelectionInputHandler.material;
        // Scales the marker to fit into half the box on its tighter axis. Example: a 1.6 square
        // box and a 0.8 × 0.4 sprite give min(4, 2) × 0.5 = 1, so the sprite shows 0.8 wide, half
        // the box.
        mRecentlyUnlockedEffect.transform.localScale = Vector3.one * (Mathf.Min(mItemBackgroundStretchBox.height / recentlyUnlockedRenderer.sprite.bounds.size.y, mItemBackgroundStretchBox.width / recentlyUnlockedRenderer.sprite.bounds.size.x) * 0.5f);

        this.GetComponentInParent<ShopChestController>().OnItemUnlocked(mShopItem);
    }

    public ShopItem GetShopItem() {
        return mShopItem;
    }

    /// <summary>
    /// Reports only the square icon tile, side 0.8 × shop width, with zero depth; the price tag is
    /// not included.
    /// </summary>
    public override Vector3 GetAbsoluteSize() {
        return new Vector3((RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()), (RESOURCE_ICON_MAX_HEIGHT_PERCENTAGE * GlobalGameObjects.ShopHud.GetShopWidth()), 0);
    }
}
