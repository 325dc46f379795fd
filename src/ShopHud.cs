/*
 * Builds and runs a slide-in shop panel anchored at the lower-left screen corner. Awake creates
 * the chest, the category tabs, one item-selection handler per category and the gamepad handler,
 * all hung under an item root that rides on the chest's back band. OpenShop and CloseShop toggle
 * shopVisible, while MoveShopIntoScreen slides the whole HUD off and back using a request counter;
 * the two states are kept apart and read together by IsShopOnScreen. The current category lives in
 * mLastCategoryIndex, which keys the handler dictionary and decides which discount badges are
 * shown. Discount badges are plain objects whose animations run as coroutines on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using galrerel;
using UnityEngine;

/// <summary>
/// Registered with InputMaster as a back-button receiver only while the shop is open, and
/// unregistered on close.
/// </summary>
public class ShopHud : MonoBehaviour, IBackButtonReceiver, INullableUnityObject
{
    private const float SHOP_SLIDE_DURATION = 0.125f;
    /// <summary>
    /// Negative one marks the width as not yet measured; GetShopWidth fills it from the chest
    /// controller on first use and keeps it.
    /// </summary>
    private float mShopWidth = -1f;
    /// <summary>
    /// Open state of the shop, independent of whether the HUD is currently slid off-screen
    /// (mMovedOutOfScreen).
    /// </summary>
    public bool shopVisible = false;
    protected Camera mUICamera;
    protected Mesh mMesh;
    public Material material;
    public Material lockedMaterial;
    public Material desaturatedMaterial;
    public Sprite cooldownSprite;
    public Sprite cooldownBackground;
    public delegate void ShopOpenStateChangedCallback();
    public ShopOpenStateChangedCallback shopOpenStateChangedCallback = null;
    public ShopOpenStateChangedCallback shopMoved = null;
    private GameObject mChestCarrier;
    private ShopChestController mChestController;
    /// <summary>
    /// Cursor positions keyed by gamepad index, captured when the shop opens and cleared again in
    /// CloseShop.
    /// </summary>
    public Dictionary<int, Vector3> cursorScreenPositionBeforeOpeningShop;
    /// <summary>
    /// Every badge created by CreateDiscountIcon lands here; OnDiscountChanged(false) disposes and
    /// empties it.
    /// </summary>
    private List<DiscountCarrier> mDiscountCarrier = new List<DiscountCarrier>();
    /// <summary>
    /// Created lazily by GetItemRoot; UpdateItemLocation rewrites its position and scale while the
    /// chest animates.
    /// </summary>
    private Transform mItemRootTransform = null;
    private GameObject mItemSelectionParent = null;
    private GameObject mCategorySelectionParent;
    public Material shopDescriptionMaterial;
    public delegate void CategoryChangedCallback();
    public CategoryChangedCallback onCategoryChanged = null;
    public ChestAnimationController chestAnimationController;
    public Sprite itemDescriptionBackground;
    public Sprite itemDescriptionSpeachBubble;
    /// <summary>
    /// Running slide coroutine, kept so MoveShopIntoScreen can stop it before starting one in the
    /// other direction.
    /// </summary>
    private IEnumerator mMoveCoroutine = null;
    private ShopHudItem mSelectedShopHudItem = null;
    public Vector3 shopPosition = Vector3.zero;
    public Material materialChestUnlockedItems;
    public CCFont fontChestUnlockedItems;
    public Sprite unlockedIndicatorCategory;
    private bool mMovedOutOfScreen = false;
    /// <summary>
    /// Number of outstanding move-out requests; MoveShopIntoScreen adds one per out request,
    /// removes one per in request and never lets it drop below zero.
    /// </summary>
    private int mMoveShopOutRequestAmount = 0;
    public Sprite shopItemUnlockIcon;
    public Sprite shopItemDiscountIconForeground;
    public Sprite shopItemDiscountIconBackground;
    public ItemDescriptionManager shopItemDescriptionmanager;
    /// <summary>
    /// Frame on which the shop last opened; OnBackButtonPressed ignores a press handled in that
    /// same frame.
    /// </summary>
    private long mShopOpenFrame = 0;
    private bool mShopIsMoving = false;
    private Transform mBeamPosition = null;
    public GameObject chestPrefab;
    private GameObject mChest;
    public Sprite categoryBackgroundBig;
    public Sprite categoryBackgroundBigForeground;
    public Sprite categoryBackgroundSmall;
    public Sprite iconBackground;
    public Sprite iconBackgroundSmall;
    private CategorySelectionInputHandler mCategorySelectionInputHandler;
    /// <summary>
    /// Keyed by the integer value of each ShopItemCategory except kNone.
    /// </summary>
    private Dictionary<int, ItemSelectionInputHandler> mItemSelectionInputHandlers;
    public Sprite priceTagBackgroundBoxBig;
    public Sprite priceTagBackgroundBoxBigForegroundUpper;
    public Sprite priceTagBackgroundBoxBigForegroundLower;
    public Sprite priceTagBackgroundBoxSmall;
    public Sprite priceTagBackgroundBoxSmallForeground;
    public Sprite subcategoryBackground;
    public Sprite lockedIcon;
    protected GameObject mGamePadControlGameObject = null;
    protected ShopGamePadInputHandler mShopGamePadInputHandler = null;
    /// <summary>
    /// Minus one means no category has been shown yet; OpenShop uses that to run first-open setup.
    /// </summary>
    private int mLastCategoryIndex = -1;

    public void Awake()
    {
        // Cached once here; the rest of the class mostly reads GlobalGameObjects.UICamera
        // directly.
        this.mUICamera = GlobalGameObjects.UICamera;

        this.mMesh = new Mesh();

        // Starts on-screen at the lower-left corner; UpdateShopPosition at the end applies the
        // same rule again.
        this.transform.position = ScreenHelper.GetScreenLowerLeftCorner(true);

        // chest
        this.InitializeChest();

        // Must follow InitializeChest, because GetItemRoot and GetShopWidth both read the chest
        // and its controller.
        this.InitializeCategorySelection();
        this.InitializeGamePadControls();

        // StartCoroutine runs the coroutine synchronously up to its first yield, so the item
        // selection parent and the handler dictionary already exist when PositionElements runs
        // next; only the handlers' Init waits for the save game to finish loading.
        this.StartCoroutine(this.InitializeItemSelection());

        this.PositionElements();

        // Filled per gamepad by UpdateCursorPosition when the shop opens.
        this.cursorScreenPositionBeforeOpeningShop = new Dictionary<int, Vector3>();

        this.shopItemDescriptionmanager = this.gameObject.AddComponent<ItemDescriptionManager>();

        // These subscriptions are removed again in OnDestroy.
        Config.OnAdsDisabled += this.UpdateShopPosition;
        Config.OnAdsEnabled += this.UpdateShopPosition;
        // Environment unlock events are only forwarded to the chest controller.
        GlobalGameObjects.EnvironmentsManager.OnEnvironmentUnlocked += OnEnvironmentUnlocked;

        GlobalGameObjects.DiscountManager.OnDiscountChanged += this.OnDiscountChanged;

        this.mMovedOutOfScreen = false;

        // Snaps the HUD to the corner and places the category parent for the current ad setting.
        this.UpdateShopPosition();
    }

    private void OnDestroy()
    {
        Config.OnAdsDisabled -= this.UpdateShopPosition;
        Config.OnAdsEnabled -= this.UpdateShopPosition;
        // The global managers are only unsubscribed from when their references are not null at
        // teardown.
        if (GlobalGameObjects.EnvironmentsManager != null)
            GlobalGameObjects.EnvironmentsManager.OnEnvironmentUnlocked -= OnEnvironmentUnlocked;
        if (GlobalGameObjects.DiscountManager != null)
            GlobalGameObjects.DiscountManager.OnDiscountChanged -= this.OnDiscountChanged;
    }

    /// <summary>
    /// Lazy cache: the first call asks the chest controller for its item-area width, later calls
    /// return the stored value. If the controller itself returned -1 the measurement would simply
    /// be retried on every call.
    /// </summary>
    public float GetShopWidth()
    {
        if(this.mShopWidth == -1f) {
            this.mShopWidth = this.mChestController.GetWidthOfItemArea();
        }

        return this.mShopWidth;
    }

    public bool IsShopOnScreen()
    {
        // True only while the shop is open and not slid off-screen; a shop that is open but pushed
        // aside counts as off-screen.
        return (this.shopVisible && !this.mMovedOutOfScreen);
    }

    public bool IsShopMovedOutOfScreen()
    {
        return this.mMovedOutOfScreen;
    }

    private Vector3 FindInitialCursorPosition(GamePad gp)
    {
        // A pad claimed by a popup keeps its cursor position in the popup handler, so that stored
        // value is preferred over the pad's own position.
        var inputHandlerClaimee = gp.GetClaimee();

        // Default is the screen centre; with integer division a 1921x1081 screen gives (960, 540).
        var initialScreenPos = new Vector3(Screen.width / 2, Screen.height / 2);

        if (inputHandlerClaimee != null && inputHandlerClaimee is PopupInputhandler) {
            var popupInputHandler = inputHandlerClaimee as PopupInputhandler;

            if (popupInputHandler.cursorScreenPositions.ContainsKey(gp.GetIndex())) {
                initialScreenPos = (Vector3) popupInputHandler.cursorScreenPositions[gp.GetIndex()];
            }
        }
        else {
            // Unclaimed pads, or pads claimed by something other than a popup, use their current
            // cursor position.
            initialScreenPos = gp.GetCursorScreenPosition(true);
        }

        // Just to be safe :)
        if (initialScreenPos.x < 0 || initialScreenPos.x > Screen.width || initialScreenPos.y < 0 || initialScreenPos.y > Screen.height) {
            // Any position outside the screen rectangle, on either axis, falls back to the centre.
            initialScreenPos = new Vector3(Screen.width / 2, Screen.height / 2);
        }

        return initialScreenPos;
    }

    /// <summary>
    /// Only gamepad index 0 is visited. Its position is stored (replacing any earlier entry for
    /// that pad) and its cursor is then hidden while the shop is open.
    /// </summary>
    public void UpdateCursorPosition()
    {
        for (var gpIndex = 0; gpIndex < 1; gpIndex++) {
            var gp = GamePadController.GetGamePad(gpIndex);

            if (this.cursorScreenPositionBeforeOpeningShop.ContainsKey(gp.GetIndex())) {
                this.cursorScreenPositionBeforeOpeningShop[gp.GetIndex()] = FindInitialCursorPosition(gp);
            }
            else {
                this.cursorScreenPositionBeforeOpeningShop.Add(gp.GetIndex(), FindInitialCursorPosition(gp));
            }

            gp.GetCursorInputHandler().SetIsVisible(false, true);
        }
    }

    /// <summary>
    /// HighlightItem runs before the early return, so items can still be focused when the shop is
    /// already open or slid away; in those cases nothing else happens.
    /// </summary>
    public void OpenShop(List<ItemEnum> items = null)
    {
        HighlightItem(items);
        if (this.mMovedOutOfScreen || this.shopVisible)
        {
            return;
        }

        // Colliders may have been disabled by a previous slide-out, so they are switched back on
        // before input can reach them.
        this.EnableInputColliders();

        this.UpdateCursorPosition();

        // First open: every handler is initialised and the sheep item category is selected. If
        // HighlightItem above already changed category, mLastCategoryIndex is no longer negative
        // and this block is skipped.
        if (this.mLastCategoryIndex < 0) {
            foreach (KeyValuePair<int,ItemSelectionInputHandler> kvp in this.mItemSelectionInputHandlers) {
                kvp.Value.Init ();
            }
            this.ChangeCategory(ShopItem.ShopItemCategory.kSheepItem);
        }

        this.shopVisible = true;

        if(this.shopOpenStateChangedCallback != null)
            this.shopOpenStateChangedCallback();

        // Runs for one second, keeping the item root aligned with the chest band while the open
        // animation plays.
        StartCoroutine(UpdateItemLocation());
        // Re-evaluates badge visibility now that shopVisible is true, which for example hides the
        // chest badge.
        this.HandleDiscountAnimation();

        GlobalGameObjects.PauseButtonController.DisablePauseButton();
        GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

        this.mShopOpenFrame = Time.frameCount;

        MasterAudio.PlaySound("ShopItemOpen");
    }

    public ShopHudItem GetSelectedShopItem()
    {
        return this.mSelectedShopHudItem;
    }
    /// <summary>
    /// Selecting an item slides the shop out (MoveShopIntoScreen(false)) and deselecting slides it
    /// back in, so each selection adds one move-out request and each deselection removes it again.
    /// Replacing A with B first releases A's request and then adds B's, leaving the counter
    /// balanced.
    /// </summary>
    public void SetSelectedShopItem(ShopHudItem shopItem)
    {
        if (this.mSelectedShopHudItem != null)
        {
            this.mSelectedShopHudItem.RemoveHighlight();
            MoveShopIntoScreen(true);
            GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
        }

        this.mSelectedShopHudItem = shopItem;

        if (this.mSelectedShopHudItem != null)
        {
            this.mSelectedShopHudItem.AddHighlight();
            MoveShopIntoScreen(false);
            GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
            MessageSystem.ShowMessage<SelectedShopItemMessage>(Language.Get(shopItem.GetShopItem().displayName), shopItem.GetShopItem().icon, true);
            // While an item is selected, input is routed exclusively to the InputHandler on the
            // main camera; passing null later releases that.
            GlobalGameObjects.InputMaster.SetExclusiveHandler(Camera.main.GetComponent<InputHandler>());
        }
        else {
            GlobalGameObjects.InputMaster.SetExclusiveHandler(null);
        }
    }

    /// <summary>
    /// Builds a drag visual for a HUD item; a null item yields null instead of an empty object.
    /// </summary>
    public GameObject GetDragShopItem(ShopHudItem item)
    {
        if (item == null)
        {
            return null;
        }
        return this.GetDragShopItem(item.GetShopItem());
    }
    public GameObject GetDragShopItem(ShopItem item)
    {
        if (item == null)
        {
            return null;
        }
        return this.GetDragShopItem(item.icon, item.overlayImage, item.overlayColor);
    }
    
    /// <summary>
    /// Returns a new object parented to this HUD at one-third scale on the HUD's layer, with the
    /// icon on the root and an optional overlay child pushed 0.2 units toward the camera
    /// (Vector3.back / 5). Nothing here keeps a reference, so the caller is responsible for
    /// destroying it.
    /// </summary>
    public GameObject GetDragShopItem(Sprite icon, Sprite overlay = null, Color? overlayColor = default(Color?))
    {
        GameObject rtn = new GameObject("_ItemDrag");
        rtn.transform.parent = this.transform;
        rtn.transform.localScale = Vector3.one / 3;
        rtn.layer = this.gameObject.layer;

        SpriteRenderer iconRenderer = rtn.AddComponent<SpriteRenderer>();

        GameObject overlaySpriteObject = new GameObject("_ItemDragOverlay");
        overlaySpriteObject.transform.parent = rtn.transform;
        overlaySpriteObject.transform.localScale = Vector3.one;
        overlaySpriteObject.transform.localPosition = Vector3.back / 5f;
        overlaySpriteObject.layer = this.gameObject.layer;

        SpriteRenderer overlayRenderer = overlaySpriteObject.AddComponent<SpriteRenderer>();

        rtn.SetActive(true);

        iconRenderer.sprite = icon;

        if (overlay != null)
        {
            overlaySpriteObject.SetActive(true);

            overlayRenderer.sprite = overlay;
            // A missing overlay colour draws the overlay untinted (white).
            overlayRenderer.color = overlayColor.HasValue ? overlayColor.Value : Color.white;
        }
        else
        {
            overlaySpriteObject.SetActive(false);
        }
        return rtn;
    }
    /// <summary>
    /// Right edge of the shop in world units, measured from the screen's lower-left corner and
    /// clamped to zero or more. With a category collider it adds the full collider width to its
    /// centre, half a width beyond its right edge; the fallback collider uses its exact right edge.
    /// Example: centre 2, width 1, corner at -3 gives 6 with the category collider and 5.5 with the
    /// fallback.
    /// </summary>
    public float GetShopExtentX()
    {
        Collider incentiveButton = this.mCategorySelectionParent.GetComponentInChildren<Collider>();
        if (incentiveButton == null)
        {
            incentiveButton = this.GetComponentInChildren<Collider>();
            return Mathf.Clamp(incentiveButton.bounds.center.x + incentiveButton.bounds.size.x/2 - ScreenHelper.GetScreenLowerLeftCorner(true).x, 0f, float.MaxValue);
        }
        return Mathf.Clamp(incentiveButton.bounds.center.x + incentiveButton.bounds.size.x - ScreenHelper.GetScreenLowerLeftCorner(true).x, 0f, float.MaxValue);
    }
    public int GetAmountOfUnseenItems()
    {
        return this.mChestController.GetAmountOfUnseenItems();
    }

    /// <summary>
    /// Closing is a no-op when the shop is not open, so repeated calls are harmless.
    /// </summary>
    public void CloseShop()
    {
        if (!this.shopVisible)
        {
            return;
        }
        // The bounds test keeps the index inside the dictionary's count before the lookup, so an
        // unset index of -1 never reaches it.
        if (this.mLastCategoryIndex >= 0 && this.mLastCategoryIndex < this.mItemSelectionInputHandlers.Count) {
            this.mItemSelectionInputHandlers[this.mLastCategoryIndex].BecameInactive();
        }
        this.shopVisible = false;

        if(this.shopOpenStateChangedCallback != null)
            this.shopOpenStateChangedCallback();

        StartCoroutine(UpdateItemLocation());
        
        // Saved cursor positions are dropped here, so ResetCursorPositions has to run before
        // CloseShop if the pre-open positions should be restored.
        this.cursorScreenPositionBeforeOpeningShop.Clear();
        this.HandleDiscountAnimation();

        GlobalGameObjects.PauseButtonController.EnablePauseButton();
        GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

        MasterAudio.PlaySound("ShopItemClose");
    }

    /// <summary>
    /// For one second after each open or close, every frame moves the item root so its world x
    /// matches the front band sprite of the big chest part (y and z are left alone). It also sets
    /// the root's local scale to the inverse of the band's ancestor scales so the UI keeps a steady
    /// size while the chest scales.
    /// </summary>
    private IEnumerator UpdateItemLocation()
    {
        const float duration = 1.0f;
        float timer = 0;
        // ToArray()[0] throws an IndexOutOfRangeException if the chest prefab has no matching
        // transform, so the prefab must contain this band sprite.
        var t = mChest.GetComponentsInChildren<Transform>(true).Where((x) => x.name == "band_front_sprite" && x.parent.parent.name.Contains("big")).ToArray()[0];
        var shopUIParentTransform = mChest.GetComponentsInChildren<ShopPartBandBack>(true).ToArray()[0].transform;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            Vector3 currentPosition = this.mItemRootTransform.position;
            this.mItemRootTransform.position = currentPosition + new Vector3(t.position.x - currentPosition.x,0, 0);
            var tempTrans = shopUIParentTransform.parent;
            var scaleFac = Vector3.one;
            // Multiplies the local scales of every ancestor above the band's parent up to the
            // root; the band's parent itself is not part of the product.
            while (tempTrans.parent != null)
            {
                tempTrans = tempTrans.parent;
                scaleFac.x *= tempTrans.localScale.x;
                scaleFac.y *= tempTrans.localScale.y;
                scaleFac.z *= tempTrans.localScale.z;
            }

            // The y axis also divides by the band's own y scale. Example: a root scale of 2 and a
            // band y scale of 0.5 give (0.5, 1, 0.5).
            this.mItemRootTransform.localScale = new Vector3(1.0f/scaleFac.x, 1.0f/(shopUIParentTransform.localScale.y* scaleFac.y), 1.0f/scaleFac.z);
            yield return null;
        }
    }

    /// <summary>
    /// Screen-space x of the shop's right edge, or 0 while the shop is not on screen.
    /// </summary>
    public float GetCurrentWidth()
    {
        if (!this.IsShopOnScreen())
            return 0f;

        // World space positions of the left edge of the screen and the right edge of the shop.
        // The possiblity exists for the chest to be in any location along the toolbar.
        // These coords will be used to calculate the current width of the shop.
        float screenLeftX = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero).x;

        float shopRightX = screenLeftX + this.GetShopWidth();

        if (mBeamPosition == null)
        {
            mBeamPosition = mChest.GetComponentsInChildren<Transform>(true).Where((x) => x.name == "band_back_sprite").ToArray() [0];
        }
        // Adding (beam x minus screen left) makes the result beam x plus shop width. Example:
        // screen left -5, width 3, beam at -4.5 gives -1.5, which is then converted to pixels.
        shopRightX += (mBeamPosition.position.x - screenLeftX);
        var screenCoord = GlobalGameObjects.UICamera.WorldToScreenPoint(new Vector3(shopRightX, 0, 0));

        return screenCoord.x;
    }

    // returns the transform where all elements that are staying still when sliding the shop in and out are attached.
    // this is the connection between the chest and the UI, effectively.
    private Transform GetItemRoot()
    {
        if (this.mItemRootTransform == null)
        {
            this.mItemRootTransform = new GameObject("ShopUI").transform;
            this.mItemRootTransform.parent = mChest.GetComponentsInChildren<ShopPartBandBack>(true)[0].transform;
            this.mItemRootTransform.localPosition = Vector3.zero;
        }
        return this.mItemRootTransform;
    }

    private void PositionElements()
    {
        // Only the x coordinate is reset to zero; the local y and z of both parents are kept.
        this.mChestCarrier.transform.localPosition = new Vector3(0f, this.mChestCarrier.transform.localPosition.y, this.mChestCarrier.transform.localPosition.z);
        this.mItemSelectionParent.transform.localPosition = new Vector3(0f, this.mItemSelectionParent.transform.localPosition.y, this.mItemSelectionParent.transform.localPosition.z);

        // shop widget position
        this.mCategorySelectionParent.transform.localPosition = this.CalculateCategoryParentPosition();
    }

    public GameObject GetChest()
    {
        return this.mChest;
    }

    public void OpenShopLater(List<ItemEnum> items)
    {
        this.StartCoroutine(this.OpenShopLaterCoroutine(items));
    }

    /// <summary>
    /// Polls once per frame at frame end until the shop is back on screen; OpenShop would otherwise
    /// return early while it is slid away.
    /// </summary>
    IEnumerator OpenShopLaterCoroutine(List<ItemEnum> items)
    {
        // Because we want to open the shop at the beginning of the match.
        // Initiated events can happen at any point, and we don't want the wave finishing to open the shop once a new wave was initated.
        while (this.mMovedOutOfScreen)
        {
            yield return new WaitForEndOfFrame();
        }

        // Only gamepad 0 is considered, and only if active. Its current claimee hands its inputs
        // to the shop handler, or the shop handler claims the pad itself when nothing holds it.
        for (int i = 0; i < 1; ++i) {
            var gp = GamePadController.GetGamePad(i);
            if (gp.IsActive()) {
                this.mShopGamePadInputHandler.ActivateWithGamepad(gp);
                if(gp.GetClaimee() != null) {
                    gp.GetClaimee().GiveInputsToHandler(this.mShopGamePadInputHandler);
                } else {
                    this.mShopGamePadInputHandler.ClaimControllerInput(gp.GetIndex());
                }
            }
        }

        this.OpenShop(items);
    }

    /// <summary>
    /// Acts only when a state change is requested: moving in while out, or moving out while in.
    /// Moving out always happens; moving in waits until the request counter is back to zero and the
    /// game state is Game. Example: two out requests give 1 then 2, the first slides out; one in
    /// request gives 1 and stays out; the second gives 0 and slides in; a further in request stays
    /// clamped at 0.
    /// </summary>
    public void MoveShopIntoScreen(bool intoScreen = false)
    {
        this.mMoveShopOutRequestAmount += (intoScreen ? -1 : 1);
        this.mMoveShopOutRequestAmount = Mathf.Max(this.mMoveShopOutRequestAmount, 0);

        if (this.mMovedOutOfScreen == intoScreen)
        {
            if (this.mMoveCoroutine != null) {
                // A slide still in progress is stopped, so the new slide starts from wherever the
                // HUD currently is.
                StopCoroutine(this.mMoveCoroutine);
                this.mMoveCoroutine = null;
            }
            if ((!this.mMovedOutOfScreen && !intoScreen) || (this.mMoveShopOutRequestAmount <= 0 && intoScreen && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)) {
                if (this.mMovedOutOfScreen || !this.shopVisible || !intoScreen) {
                    this.mMoveCoroutine = this.MoveShopCoroutine(intoScreen);
                    StartCoroutine(this.mMoveCoroutine);
                }
                this.mMovedOutOfScreen = !intoScreen;
                // Sliding out deactivates the visible category's item handler, in the same way
                // CloseShop does.
                if (this.mMovedOutOfScreen && this.mLastCategoryIndex >= 0 && this.mLastCategoryIndex < this.mItemSelectionInputHandlers.Count) {
                    this.mItemSelectionInputHandlers[this.mLastCategoryIndex].BecameInactive();
                }
                if (this.shopMoved != null)
                    this.shopMoved();
            }
        }
    }

    /// <summary>
    /// Walks the list from last to first, so the first entry is handled last and its category is
    /// the one left shown. Each entry is matched by a linear search over all shop items; unknown
    /// entries are skipped, and every match is scrolled into view in its own category's handler.
    /// </summary>
    public void HighlightItem(List<ItemEnum> items)
    {
        if(items != null) {
            ShopItem[] shopItems = GlobalGameObjects.ShopItemHolder.GetAllShopItems();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                ShopItem temp = null;
                for(int j = 0;j < shopItems.Length; j++) {
                    if(shopItems[j].itemIdentifier == items[i]) {
                        temp = shopItems[j];
                        break;
                    }
                }
                if(temp != null) {
                    if(i == 0)
                        this.ChangeCategory(temp.category);

                    this.mItemSelectionInputHandlers[(int)temp.category].ShowItem(items[i]);
                }
            }
        }
    }

    /// <summary>
    /// Slides the whole HUD over 0.25 s. Moving in targets the lower-left corner; moving out
    /// targets the outer corner's x minus twice the shop width at the inner corner's height.
    /// </summary>
    IEnumerator MoveShopCoroutine(bool intoScreen = false)
    {
        this.mShopIsMoving = true;

        float duration = 0.25f;
        float timer = 0;
        Vector3 currentPos = this.transform.position;
        Vector3 inner = ScreenHelper.GetScreenLowerLeftCorner(true);
        Vector3 outer = ScreenHelper.GetScreenLowerLeftCorner(false);
        Vector3 destinationPosition = intoScreen ? inner : new Vector3(outer.x - (this.GetShopWidth()*2), inner.y, 0f);

        // Resource display changes are made only while the shop is open: it shows all resources
        // when coming back and releases them when leaving.
        if (this.shopVisible) {
            if (intoScreen) {
                GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
            }
            else {
                GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
            }
        }

        // Colliders are switched off during a slide-out of an open shop so it ignores clicks while
        // hidden; they are re-enabled at the end of a slide back in.
        if (this.shopVisible && !intoScreen) {
            foreach (KeyValuePair<int,ItemSelectionInputHandler> kvp in this.mItemSelectionInputHandlers) {
                kvp.Value.GetComponent<Collider>().enabled = false;
            }

            if(this.mCategorySelectionParent != null) {
                var categoryTab = this.mCategorySelectionParent.GetComponentInChildren<Collider>();
                if (categoryTab != null) {
                    categoryTab.enabled = false;
                }
            }
        }

        while (timer < duration)
        {
            // Waits first and then advances, so the first move happens one frame after start.
            // Vector3.Lerp clamps its factor to 0..1, so the last step lands exactly on the
            // destination even when the timer overshoots.
            yield return new WaitForEndOfFrame();
            timer += RealTimesystem.RealDeltaTime;

            var ratio = timer / duration;

            this.transform.position = Vector3.Lerp(currentPos, destinationPosition, ratio);
        }

        if (this.shopVisible && intoScreen) {
            this.EnableInputColliders();
        }
        this.mShopIsMoving = false;
    }

    public bool IsShopMoving()
    {
        return this.mShopIsMoving;
    }

    /// <summary>
    /// Enables the collider of every item handler that has one, plus the first collider under the
    /// category parent, including inactive children.
    /// </summary>
    private void EnableInputColliders()
    {
        foreach (KeyValuePair<int,ItemSelectionInputHandler> kvp in this.mItemSelectionInputHandlers)
        {
            Collider c = kvp.Value.GetComponent<Collider>();
            if (c != null)
            {
                c.enabled = true;
            }
        }

        if(this.mCategorySelectionParent != null) {
            Collider collider = this.mCategorySelectionParent.GetComponentsInChildren<Collider>(true)[0];
            if (collider != null) {
                collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Subscribed to the ad enable and disable events. A slid-away HUD is not pulled back, but the
    /// category parent is always re-placed because its height depends on Config.HasAds.
    /// </summary>
    private void UpdateShopPosition()
    {
        if (!this.mMovedOutOfScreen)
        {
            this.transform.position = ScreenHelper.GetScreenLowerLeftCorner(true);
        }
        Vector3 pos = this.CalculateCategoryParentPosition();

        if(this.mCategorySelectionParent != null) {
            this.mCategorySelectionParent.transform.localPosition = pos;
        }
    }

    public Vector3 openShopHudButtonPosition
    {
        get
        {
            return this.mChest.transform.position;
        }
    }

    /// <summary>
    /// The carrier sits at the HUD origin on the UI layer and the chest prefab is instanced under
    /// it. SetLayer here affects only these root objects, not their children. The controller is
    /// initialised before anything asks it for widths.
    /// </summary>
    private void InitializeChest()
    {
        this.mChestCarrier = new GameObject("chest_carrier");
        this.mChestCarrier.transform.parent = this.transform;
        this.mChestCarrier.transform.position = this.transform.position;
        this.mChestCarrier.layer = LayerMask.NameToLayer("UI");

        this.mChest = (GameObject)Instantiate(this.chestPrefab, this.transform.position, Quaternion.identity);
        this.mChest.transform.parent = this.mChestCarrier.transform;
        this.mChest.layer = LayerMask.NameToLayer("UI");

        this.mChestController = mChest.AddComponent<ShopChestController>();
        this.mChestController.Init();

        this.chestAnimationController = this.mChest.AddComponent<ChestAnimationController>();
    }

    public void ShowTutorial<T>() where T: Tutorial
    {
        // The shop is closed first so the tutorial, which is anchored on the chest, shows without
        // the open shop.
        CloseShop();
        TutorialSystem.GetInstance().ShowTutorial<T>(mChest);
    }

    private void InitializeCategorySelection()
    {
        this.mCategorySelectionParent = new GameObject("category_selection_parent");
        this.mCategorySelectionParent.transform.parent = this.GetItemRoot();

        GameObject categorySelection = new GameObject("Category Selection");
        categorySelection.transform.parent = this.mCategorySelectionParent.transform;
        categorySelection.layer = LayerMask.NameToLayer("UI");

        this.mCategorySelectionInputHandler = categorySelection.AddComponent<CategorySelectionInputHandler>();
        this.mCategorySelectionInputHandler.categoryBgBig = this.categoryBackgroundBig;
        this.mCategorySelectionInputHandler.categoryBgBigForeground = this.categoryBackgroundBigForeground;
        this.mCategorySelectionInputHandler.categoryBgSmall = this.categoryBackgroundSmall;
        this.mCategorySelectionInputHandler.Init();

        // chest size adjustment
        float beamPosition = mChest.GetComponentsInChildren<Transform>(true).Where((x) => x.name == "band_front_sprite" && x.parent.parent.name.Contains("big")).ToArray() [0].position.x;
        categorySelection.transform.localPosition = new Vector3(beamPosition - mChest.transform.position.x + (this.GetShopWidth() * 0.55f), 0f, 0f);
        // mLastCategoryIndex is set to 0 only around the position calculation and then restored,
        // so it is still -1 afterwards and OpenShop still treats its first call as the first open.
        int previousCategoryIndex = this.mLastCategoryIndex;
        this.mLastCategoryIndex = 0;
        this.mCategorySelectionParent.transform.localPosition = this.CalculateCategoryParentPosition();
        this.mLastCategoryIndex = previousCategoryIndex;
    }

    /// <summary>
    /// Local y for the category parent: the vertical distance between the two corners, scaled to
    /// 87.5% when ads are off, minus the chest's height above the lower-left corner. Example: a
    /// distance of 10 without ads gives 8.75, and a chest 1 unit up gives 7.75.
    /// </summary>
    protected Vector3 CalculateCategoryParentPosition()
    {
        float cornerYDiff = ScreenHelper.GetScreenUpperRightCorner(true, false).y - ScreenHelper.GetScreenLowerLeftCorner(false).y;
        float visualAdjust = Config.HasAds ? cornerYDiff : cornerYDiff * 0.875f;

        return new Vector3(0, visualAdjust - (this.mChest.transform.position.y - ScreenHelper.GetScreenLowerLeftCorner(false).y), 0);
    }

    public CategorySelectionInputHandler GetCategoryInputHandler()
    {
        return this.mCategorySelectionInputHandler;
    }

    /// <summary>
    /// Looks up the handler for the current category; when there is none, for example before any
    /// category was chosen (index -1), it falls back to the handler stored under key 0.
    /// </summary>
    public ItemSelectionInputHandler GetCurrentItemSelectionInputHandler()
    {
        ItemSelectionInputHandler rtn = null;
        if (this.mItemSelectionInputHandlers.TryGetValue(this.mLastCategoryIndex, out rtn)) {
            return rtn;
        }
        else if(this.mItemSelectionInputHandlers != null) {
            return this.mItemSelectionInputHandlers[0];
        }
        return null;
    }

    /// <summary>
    /// No-op when the category is already shown or is kNone. Moving into or out of a subcategory
    /// counts as a subcategory change when either side has a parent.
    /// </summary>
    public void ChangeCategory(ShopItem.ShopItemCategory category)
    {
        if (this.mLastCategoryIndex != (int)category && category != ShopItem.ShopItemCategory.kNone) {
            this.mShopGamePadInputHandler.RemoveAllHighlights();
            bool inSubCategory = ShopItemCategoryRelations.GetParentCategoryFor(category) != ShopItem.ShopItemCategory.kNone ||
                                     ShopItemCategoryRelations.GetParentCategoryFor((ShopItem.ShopItemCategory)this.mLastCategoryIndex) != ShopItem.ShopItemCategory.kNone;

            // Stores the gamepad item index for the old category; GetCurrentlyShownCategory still
            // returns the old one here, because mLastCategoryIndex is only updated further down.
            if (inSubCategory && mShopGamePadInputHandler.IsInItemSelection()) {
                mShopGamePadInputHandler.StoreItemIndexForCategory(GetCurrentlyShownCategory());
            }

            // The new handler is activated before the old one is hidden; if the discount manager
            // asks for it, the discounted item is scrolled into view.
            this.mItemSelectionInputHandlers[(int)category].gameObject.SetActive(true);
            if (GlobalGameObjects.DiscountManager.ShouldFocusDiscountItem(category)) {
                this.mItemSelectionInputHandlers[(int)category].ShowItem(GlobalGameObjects.DiscountManager.currentDiscountItem.itemIdentifier, false);
            }

            if (this.mLastCategoryIndex != -1) {
                // Deselecting first releases the move-out request and the exclusive input handler
                // that a selected item held.
                this.SetSelectedShopItem(null);
                this.mItemSelectionInputHandlers[this.mLastCategoryIndex].gameObject.SetActive(false);
                this.mItemSelectionInputHandlers[this.mLastCategoryIndex].BecameInactive();
            }

            this.mLastCategoryIndex = (int)category;
            if (this.onCategoryChanged != null) {
                this.onCategoryChanged();
            }
            if (inSubCategory) {
                this.mShopGamePadInputHandler.LoadStoredItemIndexForCategory(category);
            }
            this.mShopGamePadInputHandler.OnCategoryChanged();

            // Must come after the index update, because badge visibility is read from the newly
            // current handler.
            this.HandleDiscountAnimation();
        }
    }

    public ShopItem.ShopItemCategory GetCurrentlyShownCategory()
    {
        return (ShopItem.ShopItemCategory) this.mLastCategoryIndex;
    }

    public ShopGamePadInputHandler GetGamePadInputHandler()
    {
        return this.mShopGamePadInputHandler;
    }

    /// <summary>
    /// Items are sorted by sortingOrder and split into per-category arrays that keep that order.
    /// List.Sort is not stable, so items with equal sortingOrder can come in any order.
    /// </summary>
    private IEnumerator InitializeItemSelection()
    {
        this.mItemSelectionInputHandlers = new Dictionary<int, ItemSelectionInputHandler>();

        var allShopItems = GlobalGameObjects.ShopItemHolder.GetAllShopItems().ToList();
        allShopItems.Sort((ShopItem x, ShopItem y) => x.sortingOrder.CompareTo(y.sortingOrder));
        var shopItemsByCategory =
                allShopItems.Select(x => x.category).Distinct().ToDictionary(x => x, x => allShopItems.Where(a => a.category == x).ToArray());

        this.mItemSelectionParent = new GameObject("_CategoryItemSelection");
        this.mItemSelectionParent.transform.parent = this.GetItemRoot();
        this.mItemSelectionParent.transform.localPosition = Vector3.zero;

        ShopItem.ShopItemCategory[] categories = (ShopItem.ShopItemCategory[])Enum.GetValues(typeof(ShopItem.ShopItemCategory));
        // One inactive handler object is made for every enum value except kNone. A category
        // without items keeps the handler's default item list; ChangeCategory activates each
        // handler when it is shown.
        for (int i = 0; i < categories.Length; i++) {
            if(categories[i] == ShopItem.ShopItemCategory.kNone) {
                continue;
            }
            int index = (int)categories[i];
            GameObject tmpGameObject = new GameObject("_CategoryItemSelection_"+index);
            this.mItemSelectionInputHandlers.Add(index, tmpGameObject.AddComponent<ItemSelectionInputHandler>());
            tmpGameObject.AddComponent<LongPressable>();
            if(shopItemsByCategory.ContainsKey((ShopItem.ShopItemCategory)index))
                this.mItemSelectionInputHandlers[index].CategoryShopItems = shopItemsByCategory[(ShopItem.ShopItemCategory)index];

            this.mItemSelectionInputHandlers[index].backgroundBox = this.priceTagBackgroundBoxSmall;
            this.mItemSelectionInputHandlers[index].backgroundBoxForeground = this.priceTagBackgroundBoxSmallForeground;
            this.mItemSelectionInputHandlers[index].material = this.material;
            this.mItemSelectionInputHandlers[index].category = (ShopItem.ShopItemCategory)index;
            this.mItemSelectionInputHandlers[index].subcategoryBackground = this.subcategoryBackground;
            this.mItemSelectionInputHandlers[index].iconBackground = this.iconBackground;
            this.mItemSelectionInputHandlers[index].iconBackgroundSmall = this.iconBackgroundSmall;

            tmpGameObject.transform.parent = this.mItemSelectionParent.transform;
            // A tiny negative z puts the handlers just in front of their parent.
            tmpGameObject.transform.localPosition = new Vector3(0f, 0f, -1e-7f);
            tmpGameObject.layer = LayerMask.NameToLayer("UI");

            tmpGameObject.SetActive(false);
        }

        // Handlers are only initialised once the save game has loaded, presumably because item
        // state comes from it; without a save manager there is a one-frame wait instead.
        if(GlobalGameObjects.SaveGameManager != null) {
            while (!GlobalGameObjects.SaveGameManager.FinishedLoading()) {
                yield return null;
            }
        }
        else {
            yield return null;
        }

        foreach (KeyValuePair<int, ItemSelectionInputHandler> kvp in this.mItemSelectionInputHandlers)
        {
            kvp.Value.Init();
        }
    }

    private void InitializeGamePadControls()
    {
        this.mGamePadControlGameObject = new GameObject("_ShopGamePadControls");
        this.mGamePadControlGameObject.transform.parent = this.transform;
        this.mGamePadControlGameObject.layer = LayerMask.NameToLayer("UI");
        this.mGamePadControlGameObject.transform.localPosition = Vector3.zero;

        this.mShopGamePadInputHandler = this.mGamePadControlGameObject.AddComponent<ShopGamePadInputHandler>();
    }

    /// <summary>
    /// Checks run in priority order: a pressed item swallows the press, a selected item is
    /// deselected, then a slid-away open shop is asked back in. Otherwise the shop goes to the
    /// parent category, or closes when there is none.
    /// </summary>
    public void OnBackButtonPressed()
    {
        var itemSelection = GetCurrentItemSelectionInputHandler();
        if (itemSelection != null && itemSelection.IsItemClicked()) {
            return;
        }
        if(this.mSelectedShopHudItem != null) {
            this.SetSelectedShopItem(null);
            return;
        }
        // Skipping the opening frame stops the back press that led to opening the shop from also
        // closing it.
        if (this.shopVisible && this.mShopOpenFrame != Time.frameCount)
        {
            if (this.mMovedOutOfScreen)
            {
                // This removes one move-out request; the shop only slides in once no other
                // requests remain.
                this.MoveShopIntoScreen(true);
                return;
            }

            ShopItem.ShopItemCategory parentCategory = ShopItemCategoryRelations.GetParentCategoryFor(this.mCategorySelectionInputHandler.GetCategoryInDirection(0));

            if(parentCategory == ShopItem.ShopItemCategory.kNone)
                this.CloseShop();
            else
                this.ChangeCategory(parentCategory);
        }
    }

    public void ResetCursorPositions()
    {
        foreach(var gp in GamePadController.GetActiveGamePads()) {
            if(this.cursorScreenPositionBeforeOpeningShop.ContainsKey(gp.GetIndex())) {
                gp.SetCursorScreenPosition((Vector2)this.cursorScreenPositionBeforeOpeningShop[gp.GetIndex()]);
            }
        }
    }

    public int GetBackButtonPriority()
    {
        return 3;
    }

    /// <summary>
    /// An index of -1 means unclaimed; any mouse or touch claim on the tabs or on the current item
    /// handler counts as non-gamepad input.
    /// </summary>
    public bool NonGamePadInputsPresent()
    {
        return (this.GetCategoryInputHandler().GetClaimedMouseIndex() != -1 || this.GetCategoryInputHandler().GetClaimedTouchIndex() != -1 ||
                this.GetCurrentItemSelectionInputHandler().GetClaimedMouseIndex() != -1 || this.GetCurrentItemSelectionInputHandler().GetClaimedTouchIndex() != -1);
    }

    /// <summary>
    /// Re-renders all handlers, then rebuilds the discount badges from scratch: it clears them, and
    /// recreates them only if a discount item currently exists.
    /// </summary>
    public void ResetItemSelection()
    {
        this.mShopGamePadInputHandler.ResetHighlights();

        // redo the rendering of all items with button, timer etc
        foreach (KeyValuePair<int, ItemSelectionInputHandler> kvp in mItemSelectionInputHandlers)
        {
            kvp.Value.RenewItems();
        }

        this.OnDiscountChanged(false);

        if(GlobalGameObjects.DiscountManager.currentDiscountItem != null)
            this.OnDiscountChanged(true);
    }

    /// <summary>
    /// Only acts on the first enable; the move-in then goes through the normal request counter.
    /// </summary>
    public void EnableShop()
    {
        if(!Config.ShowShop) {
            Config.ShowShop = true;
            this.MoveShopIntoScreen(true);
        }
    }

    /// <summary>
    /// Passing true does not clear existing badges, so calling it with true twice would create
    /// duplicates; ResetItemSelection therefore calls it with false first.
    /// </summary>
    private void OnDiscountChanged(bool active)
    {
        // clear discount icons/animations
        if (!active)
        {
            // Walks backwards so RemoveAt never shifts an entry that has not been visited yet.
            for(int i = this.mDiscountCarrier.Count - 1; i >= 0; i--)
            {
                this.mDiscountCarrier[i].Dispose();
                this.mDiscountCarrier.RemoveAt(i);
            }
        }

        if(active)
        {
            ShopItem curDiscountItem = GlobalGameObjects.DiscountManager.currentDiscountItem;

            // The stored gamepad index is the item's object index minus the handler's subcategory
            // count. Example: object index 5 with 2 subcategories stores 3.
            this.mShopGamePadInputHandler.StoreItemIndexForCategory(curDiscountItem.category, this.mItemSelectionInputHandlers[(int)curDiscountItem.category].GetShopObjectIndex(curDiscountItem.itemIdentifier) - this.mItemSelectionInputHandlers[(int)curDiscountItem.category].GetSubCategoryAmount());

            // shopItem discount animation on the shopHudItem itself
            ShopHudItem shopHudItem = this.mItemSelectionInputHandlers[(int)curDiscountItem.category].GetShopHudItemForShopItem(curDiscountItem);
            // Badge on the item tile, offset 45% of its size toward the upper right and nudged
            // slightly toward the camera.
            this.CreateDiscountIcon<DiscountCarrierItem>(shopHudItem.gameObject, curDiscountItem.category, 0.1f,
                                                    new Vector3(shopHudItem.GetAbsoluteSize().x * 0.45f, shopHudItem.GetAbsoluteSize().y * 0.45f, -0.0001f), DiscountCarrier.AnimationType.kAnimationScale, 0.1f);

            // after shopItem itself, fill up category icons with same animation
            // first gets the base category that should show the animation
            // then checks sub/category icons one by one to see if they're parent to the discounted item and attach
            ShopItem.ShopItemCategory supposedCategory = curDiscountItem.category;
            ShopItem.ShopItemCategory baseCategory = curDiscountItem.category;

            // Climbs the parent chain to the top-most category. Example: an item in C whose parent
            // is B, whose parent is A, ends with baseCategory A.
            while (supposedCategory != ShopItem.ShopItemCategory.kNone)
            {
                baseCategory = supposedCategory;
                ShopItem.ShopItemCategory supTmp = ShopItemCategoryRelations.GetParentCategoryFor(baseCategory);
                if (supTmp != ShopItem.ShopItemCategory.kNone)
                    supposedCategory = supTmp;
                else
                {
                    supposedCategory = ShopItem.ShopItemCategory.kNone;
                    break;
                }
            }

            ShopItem.ShopItemCategory discountCategory = curDiscountItem.category;
            // Visits the item's category and then each ancestor, putting a badge on every category
            // tab it passes. All tab badges carry baseCategory, so they share the same visibility
            // rule.
            while (discountCategory != ShopItem.ShopItemCategory.kNone)
            {
                // show icons on category/list here
                CategoryTab catTab = this.mCategorySelectionInputHandler.GetCategoryTabForCategory(discountCategory);

                this.CreateDiscountIcon<DiscountCarrierCategoryTab>(catTab.gameObject, baseCategory, 0.1f,
                                                        new Vector3(catTab.GetAbsoluteSize().x * 0.45f, -catTab.GetAbsoluteSize().y * 0.45f, -0.25f), DiscountCarrier.AnimationType.kAnimationScale, 0.1f);

                var temp = ShopItemCategoryRelations.GetParentCategoryFor(discountCategory);
                // show icon as child of subcategory if parent is subcategory
                if (temp != ShopItem.ShopItemCategory.kNone)
                {
                    ItemSelectionInputHandler handler = this.mItemSelectionInputHandlers[(int)temp];

                    for (int i = 0; i < handler.GetSubCategoryAmount(); i++) {
                        // A subcategory entry is matched by its object name equalling the enum
                        // name; such badges carry the parent category, since that is where the
                        // entry is displayed.
                        if (handler.GetSubCategory(i).name.Equals(discountCategory.ToString())) {
                            HighlightableShopObject subCategoryTab = this.mItemSelectionInputHandlers[(int)temp].GetSubCategory(i);
                            this.CreateDiscountIcon<DiscountCarrierSubCategory>(subCategoryTab.gameObject, temp, 0.1f,
                                                    new Vector3(subCategoryTab.GetAbsoluteSize().x * 0.45f, -subCategoryTab.GetAbsoluteSize().y * 0.45f, -0.225f), DiscountCarrier.AnimationType.kAnimationScale, 0.1f);
                        }
                    }
                }

                discountCategory = ShopItemCategoryRelations.GetParentCategoryFor(discountCategory);
            }

            Vector3 test = this.mChestController.GetChestSize();

            // last but not least, stick the animation to the chest
            // but offset it down and left based on chest size
            GameObject rtnAnimChest = this.GetChest().transform.FindChild("chest_big_transform/chest_front_transform").gameObject;

            // The chest badge has no category and uses the jump animation; its offset is scaled
            // from the chest size.
            this.CreateDiscountIcon<DiscountCarrierChest>(rtnAnimChest, ShopItem.ShopItemCategory.kNone, 0.1f,
                                                    new Vector3(test.x * 0.55f, test.y * 0.35f, -0.01f), DiscountCarrier.AnimationType.kAnimationJump, 0.075f);

            // Newly created badges start inactive, so visibility is evaluated immediately after
            // creating them.
            this.HandleDiscountAnimation();
        }
    }

    public void CreateDiscountIcon<T>(GameObject parentObject, ShopItem.ShopItemCategory category, float targetHeight, Vector3 offset, DiscountCarrier.AnimationType animationType, float amplitude) where T : DiscountCarrier, new()
    {
        // material of discounts in the chest menu
        Material tmpMaterial = typeof(T) == typeof(DiscountCarrierChest) ? this.material : this.mItemSelectionInputHandlers[0].material;

        var item = new T();
        item.Initialize(this, parentObject.transform, category, targetHeight, offset, animationType, amplitude, this.shopItemDiscountIconForeground, this.shopItemDiscountIconBackground, tmpMaterial);
        this.mDiscountCarrier.Add(item);
    }

    /// <summary>
    /// Tells every badge which category is currently shown so it can show or hide itself.
    /// </summary>
    private void HandleDiscountAnimation()
    {
        ShopItem.ShopItemCategory tmp = this.GetCurrentItemSelectionInputHandler().category;

        for(int i = 0;i < this.mDiscountCarrier.Count;i++)
            this.mDiscountCarrier[i].CheckForVisibility(tmp);
    }

    /// <summary>
    /// Badges are plain objects rather than components, so their animation coroutines run on the
    /// owning ShopHud (mRoot) and Dispose must be called to stop them and destroy their object.
    /// </summary>
    public abstract class DiscountCarrier
    {
        protected ShopHud mRoot;
        protected ShopItem.ShopItemCategory mCategory = ShopItem.ShopItemCategory.kNone;
        private GameObject mGameObject;
        private SpriteRenderer mSpriteRenderer;
        private IEnumerator mCoroutine;
        private Vector3 mDefaultLocalPosition = Vector3.zero;
        private float mTargetHeight;
        private float mTargetWidth;
        private CooldownMeshGenerator mProgress;
        private float mAmplitude;
        public enum AnimationType
        {
            kAnimationJump,
            kAnimationScale
        }
        private AnimationType mAnimationType;

        /// <summary>
        /// The badge is built inactive; only CheckForVisibility, through Activate, turns it on.
        /// </summary>
        public void Initialize(ShopHud _root, Transform _parent, ShopItem.ShopItemCategory _category, float _targetHeight, Vector3 _offset, AnimationType _animationType, float _amplitude, Sprite _foreground, Sprite _background, Material _material)
        {
            this.mRoot = _root;
            this.mCategory = _category;
            this.mAmplitude = _amplitude;
            this.mAnimationType = _animationType;
            this.CreateGameObject(_parent, _targetHeight, _offset, _foreground, _background, _material);
            this.mGameObject.SetActive(false);
        }
        private void CreateGameObject(Transform _parent, float _targetHeight, Vector3 _offset, Sprite _foreground, Sprite _background, Material _material)
        {
            this.mTargetHeight = _targetHeight;
            // Width follows the background sprite's aspect ratio. Example: a 2 by 1 background
            // with a target height of 0.1 gives a width of 0.2.
            this.mTargetWidth = this.mTargetHeight * (_background.bounds.size.x / _background.bounds.size.y);

            // discount icon and animation
            this.mGameObject = new GameObject("_discount");
            this.mGameObject.transform.parent = _parent;
            this.mGameObject.layer = LayerMask.NameToLayer("UI");
            this.mSpriteRenderer = this.mGameObject.AddComponent<SpriteRenderer>();
            {
                this.mSpriteRenderer.sprite = _background;
                this.mSpriteRenderer.sharedMaterial = _material;
                // The scale is corrected by the ratio of target size to rendered bounds. Renderer
                // bounds are in world space, so the parent's scale is included in that ratio.
                this.mGameObject.transform.localScale = new Vector3(this.mGameObject.transform.localScale.x * (this.mTargetWidth / this.mSpriteRenderer.bounds.size.x), this.mGameObject.transform.localScale.y * (this.mTargetHeight / this.mSpriteRenderer.bounds.size.y), 1);
                this.mGameObject.transform.localPosition = _offset;
                this.mDefaultLocalPosition = _offset;
            }

            GameObject item = new GameObject("Foreground");
            item.layer = LayerMask.NameToLayer("UI");
            this.mProgress = item.AddComponent<CooldownMeshGenerator>();
            this.mProgress.sprite = _foreground;
            this.mProgress.radius = _targetHeight * 0.38f;
            this.mProgress.Init(_material);
            // The fill is one minus the remaining normalised discount time, so it grows as the
            // discount runs out. Example: 25% remaining gives 0.75.
            this.mProgress.UpdateMesh(1f - GlobalGameObjects.DiscountManager.GetRemainingDiscountNormalizedTime(), 1);

            item.transform.parent = this.mGameObject.transform;
            item.transform.localPosition = new Vector3(0f, 0.005f, -0.0001f);
        }

        public void Dispose()
        {
            if (this.mCoroutine != null)
            {
                this.mRoot.StopCoroutine(this.mCoroutine);
                this.mCoroutine = null;
            }
            if (this.mGameObject != null)
                UnityEngine.Object.Destroy(this.mGameObject);
        }

        public abstract void CheckForVisibility(ShopItem.ShopItemCategory currentCategory);
        /// <summary>
        /// Only acts on an inactive badge, and starts an animation coroutine only when none is
        /// running, so repeated calls do not stack coroutines.
        /// </summary>
        protected void Activate()
        {
            if (this.mGameObject != null && !this.mGameObject.activeSelf)
            {
                this.mGameObject.SetActive(true);
                if (this.mCoroutine == null) {
                    this.mCoroutine = this.AnimationCoroutine(this.mAmplitude, 2);
                    this.mRoot.StartCoroutine(this.mCoroutine);
                }
            }
        }

        /// <summary>
        /// Stopping the coroutine here means the animation restarts from time zero the next time
        /// the badge is activated.
        /// </summary>
        protected void Deactivate()
        {
            if (this.mGameObject != null && this.mGameObject.activeSelf)
            {
                if (this.mCoroutine != null) {
                    this.mRoot.StopCoroutine(this.mCoroutine);
                    this.mCoroutine = null;
                }
                this.mGameObject.SetActive(false);
            }
        }

        private IEnumerator AnimationCoroutine(float amplitude, float frequency)
        {
            float tmp = 0;
            // Sampled once at start; after that the animation can only be switched off, never back
            // on.
            bool shouldAnimate = GlobalGameObjects.DiscountManager.ShouldPlayDiscountIconAnimation();
            while (true)
            {
                if(this.mGameObject != null && this.mGameObject.activeSelf) {
                    tmp += Time.deltaTime;
                    // The position is reset every frame before the jump offset is added, so
                    // offsets never accumulate.
                    this.mGameObject.transform.localPosition = this.mDefaultLocalPosition;
                    float animationOffset = 0f;
                    if(shouldAnimate) {
                        // Sine clamped to zero and above: with frequency 2, each second is a
                        // half-second bump followed by a half-second rest. Example: amplitude 0.1
                        // peaks at 0.1 after 0.25 s.
                        animationOffset = Mathf.Max(Mathf.Sin(tmp * Mathf.PI * frequency) * amplitude, 0f);

                        // Animation is only turned off near zero offset, so a bump already under
                        // way finishes instead of snapping.
                        if(animationOffset <= 0.001f && !GlobalGameObjects.DiscountManager.ShouldPlayDiscountIconAnimation()) {
                            shouldAnimate = false;
                        }
                    }
                    // Re-normalises to the target size first, so the scale bump below is applied
                    // to the base size rather than compounding.
                    this.mGameObject.transform.localScale = new Vector3(this.mGameObject.transform.localScale.x * (this.mTargetWidth / this.mSpriteRenderer.bounds.size.x), this.mGameObject.transform.localScale.y * (this.mTargetHeight / this.mSpriteRenderer.bounds.size.y), 1);

                    if (this.mAnimationType == AnimationType.kAnimationJump)
                    {
                        this.mGameObject.transform.position += new Vector3(0, animationOffset, 0);
                    }
                    else if (this.mAnimationType == AnimationType.kAnimationScale)
                    {
                        this.mGameObject.transform.localScale = new Vector3(this.mGameObject.transform.localScale.x * (1+animationOffset), this.mGameObject.transform.localScale.y * (1+animationOffset), 1);
                    }

                    // update the progress bar
                    this.mProgress.UpdateMesh(1f - GlobalGameObjects.DiscountManager.GetRemainingDiscountNormalizedTime(), 1);
                }
                yield return null;
            }
        }
    }

    // child class handling icon animation on item me are unlocking
    public class DiscountCarrierItem : DiscountCarrier
    {
        /// <summary>
        /// Shown only while the item's own category is the one on display.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory)
        {
            if (currentCategory == this.mCategory)
            {
                this.Activate();
            }
            else
            {
                this.Deactivate();
            }
        }
    }
    // child class handling icon animation on base category (where item is in) and category (where item currently is)
    public class DiscountCarrierCategoryTab : DiscountCarrier
    {
        /// <summary>
        /// Walks from the shown category up to its top-most ancestor and shows the badge only when
        /// that root differs from the discounted item's base category. Example: with base A,
        /// browsing C under B under A hides it, while browsing an unrelated root D shows it.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory)
        {
            // get top most category for current parent relationship
            ShopItem.ShopItemCategory checkCategory = currentCategory;
            while (true)
            {
                ShopItem.ShopItemCategory tmpCat = ShopItemCategoryRelations.GetParentCategoryFor(checkCategory);
                if (tmpCat != ShopItem.ShopItemCategory.kNone)
                    checkCategory = tmpCat;
                else
                    break;
            }

            // activate if top most category is not the basecategory we set this icon to
            if (checkCategory != this.mCategory)
            {
                this.Activate();
            }
            else
            {
                this.Deactivate();
            }
        }
    }
    // child class handling icon animation on sub category
    public class DiscountCarrierSubCategory : DiscountCarrier
    {
        /// <summary>
        /// The stored category is the parent holding the subcategory entry, so the badge shows
        /// while that parent's list is on display.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory)
        {
            // activate if current category matches this one
            if (this.mCategory == currentCategory)
            {
                this.Activate();
            }
            else
            {
                this.Deactivate();
            }
        }
    }
    // child class handling icon animation on chest
    public class DiscountCarrierChest : DiscountCarrier
    {
        /// <summary>
        /// Ignores the category entirely: the badge shows only while the shop is closed.
        /// </summary>
        public override void CheckForVisibility(ShopItem.ShopItemCategory currentCategory)
        {
            // activate if we're not in the shop (no category)
            if (!mRoot.shopVisible)
            {
                this.Activate();
            }
            else
            {
                this.Deactivate();
            }
        }
    }
    /// <summary>
    /// Lets the chest controller react to an environment unlock reported by the environments
    /// manager.
    /// </summary>
    private void OnEnvironmentUnlocked()
    {
        this.mChestController.OnEnvironmentUnlocked();
    }

    /// <summary>
    /// Forwards to the chest controller once the unlocked environment has been seen.
    /// </summary>
    public void OnUnlockedEnvironmentSeen()
    {
        this.mChestController.OnUnlockedEnvironmentSeen();
    }
}
