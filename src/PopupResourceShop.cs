/*
 * A shop popup for a single resource type, built by the static Create factory. Create requests a
 * time stop, loads a layout prefab (a separate one for gems) and fits it into the screen area left
 * of the resource display. It then registers the popup as an in-app purchase observer. For gems,
 * when ads are configured or restoring transactions is available, an extra strip is built under
 * the layout: a remove-ads button and, optionally, a restore-transactions button, opened by
 * scaling its height up from zero. Closing first shrinks an open strip, then unregisters the
 * observer, runs the close callback and removes the popup object.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

[PopupSupportsResourceBar]
public class PopupResourceShop : Popup, IPurchaseObserver
{
    // Attributes
    private System.Action mCloseCallback;
    private Resource mResource;
    /// <summary>
    /// Passed on only when AddPopupInputhandler has to add a new PopupInputhandler; an existing
    /// handler keeps its own positions.
    /// </summary>
    private Dictionary<int, Vector2> mCursorScreenPositions;
    /// <summary>
    /// Set only in Create and only for gems; it decides whether the layout is shortened and the
    /// extension built, and whether OnPurchaseSuccess does anything.
    /// </summary>
    private bool hasExtension;
    private StretchBox mRemoveAds;
    private StretchBox mRestoreStretchBox;
    private GemShopExtension mRemoveAdsExtension;
    private GemShopExtension mRestoreTransactionsExtension;
    /// <summary>
    /// Tween component on the extension root; PlayExtensionAnimation scales its transform and
    /// toggles the colliders under it. It stays null when no extension was built.
    /// </summary>
    private TweenComponent mMessageTween;
    /// <summary>
    /// Updated only after an open or close animation has run for its full duration, so a close
    /// requested while the strip is still opening skips the closing animation.
    /// </summary>
    private bool mExtensionOpened;
    /// <summary>
    /// Uniform scale at which the remove-ads box reaches the world height passed to
    /// CreateExtension; both animation directions use it as the full size.
    /// </summary>
    private float mMaxScale;

    public override void ClosePopup()
    {
        // If a placeable prop is currently placed, input goes back to that prop's handler before
        // the popup is torn down.
        if(PlaceablePropInputHandler.currentlyPlaced != null && GetComponent<PopupInputhandler>() != null)
        {
            GetComponent<PopupInputhandler>().GiveInputsToHandler(PlaceablePropInputHandler.currentlyPlaced.GetComponent<PlaceablePropInputHandler>());
        }
        // Teardown runs as a coroutine so an open extension can finish its closing animation
        // first.
        StartCoroutine(this.ClosePopupWithMessage());
    }

    private IEnumerator ClosePopupWithMessage()
    {
        if(this.mExtensionOpened)
        {
            // The wait matches the 0.125 s shrink duration, so removal happens only after the
            // strip has collapsed.
            StartCoroutine(this.OpenExtension(0.125f,false,0f));
            yield return StartCoroutine(Helper.WaitForRealSeconds(0.125f));
        }
        
        // Undoes the AddObserver call made at the end of Create.
        GlobalGameObjects.InAppPurchaseManager.RemoveObserver(this);
        if(mCloseCallback != null)
        {
            mCloseCallback();
        }
        Popup.RemovePopup(this.gameObject);
    }

    // Initialization
    protected override void Start()
    {
        base.Start();
    }

    // Popup implementation
    protected override PopupInputhandler AddPopupInputhandler()
    {
        // Reuses a handler that is already attached; only a newly added one receives
        // mCursorScreenPositions.
        PopupInputhandler popupInputhandler = GetComponent<PopupInputhandler>();

        if(popupInputhandler == null)
        {
            PopupInputhandler popupInputhandlerToAttach = gameObject.AddComponent<PopupInputhandler>();
            popupInputhandlerToAttach.cursorScreenPositions = mCursorScreenPositions;
            popupInputhandler = popupInputhandlerToAttach;
        }

        return popupInputhandler;
    }

    // Factory method
    public static Popup Create(PopupQueue.PopupResourceShopParameters param)
    {
        // The time stop is requested before anything is built, and mPauseGame is set on the popup
        // below.
        TimeScaleHandler.RequestStop();
        
        GameObject prefab;
        if(param.Resource == Resource.Gem)
        {
            prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/PopupLayouts/ResourceShopGem");
        }
        else
        {
            prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/PopupLayouts/ResourceShop");
        }
        // The popup component sits on an empty parent, and the instantiated layout becomes its
        // child, so removing the parent removes the whole shop.
        GameObject popupObject = new GameObject("PopupResourceShopParent");
        GameObject layoutObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
        layoutObject.transform.parent = popupObject.transform;
        
        PopupResourceShop popup = popupObject.AddComponent<PopupResourceShop>();
        popup.mPauseGame = true;
        popup.mCloseCallback = param.Callback;
        popup.backbuttonCallback += param.Callback;
        popup.mResource = param.Resource;
        popup.mCursorScreenPositions = param.cursorScreenPositions;
        
        if(param.Resource == Resource.Gem)
        {
            // Only gem shops can get the extension, and only when ads are configured or restoring
            // transactions is available.
            popup.hasExtension = Config.HasAds || GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable();
        }

        ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(param.Resource);
        Vector3 lowerLeftCorner = ScreenHelper.GetScreenLowerLeftCorner(true);
        Vector3 upperRightCorner = ScreenHelper.GetScreenUpperRightCorner(true);
        
        
        Action closeButtonCallback = delegate
        {
            // The close button and the gift module both end in ClosePopup, but the button only
            // acts while CanProcessInputs returns true.
            if(popup.CanProcessInputs())
            {
                popup.ClosePopup();   
            }
        };
        // close button        
        GameObject closeButton = CreateCloseButton( graphics.close, delegate
        {
            closeButtonCallback();
        }, popup.transform);
        ResourceShopLayout resourceShopLayout = layoutObject.GetComponent<ResourceShopLayout>();
        float extensionHeightPercentage = 0;
        // With an extension, the layout's HeightPercentage becomes 0.6. The strip takes 17.5% of
        // the free height when ads are visible, otherwise 15%.
        if(popup.hasExtension)
        {
            resourceShopLayout.HeightPercentage = 0.6f;
            extensionHeightPercentage = Config.GetAdVisibility()? 0.175f : 0.15f;
        }
        
        float totalWidth = upperRightCorner.x - lowerLeftCorner.x;
        float totalHeight = upperRightCorner.y - lowerLeftCorner.y;
        // The free area is 90% of the screen width left after the resource display and 90% of the
        // screen height. For example, a 10×6 screen with a display width of 2 gives 7.2×5.4.
        Vector3 whiteboxFreeWorldDimensions = new Vector3((totalWidth - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth()) * .9f, totalHeight * .9f , 0f);
        // The centre x is shifted left by half the display width. The centre y is raised by half
        // the extension's share of the free height. With 5.4 and 0.15, that is 0.5×5.4×0.15 =
        // 0.405.
        Vector3 center = new Vector3((lowerLeftCorner.x + upperRightCorner.x - GlobalGameObjects.ResourceDisplay.GetResourceDisplayWidth()) * .5f,
                                     (lowerLeftCorner.y + upperRightCorner.y) * .5f + (0.5f * whiteboxFreeWorldDimensions.y * extensionHeightPercentage) , 0);
        
        // The layout height is reduced by the extension's share. In the example, 5.4×0.85 = 4.59,
        // so the layout spans centre.y ± 2.295.
        resourceShopLayout.Initialize(new ResourceShopLayout.ResourceShopLayoutData(center, 
                                                                                    new Vector3(whiteboxFreeWorldDimensions.x,
                                                                                                popup.hasExtension ? whiteboxFreeWorldDimensions.y * (1-extensionHeightPercentage) : whiteboxFreeWorldDimensions.y,
                                                                                                whiteboxFreeWorldDimensions.z),
                                                                                    popup, closeButton, param.Resource));
        
        // The first grid module supplies defaultInputHandler, which OnPurchaseSuccess falls back
        // to for the gamepad highlight.
        FlexGridModule defaultModule = resourceShopLayout.GetModuleAtPosition(0, 0);
        if (defaultModule != null)
        {
            popup.defaultInputHandler = defaultModule.gameObject.GetComponentInChildren<InputHandler>();
        }
        
        // The module at grid position (0, 2) is wired to close the popup only when it is a
        // GiftModule.
        GiftModule gift = resourceShopLayout.GetModuleAtPosition(0, 2) as GiftModule;
        
        if (gift != null)
        {
            gift.PopupCloseAction = popup.ClosePopup;
        }
        
        if(popup.hasExtension)
        {
            // The strip's target height is the free height times its share (0.81 in the example).
            // Its anchor sits half the free height below the centre, at centre.y − 2.7. That is
            // 0.405 under the layout's lower edge at centre.y − 2.295.
            GameObject extension = popup.CreateExtension(whiteboxFreeWorldDimensions.y * (extensionHeightPercentage));
            extension.transform.parent = layoutObject.transform;
            extension.transform.position = new Vector3(center.x, center.y - whiteboxFreeWorldDimensions.y * 0.5f, center.z);
        }
        // analytics view event
        switch(param.Resource)
        {
        case Resource.Gem:
            GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_GEMS");
            break;
        case Resource.Petal:
            GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_STARS");
            break;
        case Resource.Wool:
            GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_WOOL");
            break;
        case Resource.Wood:
            GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_WOOD");
            break;
        case Resource.HappyStars:
            GoogleAnalyticsHandler.LogView("RESOURCE_SHOP_POPUP_STARS");
            break;
        }
        // Registration happens last, after the popup is fully built.
        GlobalGameObjects.InAppPurchaseManager.AddObserver(popup);
        return popup;
    }

    
    /// <summary>
    /// maxScale is the world height the strip should reach. The strip is built at unit scale and
    /// left collapsed; mMaxScale converts between the two sizes.
    /// </summary>
    private GameObject CreateExtension(float maxScale)
    {
        GameObject base_go = new GameObject("Extension");
        mMessageTween = base_go.AddComponent<TweenComponent>();
        // The tween component is kept after a run because the same component plays the opening and
        // later the closing animation.
        mMessageTween.destroyOnFinish = false;
        
        float width = ScreenHelper.GetScreenWorldWidth();
        Vector2 dim = new Vector2(width,.2f);
        // With a restore button, each bubble is half the screen width so the two fit side by side;
        // otherwise the single bubble is a fixed 1.5 wide.
        Vector2 shopBubbleSize = GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()? new Vector2(dim.x*0.5f,2*dim.y) : new Vector2(1.5f,2*dim.y);
        
        StretchBox backgroundBox = new StretchBox(dim.x*2.5f, 0.8f*dim.y, FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
        backgroundBox.gameObject.transform.parent = base_go.transform;
        // The background is 2.5 screen widths wide and shifted left by half that width, so it is
        // centred on the extension root.
        backgroundBox.gameObject.transform.localPosition = new Vector3(-0.5f*dim.x*2.5f,-0.25f*dim.y,0f);
        backgroundBox.gameObject.layer = LayerMask.NameToLayer("UI");
        
        
        
        /////// REMOVE ADS
        float buttonPadding = 0.365f;
        
        // Both buttons hang under this carrier so they can be shrunk together to 0.8 at the end.
        GameObject twoPartCarrier = new GameObject("Carrier");
        twoPartCarrier.transform.parent = base_go.transform;
        
        
        GameObject removeAdsButton = new GameObject("RemoveAds");
        removeAdsButton.transform.parent = twoPartCarrier.transform;
        removeAdsButton.transform.localPosition = new Vector3(0f,0f, -0.5f);
        removeAdsButton.layer = LayerMask.NameToLayer("UI");
        
        mRemoveAds = new StretchBox(shopBubbleSize.x, shopBubbleSize.y, buttonPadding,PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.ShopPriceTagMaterial(), true);
        mRemoveAds.gameObject.transform.parent = removeAdsButton.transform;
        // Offsetting by half the box width centres the box horizontally on its button object.
        mRemoveAds.gameObject.transform.localPosition = new Vector3(-0.5f * mRemoveAds.width, -0.5f * dim.y - 0.25f * buttonPadding, -0.5f);
        mRemoveAds.gameObject.layer = LayerMask.NameToLayer("UI");
        GemShopExtension removeAdsExt = removeAdsButton.AddComponent<GemShopExtension>();

        removeAdsExt.CreateSpinner(removeAdsButton.gameObject);
        removeAdsExt.identifier = InAppPurchaseData.Identifier.kRemoveAds;

        GameObject priceTag = removeAdsExt.CreatePriceTag(mRemoveAds.gameObject, shopBubbleSize);
        priceTag.transform.localPosition = new Vector3(0.6f * shopBubbleSize.x,0.03f,-0.75f);
        
        BoxCollider collider = removeAdsButton.AddComponent<BoxCollider>();
        
        collider.size = new Vector3(shopBubbleSize.x, shopBubbleSize.y,0.2f);
        
        ModularInputHandler inputHandler = removeAdsButton.AddComponent<ModularInputHandler>();
        // Both extension buttons use the same input priority of 12100.
        inputHandler.SetPriority(12100);
        ButtonInputHandler buttonHandler = removeAdsButton.AddComponent<ButtonInputHandler>();
        // Releasing the button hands the click to the remove-ads extension component, which was
        // given the kRemoveAds identifier above.
        buttonHandler.OnInputEnd += removeAdsExt.OnRemoveAdsClicked;
        
        // Actual content
        
        GameObject imgTextureGo = new GameObject("Icon");
        imgTextureGo.transform.parent = mRemoveAds.gameObject.transform;
        imgTextureGo.layer = LayerMask.NameToLayer("UI");
        SpriteRenderer spriteRenderer = imgTextureGo.AddComponent<SpriteRenderer>();
        spriteRenderer.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
        spriteRenderer.sprite = PopupConfiguration.RemoveAdsButton();
        imgTextureGo.transform.localScale = Vector3.one * 0.2f;
        // The icon is inset by half its own scaled width from the box's left edge and raised to
        // half the box's rendered height plus a little padding.
        imgTextureGo.transform.localPosition = new Vector3(0.5f*spriteRenderer.bounds.size.x, 0.5f * mRemoveAds.gameObject.GetComponent<MeshRenderer>().bounds.size.y + 0.125f * buttonPadding, -1.1f);
        
        GameObject textGo = new GameObject("Textbox");
        textGo.transform.parent = mRemoveAds.gameObject.transform;
        // The label width is the box width minus the icon width minus 30% of the padding; the
        // label is centred in that remaining space.
        float textBoxWidth = mRemoveAds.width - spriteRenderer.bounds.size.x - buttonPadding*0.3f;

        textGo.transform.localPosition = new Vector3(spriteRenderer.bounds.size.x + 0.5f*textBoxWidth, 0.675f * shopBubbleSize.y, - 1.15f);
        
        
        CCText header = Helper.CreateText(textGo, PopupConfiguration.ShopExtensionMaterial(), galrerel.Language.Get("T_REMOVE_ADS_HEADER"));
        Popup.FitTextBoxInSpace(header, textBoxWidth, mRemoveAds.height - buttonPadding*0.6f, 1);
        textGo.gameObject.layer = LayerMask.NameToLayer("UI");



        // The extension component gets the box and its label only after the text has been fitted.
        removeAdsExt.InitModule(mRemoveAds, header);
        
        // Restore Transactions
        if(GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()) 
        {
            // With two buttons, the remove-ads button moves left and the restore button right,
            // each by 0.275 of the screen width from the carrier's centre.
            removeAdsButton.transform.localPosition = new Vector3(-0.275f*dim.x,0f, -0.5f);
            
            
            GameObject restoreTransactionsButton = new GameObject("RestoreTransactions");
            restoreTransactionsButton.transform.parent = twoPartCarrier.transform;
            restoreTransactionsButton.transform.localPosition = new Vector3(0.275f*dim.x,0f, -0.5f);
            restoreTransactionsButton.layer = LayerMask.NameToLayer("UI");
            
            mRestoreStretchBox = new StretchBox(shopBubbleSize.x, shopBubbleSize.y, buttonPadding, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.ShopPriceTagMaterial(), true);
            mRestoreStretchBox.gameObject.transform.parent = restoreTransactionsButton.transform;
            mRestoreStretchBox.gameObject.transform.localPosition = new Vector3(-0.5f * mRestoreStretchBox.width, -0.5f * dim.y - 0.25f * buttonPadding, -0.5f);
            mRestoreStretchBox.gameObject.layer = LayerMask.NameToLayer("UI");
            mRestoreTransactionsExtension = restoreTransactionsButton.AddComponent<GemShopExtension>();
            
            mRestoreTransactionsExtension.CreateSpinner(restoreTransactionsButton.gameObject);
            mRestoreTransactionsExtension.identifier = InAppPurchaseData.Identifier.kRestoreTransactions;
            
            BoxCollider collider2 = restoreTransactionsButton.AddComponent<BoxCollider>();
            
            collider2.size = new Vector3(shopBubbleSize.x, shopBubbleSize.y,0.2f);
            
            ModularInputHandler inputHandler2 = restoreTransactionsButton.AddComponent<ModularInputHandler>();
            inputHandler2.SetPriority(12100);
            ButtonInputHandler buttonHandler2 = restoreTransactionsButton.AddComponent<ButtonInputHandler>();
            buttonHandler2.OnInputEnd += mRestoreTransactionsExtension.OnRestoreTransactionsClicked;
            
            // Actual content
            
            GameObject imgTextureGo2 = new GameObject("Icon");
            imgTextureGo2.transform.parent = mRestoreStretchBox.gameObject.transform;
            imgTextureGo2.layer = LayerMask.NameToLayer("UI");
            SpriteRenderer spriteRenderer2 = imgTextureGo2.AddComponent<SpriteRenderer>();
            spriteRenderer2.sharedMaterial = PopupConfiguration.ShopPriceTagMaterial();
            spriteRenderer2.sprite = PopupConfiguration.RestoreTransactionsButton();
            imgTextureGo2.transform.localScale = Vector3.one * 0.2f;
            imgTextureGo2.transform.localPosition = new Vector3(0.5f*spriteRenderer2.bounds.size.x, 0.5f * mRestoreStretchBox.gameObject.GetComponent<MeshRenderer>().bounds.size.y + 0.125f * buttonPadding, -1.1f);
            
            GameObject textGo2 = new GameObject("Textbox");
            textGo2.transform.parent = mRestoreStretchBox.gameObject.transform;
            
            float textBoxWidth2 = mRestoreStretchBox.width - spriteRenderer2.bounds.size.x - buttonPadding*0.3f;
            textGo2.transform.localPosition = new Vector3(spriteRenderer2.bounds.size.x + 0.5f*textBoxWidth2, imgTextureGo2.transform.localPosition.y, - 1.15f);

            CCText text = Helper.CreateText(textGo2, PopupConfiguration.ShopExtensionMaterial(), galrerel.Language.Get("T_RESTORE_TRANSACTIONS"));
            Popup.FitTextBoxInSpace(text, textBoxWidth2, mRestoreStretchBox.height - buttonPadding*0.6f, 1);
            textGo2.gameObject.layer = LayerMask.NameToLayer("UI");
            
            // adjust font size
            float fontScale = Mathf.Min(textGo.transform.localScale.x, text.transform.localScale.x);
            textGo.transform.localScale =  Vector3.one * fontScale;
            text.transform.localScale = Vector3.one * fontScale;
            mRestoreTransactionsExtension.InitModule(mRestoreStretchBox, text);
        }

        
        // This 0.8 scale is applied before mMaxScale is measured, so the measured box height
        // already includes it.
        twoPartCarrier.transform.localScale = Vector3.one*.8f;

        // For example, a target of 0.81 and a measured box height of 0.324 give mMaxScale = 2.5.
        mMaxScale = maxScale / mRemoveAds.gameObject.GetComponent<Renderer>().bounds.size.y;
        
        // finally scale the thing to the max size and back to 0
        base_go.transform.localScale = new Vector3(base_go.transform.localScale.x, 0f,base_go.transform.localScale.z);
        
        // The strip opens after a 0.25 s delay and takes 0.25 s to grow.
        StartCoroutine(this.OpenExtension(0.25f, true,0.25f));

        
        return base_go;
    }
    

    public Resource GetResourceType()
    {
        return mResource;
    }
    
    
    /// <summary>
    /// Waits the optional delay, starts the animation, then waits the animation's length before
    /// recording the new state. Every wait uses Helper.WaitForRealSeconds.
    /// </summary>
    private IEnumerator OpenExtension(float time, bool open, float invoke = 0)
    {

        if(invoke > 0)
        {
            yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
        }
        PlayExtensionAnimation(time,open);
        
        yield return StartCoroutine(Helper.WaitForRealSeconds(time));
        mExtensionOpened = open;
    }

    /// <summary>
    /// Opening grows the y scale from 0 to mMaxScale with an elastic ease, and closing shrinks it
    /// linearly.
    /// </summary>
    public void PlayExtensionAnimation(float time, bool open)
    {
        
        bool state = true;
        if(open)
        {
            state = true;
            StartCoroutine(mMessageTween.Run(new Tween[]{new TweenValueScale(mMessageTween.gameObject.transform, new Vector3(1f,0f,1f) * mMaxScale, Vector3.one * mMaxScale, time, Tween.TweenType.kTweenElasticOut)}));
        }
        else
        {
            state = false;
            StartCoroutine(mMessageTween.Run(new Tween[]{new TweenValueScale(mMessageTween.gameObject.transform, Vector3.one * mMaxScale, new Vector3(1,0f,1f) * mMaxScale, time, Tween.TweenType.kTweenLinear)}));
            
        }
        // Colliders are switched at the start of the animation, inactive ones included. Buttons
        // become clickable as soon as the strip starts opening and stop responding as soon as it
        // starts closing.
        Collider[] colliders = mMessageTween.GetComponentsInChildren<Collider>(true);
        for(int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = state;
        }
    }
    
    public void OnPurchaseSuccess()
    {
        // The strip closes in 0.15 s only when it was built and restoring transactions is not
        // available.
        if(hasExtension && !GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable()) 
        {
            StartCoroutine(this.OpenExtension(0.15f,false));
            
            GamepadUIBaseInputHandler gamepadUIHandler = GetComponent<GamepadUIBaseInputHandler>();
            
            // A claimed gamepad index of zero or more means a gamepad drives the UI. If its
            // highlight is on one of the strip's handlers, it moves to defaultInputHandler,
            // because those handlers lose their colliders.
            if (gamepadUIHandler.GetClaimedGamepadIndex() >= 0)
            {
                InputHandler[] iHandlers = mMessageTween.GetComponentsInChildren<InputHandler>(true);
                
                InputHandler highlightedHandler = gamepadUIHandler.GetHighlightedInputHandler();
                
                for (int i = 0; i < iHandlers.Length; i++)
                {
                    if (highlightedHandler == iHandlers[i])
                    {
                        gamepadUIHandler.HighlightInputHandler(defaultInputHandler);
                        break;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Required by IPurchaseObserver; a failed purchase leaves the popup unchanged.
    /// </summary>
    public void OnPurchaseFailure()
    {
    }
    
    /// <summary>
    /// Required by IPurchaseObserver; item information updates are not handled here.
    /// </summary>
    public void OnItemInformationUpdated()
    {
    }
}
