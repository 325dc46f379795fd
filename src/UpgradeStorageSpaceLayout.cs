/*
 * Shows a storage-full popup that follows a resource on screen. InternalInit builds the frame and
 * title, starts a coroutine that keeps the layout beside the resource's screen position, and shows
 * every resource in the display. When the resource is collected or its transform is gone, the
 * coroutine closes the popup. OnDestroy releases the display's resources unless the app is
 * quitting or a scene is loading.
 */
using UnityEngine;
using System.Collections;
using calrivan.WeatherEngine;
using System.Collections.Generic;
using galrerel;

/**
 * Layout representation of the shop content containing different ResourceProductionModules
 */
public class UpgradeStorageSpaceLayout : FlexGridLayout
{
    public Sprite closeStretchBox;
    public Material TitleMaterial;
    public Color textColor;
    public Color outlineColor;
    public float maxTextHeight;
    public Vector2 textOffset;

	private Resource mResourceType; // this defines, which resource this shop is handling
    /// <summary>
    /// Stays zero until CreateBackground sets it to the layout size. GetLockedPosition uses it for
    /// the side offset and the vertical clamp.
    /// </summary>
    Vector2 contentSize = Vector2.zero;
    Camera worldCam;
    Camera uiCam;
    // initializes the layout component, calculates the size based on given parameters
    // sets popup transform, creates background, StretchBox and the title text
    protected override void InternalInit(FlexGridLayoutData data)
    {
        UpgradeStorageSpaceLayoutData shopData = data as UpgradeStorageSpaceLayoutData;
        if (shopData != null)
        {
            // The cameras are stored first because GetLockedPosition converts between the world
            // view and the UI view.
            worldCam = GlobalGameObjects.CameraController.GetComponent<Camera>();
            uiCam = GlobalGameObjects.UICamera;
            mResourceType = shopData.resourceType;
            popup = shopData.popup;
            borderSize = shopData.size.y / Config.GetAvailableScreenHeight (true) / 1.75f * 0.7f;
            CreateBackground(shopData.backButton, shopData.resourceType);
            CreateTitle();
            // Started after CreateBackground so that contentSize is already set when the
            // coroutine's first step positions the layout.
            StartCoroutine(LockToTransform(shopData.resourceInputHandler));
            GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
        }
    }

    // keeps the layout next to the resource until it is collected or gone, then closes the popup
    protected virtual IEnumerator LockToTransform(ResourceInputHandler resourceInputHandler)
    {
        Transform trans = resourceInputHandler.transform;
        // A destroyed transform compares equal to null in Unity, so the loop also ends when the
        // resource object is removed.
        while (!resourceInputHandler.isCollected && trans != null)
        {
            transform.position = GetLockedPosition(resourceInputHandler);
            yield return null;
        }

        popup.ClosePopup();

        yield return null;
    }

    public Vector3 GetLockedPosition(ResourceInputHandler resourceInputHandler)
    {
        // Only the x component is used for the side shift. It is half the content width, scaled by
        // this layout's x scale.
        Vector3 horizontalOffset = Vector3.right * contentSize.x * 0.5f * transform.localScale.x;
        float yOffset = ScreenHelper.GetScreenLowerLeftCorner(false).y;

        // Projects the resource through the world camera to screen pixels, then back through the
        // UI camera. This yields a UI-space point over the resource.
        Vector3 screenPos = worldCam.WorldToScreenPoint(resourceInputHandler.transform.position);
        Vector3 pos = uiCam.ScreenToWorldPoint(screenPos);
        // A resource on the left half of the screen puts the popup to its right, and otherwise to
        // its left, so the popup moves toward the screen center.
        if (screenPos.x < Screen.width/2)
        {
            pos.x += horizontalOffset.x;
        } else
        {
            pos.x -= horizontalOffset.x;
        }

        pos.y += horizontalOffset.y;

        // Keeps the whole content height on screen. With a content height of 4, a yOffset of -5
        // and a screen height of 10, y is clamped to between -3 and 3.
        pos.y = Mathf.Clamp(pos.y, (contentSize.y / 2 + yOffset), (ScreenHelper.GetScreenWorldHeight(true) - contentSize.y / 2) + yOffset);
        // A fixed z of -2.5 places the popup in front, no matter what depth the resource has.
        pos.z = -2.5f;
        return pos;


    }
    // initializes a module in the layout
    protected override void InitModule(FlexGridModule module)
    {
        // The resource type assigned here is the one InternalInit stored from the layout data.
        base.InitModule(module);

        if (module != null)
        {
            // make sure, the config is setup correctly
            if (module is ResourceShopModule)
                (module as ResourceShopModule).ResourceType = mResourceType;
        }
    }
 
    // creates the background StretchBoxes in the correct size (outside and inside)
    // also, places the backButton into the correct corner
    void CreateBackground(GameObject backButton, Resource resoruceType)
    {
        Material material = new Material(BackgroundMaterial);
        ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resoruceType);
        StretchBox stretchBox = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBoxBackground, material);
        stretchBox.gameObject.transform.parent = this.transform;
        stretchBox.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, 0);
        stretchBox.gameObject.layer = this.gameObject.layer;

        StretchBox stretchBox2 = new StretchBox(mLayoutSize.x, mLayoutSize.y, borderSize, StretchBox, material);
        stretchBox2.gameObject.transform.parent = this.transform;
        stretchBox2.gameObject.transform.localPosition = new Vector3(-mLayoutSize.x / 2, -mLayoutSize.y / 2, -0.05f);
        stretchBox2.gameObject.layer = this.gameObject.layer;
        stretchBox2.SetColor(graphics.popupColor);

        // The close box is a square a third of the border wide, placed so that it reaches the
        // layout's top-right corner, with the back button centered inside it.
        StretchBox stretchBackButton = new StretchBox(borderSize / 3, borderSize / 3, borderSize / 3, closeStretchBox, material);
        stretchBackButton.gameObject.transform.parent = this.transform;
        stretchBackButton.gameObject.transform.localPosition = new Vector3(mLayoutSize.x / 2 - borderSize / 3, mLayoutSize.y / 2 - borderSize / 3, -0.05f);
        stretchBackButton.gameObject.layer = this.gameObject.layer;
        stretchBackButton.SetColor(graphics.buttonColor);

        // CLOSE BUTTON
        backButton.transform.parent = this.transform;
        backButton.transform.localPosition = new Vector3(mLayoutSize.x / 2 - borderSize / 6, mLayoutSize.y / 2 - borderSize / 6, -0.1f);
        backButton.transform.localScale = Vector3.one * borderSize * 0.275f;
        contentSize = new Vector2(mLayoutSize.x, mLayoutSize.y);
    }

    // creates the graphical title object, containing a centered but clamped textmesh with desired translation above the given position
    void CreateTitle()
    {
        string textBoxText = Language.Get("T_MESSAGE_RESOURCE_STORAGE_FULL"); 

        GameObject textBox = new GameObject("Title");
        textBox.transform.parent = this.transform;
        textBox.layer = LayerMask.NameToLayer("UI");
        CCText text = textBox.AddComponent<CCText>();
        // Sets a fixed text width before the text is assigned. The first scale then targets
        // maxTextHeight alone, and FitTextBoxInSpace adjusts the fit afterwards.
        text.Width = 100;
        text.Text = textBoxText;
        text.Alignment = CCText.AlignmentMode.Center;
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        text.GetComponent<Renderer>().sharedMaterial = TitleMaterial;
        text.Font = BitmapManager.GetFont(TitleMaterial);
        text.Color = textColor;
        text.mesh.RecalculateBounds();
        textBox.transform.localScale = Vector3.one * (maxTextHeight / text.mesh.bounds.size.y);
        // Like the shop title, but the top padding is scaled by 0.95 and the y offset by
        // HeightPercentage.
        textBox.transform.localPosition = new Vector3(0, mLayoutSize.y * 0.5f - padding.top * 0.95f + maxTextHeight * 0.5f + textOffset.y * HeightPercentage, -0.1f);
        Popup.FitTextBoxInSpace(text, 0.98f, 0.18f, 0.1f);
        GameObject shadow = Helper.CreateTextShadow(textBox, TextBackgroundBig, new Vector2(-0, -0.01f), 0f, new Color(0.133f, 0.314f, 0.455f, 1.0f));
        GameObject framing = Helper.CreateTextShadow(textBox.gameObject, TextShadowBig, new Vector2(-0, -0.02f), -0.1f);
        framing.transform.Translate(0.0f, 0.0f, 0.01f);
    }

    void OnDestroy()
    {
        // Pairs with ShowAllResources in InternalInit, but is skipped during application quit or
        // scene loading.
        if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
        {
            GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
        }
    }

    /// <summary>
    /// Adds the resource handler that the popup follows to the shop's popup, back button and
    /// resource type. All are set only by the constructor.
    /// </summary>
    public class UpgradeStorageSpaceLayoutData : FlexGridLayoutData
    {
        public UpgradeStorageSpaceLayoutData(Vector3 _center, Vector3 _size, Popup _popup, GameObject _backButton, Resource _resourceType, ResourceInputHandler _resourceInputHandler) :
		    base(_center, _size)
        {
            popup = _popup;
            backButton = _backButton;
            resourceType = _resourceType;
            resourceInputHandler = _resourceInputHandler;
        }

        public Popup popup
        {
            get;
            private set;
        }

        public GameObject backButton
        {
            get;
            private set;
        }

        public Resource resourceType
        {
            get;
            private set;
        }

        public ResourceInputHandler resourceInputHandler
        {
            get;
            private set;
        }

    }
}
