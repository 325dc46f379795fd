/*
 * Builds a popup where the player picks an environment and pays HappyStars for ones that are for
 * sale. Create pauses if asked and builds every part under one root at unscaled size. It then
 * scales the root by the available screen height and places it below the experience bubble.
 * CreateSelection makes one nested Environment card for each environment except the current one
 * and adds them to a horizontally scrolling row. Each card builds the visuals for all of its
 * states up front, and UpdateDisplay shows the set that matches the environment's current state.
 * Start pins the HappyStars display visible and ClosePopup releases it, so the two must stay
 * paired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PopupSupportsResourceBar]
public class PopupEnvironmentSelection : Popup
{
    /// <summary>
    /// Set from the creation parameters in Create and invoked once the fade-out finishes; it may be
    /// null.
    /// </summary>
    private System.Action mFadeOutFinishedAction;
    /// <summary>
    /// Filled by CreateSelection in display order and walked by UpdateDisplays.
    /// </summary>
    private List<Environment> mEnvironments = new List<Environment>();

    /// <summary>
    /// Width is in units of available screen height, because Create later multiplies the root's
    /// scale by that same factor; e.g. a visible world width of 10 with a factor of 5 gives x = 2,
    /// which spans the screen again after scaling. Height is fixed at 1.6 and the value is
    /// recomputed on every read.
    /// </summary>
    protected static Vector2 SIZE
    {
        get
        {
            Vector3 lowerLeftCorner = ScreenHelper.GetScreenLowerLeftCorner(true);
            return new Vector2((ScreenHelper.GetScreenUpperRightCorner(true, false).x - lowerLeftCorner.x) / Config.GetAvailableScreenHeight(true), 1.6f);
        }
    }

    /// <summary>
    /// Keeps the HappyStars display from being hidden while the popup is open; ClosePopup turns
    /// hiding back on.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        GlobalGameObjects.ResourceDisplay.ShowResource(Resource.HappyStars);
        GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, false);
    }

    /// <summary>
    /// Reuses any input handler already on the object and adds a scrollable one only when none
    /// exists, then lets it open the resource shop in either case.
    /// </summary>
    protected override PopupInputhandler AddPopupInputhandler()
    {
        PopupInputhandler popupInputhandler = base.GetComponent<PopupInputhandler>();
        if (popupInputhandler == null)
        {
            popupInputhandler = base.gameObject.AddComponent<ScrollablePopupInputHandler>();
        }

        popupInputhandler.CanOpenResourceShop(true);
        return popupInputhandler;
    }

    /// <summary>
    /// Order matters: children are laid out at unit scale, then the root is scaled and moved, and
    /// only then is the scroll area's default position read, so it records the final world
    /// position.
    /// </summary>
    public static Popup Create(PopupQueue.PopupEnvironmentSelectionParameters param)
    {
        // Set Bubble on "Pause"
        if (param.ShouldPause)
            Popup.StopTimeScale();

        // Get popup size in regard to the screen
        Vector2 size = SIZE;

        int layer = LayerMask.NameToLayer("UI");

        // Margin to the borders in world units
        float borderDistance = 0.25f;

        // Shared by all popup elements since they use the same transform
        GameObject rootObject = new GameObject("PopupRoot");
        PopupEnvironmentSelection popup = rootObject.AddComponent<PopupEnvironmentSelection>();
        popup.mPauseGame = param.ShouldPause;

        // The background is twice SIZE.x wide. The offsets of minus half its width and half its
        // height, the pattern used for every StretchBox here, centre it on the root.
        GameObject backgroundObject = popup.CreateBackground(new Vector2(size.x * 2, size.y), borderDistance);
        backgroundObject.transform.parent = rootObject.transform;
        backgroundObject.transform.localPosition = new Vector3(-size.x, -size.y * 0.5f, 0.0f);

        // Shared vertical inset for the icon, back button and title row, and passed negated to
        // CreateSelection to push the cards down by the same amount.
        float titleOffsetY = 0.075f;

        // Icon height is size.y * 0.225, which is 0.36 with the fixed height of 1.6.
        GameObject iconObject = popup.CreateIcon(param.CategoryIcon, param.ButtonBackground, size.y * (0.15f + 0.075f));
        float renderWidth = iconObject.GetComponent<Renderer>().bounds.size.x;
        iconObject.transform.parent = rootObject.transform;
        // Places the icon's centre halfway between the background's left edge and the root,
        // shifted right by half its own width.
        iconObject.transform.localPosition = new Vector3((-size.x + renderWidth) * 0.5f, size.y * 0.5f - titleOffsetY, -0.15f);

        GameObject buttonObject = popup.CreateBackButton(param.BackButton, param.ButtonBackground, size.y * 0.15f);
        float rendererWidth = buttonObject.GetComponentInChildren<Renderer>().bounds.size.x;
        buttonObject.transform.parent = rootObject.transform;
        // Puts the button to the right of the icon: icon centre plus half of each width plus 0.025
        // leaves a 0.025 gap between their edges. A z of -0.175 puts it in front of the icon at
        // -0.15.
        buttonObject.transform.localPosition = new Vector3(iconObject.transform.localPosition.x + (renderWidth + rendererWidth) * 0.5f + 0.025f, size.y * 0.5f - titleOffsetY, -0.175f);

        // The button handler's collider extent is used as an x position. Title width is the screen
        // width minus twice the gap from the screen's left edge to that position; e.g. width 10,
        // left edge -5, cornerX -3 gives 10 - 4 = 6.
        float cornerX = buttonObject.GetComponentInChildren<ModularInputHandler>().maxColliderDimensions.x;
        float screenCornerX = ScreenHelper.GetScreenLowerLeftCorner(true).x;
        float titleWidth = ScreenHelper.GetScreenWorldWidth() - ((cornerX - screenCornerX) * 2);
        GameObject titleObject = popup.CreateTitle(galrerel.Language.Get("T_SCENARIO_TITLE"), size.y * 0.08f, titleWidth);
        titleObject.transform.parent = rootObject.transform;
        titleObject.transform.localPosition = new Vector3(0.0f, size.y * 0.5f - titleOffsetY, -0.1f);

        // Height left for the cards below the title row; e.g. 1.6 - 0.075 - 0.18 - 0.2 = 1.145
        // with a 0.36-wide icon, which gives cards 0.916 wide.
        float remainingHeight = size.y - titleOffsetY - renderWidth * 0.5f - 0.2f;
        GameObject selectionObject = popup.CreateSelection(new Vector2(remainingHeight * 0.8f, remainingHeight), -titleOffsetY);
        selectionObject.transform.parent = rootObject.transform;
        selectionObject.transform.localPosition = Vector3.zero;

        // Scale the root to variable screen resolution
        rootObject.transform.localScale *= Config.GetAvailableScreenHeight(true);

        // Align the popup with the hard criteria of the bubble, the resource bar and the screen
        Vector3 screenSpace = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.5f, 0.0f));
        // Lowers the centre by the bubble's height so the popup does not cover it.
        screenSpace.y -= GlobalGameObjects.ExperienceDisplay.GetBubbleSize().y;
        // Fixed depth in front of the regular UI.
        screenSpace.z = -1.5f;
        rootObject.transform.position = screenSpace;

        ScrollAreaModule foreground = selectionObject.GetComponentInChildren<ScrollAreaModule>();
        // Must run after the root is scaled and positioned, otherwise the stored default would be
        // the pre-layout position.
        foreground.SetDefaultPosition(foreground.transform.position);

        // Without includeInactive this skips inactive objects, which is why each Environment card
        // assigns its own layers before hiding its unused parts.
        foreach (Transform trans in rootObject.GetComponentsInChildren<Transform>())
            trans.gameObject.layer = layer;

        // Runs in OnFadeOutFinished, after the close animation rather than at the moment of
        // closing.
        popup.mFadeOutFinishedAction = param.Callback;

        return popup;
    }

    /// <summary>
    /// Passes borderDistance straight through as the StretchBox's third argument and returns the
    /// box's GameObject, positioned by the caller.
    /// </summary>
    protected override GameObject CreateBackground(Vector2 size, float borderDistance)
    {
        StretchBox box = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.EnvironmentBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);

        return box.gameObject;
    }

    /// <summary>
    /// Builds a "Title" parent with a "Main" text child. The text is fitted into width and height,
    /// then scaled so its mesh height equals height exactly, and two shadows are added behind it.
    /// </summary>
    protected GameObject CreateTitle(String headline, float height, float width)
    {
        //
        // Measurements
        //
        const float shadowOffset = 0.04f;

        //
        // Add GameObjects
        //
        GameObject title = new GameObject("Title");

        // Create main CCText object
        GameObject main = new GameObject("Main");

        CCText text = main.AddComponent<CCText>();
        text.transform.parent = title.transform;

        text.Text = galrerel.Language.Get(headline);
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        text.Width = 17.5f;
        text.Alignment = CCText.AlignmentMode.Center;

        text.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.EnvironmentTitleMaterial();
        text.Font = BitmapManager.GetFont(PopupConfiguration.EnvironmentTitleMaterial());

        text.Color = Color.white;
        // Bounds are refreshed after the text and font change so that fitting and the scale below
        // measure the new text.
        text.mesh.RecalculateBounds();

        FitTextBoxInSpace(text, width, height, 0.2f);

        // Uniform scale that makes the rendered height equal height; e.g. a mesh 2 high with
        // height 0.128 gets scale 0.064.
        text.gameObject.transform.localScale = Vector3.one * (height / text.mesh.bounds.size.y);
        text.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);

        // The first shadow is tinted and offset by a third of shadowOffset, about 0.013 down.
        Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0.0f, -shadowOffset * 0.33f), 0.0f, new Color(0.262745f, 0.117647f, 0.329412f, 1.0f));
        // The second shadow uses the full 0.04 offset and is pushed 0.01 further back so it draws
        // behind the first.
        GameObject shadow = Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -shadowOffset), 0.0f);
        shadow.transform.Translate(0.0f, 0.0f, 0.01f);

        return title;
    }

    /// <summary>
    /// The background sprite is the root and the icon is a child just in front of it. Only the root
    /// is scaled, so the icon keeps its native size relative to the background.
    /// </summary>
    protected GameObject CreateIcon(Sprite iconSprite, Sprite backgroundSprite, float height)
    {
        GameObject iconBackground = new GameObject("IconBackground");
        SpriteRenderer iconBackgroundRenderer = iconBackground.AddComponent<SpriteRenderer>();
        iconBackgroundRenderer.sprite = backgroundSprite;

        GameObject icon = new GameObject("Icon");
        icon.transform.parent = iconBackground.transform;
        icon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);

        SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
        iconRenderer.sprite = iconSprite;

        // Scale both to height
        iconBackground.transform.localScale = Vector3.one * (height / iconBackgroundRenderer.bounds.size.y);

        return iconBackground;
    }

    /// <summary>
    /// Only the background carries the input handler, whose action closes the popup; its priority
    /// 12100 matches the cards' priority in MakeButton. The returned root stays unscaled while the
    /// background inside it is scaled to height.
    /// </summary>
    protected GameObject CreateBackButton(Sprite buttonSprite, Sprite backgroundSprite, float height)
    {
        GameObject buttonRoot = new GameObject("ButtonRoot");

        // Create the background with the inputhandler to close the popup
        GameObject background = BasicButton.CreateButton("ButtonBackground", backgroundSprite, () => { ClosePopup(); }, buttonRoot.transform, 12100.0f, true);

        GameObject buttonObject = new GameObject("Button");
        buttonObject.transform.parent = background.transform;
        buttonObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);

        SpriteRenderer buttonRenderer = buttonObject.AddComponent<SpriteRenderer>();
        buttonRenderer.sprite = buttonSprite;

        // Scale it to the same height as the progress icon
        background.transform.localScale = Vector3.one * (height / background.GetComponent<Renderer>().bounds.size.y);

        return buttonRoot;
    }

    protected GameObject CreateSelection(Vector2 size, float offsetY)
    {
        EnvironmentData[] environmentData = GlobalGameObjects.EnvironmentsManager.environments;

        // Remove the current environment to show it at the center of the selection popup
        EnvironmentData[] environments = new EnvironmentData[environmentData.Length -1];
        Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        int j = 0;

        for (int i = 0; i < environmentData.Length; i++)
        {
            if (environmentData[i].environmentType != currentEnvironment)
            {
                environments[j] = environmentData[i];
                ++j;
            }
        }

        // Spacing between slots; each slot is 1.0 wide whatever the actual card width is.
        float margin = 0.075f;
        float environmentSize = 1.0f;

        // Compress in case of small numbers of environments
        if ((environments.Length * (environmentSize + margin)) + margin < SIZE.x)
            margin = (SIZE.x - environments.Length * environmentSize) / (environments.Length + 1);

        GameObject root = new GameObject("SelectionRoot");
        BoxCollider collider = root.AddComponent<BoxCollider>();
        collider.size = new Vector3(SIZE.x, SIZE.y, FONT_SIZE_TEXT);
        // The scroll module moves this child; the root and its collider stay fixed.
        GameObject foreground = new GameObject("ScrollArea");
        foreground.transform.parent = root.transform;
        foreground.transform.localPosition = Vector3.zero;

        // How far the row overflows the popup, in scaled units, and zero when it fits; e.g. three
        // slots: 3 * 1.075 + 0.075 - 2 = 1.3, times the screen-height factor.
        float offsetLength = Mathf.Max(((environments.Length * (1.0f + margin) + margin) - SIZE.x) * Config.GetAvailableScreenHeight(true), 0.0f);

        root.AddComponent<ModularInputHandler>();
        ScrollAreaModule scroll = root.AddComponent<ScrollAreaModule>();
        // Scrolls the ScrollArea child horizontally across a range of offsetLength.
        scroll.Init(foreground.transform, ScrollAreaModule.ScrollDirection.kScrollHorizontal, 0.5f, offsetLength, null, false);

        for (int i = 0; i < environments.Length; i++)
        {
            // Neighbouring cards tilt in opposite directions by 5 degrees.
            float angle = i % 2 == 0 ? 5.0f : -5.0f;

            // i is always below the length, so the modulo returns i.
            EnvironmentData data = environments[i % environments.Length];
            Environment environment = new Environment(this, size, angle, data, scroll);
            environment.transform.parent = foreground.transform;

            float additionalOffset = 0.0f;

            // An odd-indexed card that follows an active environment is nudged 0.05 to the right.
            if (((i % 2 == 1) && (environments[(i - 1) % environments.Length].GetState() == EnvironmentData.State.kStateActive)))
                additionalOffset = 0.05f;

            // Slot centre measured from the popup's left edge; e.g. SIZE.x 2 and margin 0.075 put
            // card 0 at -1 + 0.5 + 0.075 = -0.425 and card 1 at 0.65. A single card with margin
            // 0.5 lands at 0, centred.
            environment.transform.localPosition = new Vector3(-SIZE.x * 0.5f + environmentSize * 0.5f + margin + i * (environmentSize + margin) + additionalOffset, offsetY, -0.1f);

            mEnvironments.Add(environment);
        }

        return root;
    }

    /// <summary>
    /// Grows the vertical scale along a quarter sine from 0 to 1; halfway through it is about
    /// 0.707.
    /// </summary>
    protected override void UpdateFadeIn(float percentage)
    {
        mRoot.transform.localScale = new Vector3(1.0f, Mathf.Sin(Mathf.PI * percentage * 0.5f), 1.0f);
    }

    protected override void UpdateFadeOut(float percentage)
    {
        // sin(pi/2 + x) equals cos(x), so the scale falls from 1 to 0. The clamp absorbs tiny
        // negative float results at the end.
        mRoot.transform.localScale = new Vector3(1.0f, Mathf.Clamp01(Mathf.Sin(Mathf.PI * 0.5f + Mathf.PI * percentage * 0.5f)), 1.0f);
    }

    protected override void OnFadeOutFinished()
    {
        if (mFadeOutFinishedAction != null)
            mFadeOutFinishedAction.Invoke();
    }

    /// <summary>
    /// Called by the back button and by card clicks. It removes the popup, runs the cancel callback
    /// held by the base class if set, and undoes the pin from Start.
    /// </summary>
    public override void ClosePopup()
    {
        RemovePopup(this.gameObject);

        if (mCancelCallback != null)
            mCancelCallback.Invoke();

        GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, true);
    }

    /// <summary>
    /// Refreshes every card from current environment data, for example after a purchase made
    /// elsewhere.
    /// </summary>
    public void UpdateDisplays()
    {
        for (int i = 0; i < mEnvironments.Count; i++)
            mEnvironments[i].UpdateDisplay();
    }

    /// <summary>
    /// The returned delegate acts only while the popup is open and not yet closed, so input
    /// arriving after closing runs neither the callback nor a second close.
    /// </summary>
    private ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(System.Action callback)
    {
        return () =>
        {
            if(mOpened && !mClosed)
            {
                if (callback != null)
                    callback.Invoke();

                ClosePopup();
            }
        };
    }

    /// <summary>
    /// A plain class that owns one card GameObject and keeps handles to the parts UpdateDisplay
    /// switches on and off.
    /// </summary>
    public class Environment
    {
        /// <summary>
        /// Assigned at the end of the constructor. UpdateDisplay and the click handlers use it to
        /// fetch fresh data, so the card follows current state instead of the data passed in.
        /// </summary>
        private Environments mEnvironment;
        private PopupEnvironmentSelection mPopup;
        private GameObject mActiveBackground;
        private GameObject mDefaultBackground;
        private GameObject mPriceLabel;
        private GameObject mUnlockLabel;
        private SpriteRenderer mIconRenderer;

        public Environment(PopupEnvironmentSelection popup, Vector2 size, float angle, EnvironmentData data, ScrollAreaModule scrollModule)
        {
            mPopup = popup;

            //
            // Get all needed graphical resources from the configuration and default resource folders
            //
            Sprite stretchboxFront = PopupConfiguration.EnvironmentStretchboxFront();
            Sprite stretchboxBack = PopupConfiguration.EnvironmentStretchboxBack();
            Sprite stretchboxActive = PopupConfiguration.EnvironmentStretchboxActive();
            Sprite priceTagBackgroundBoxSmall = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmall;
            Sprite priceTagBackgroundBoxSmallForeground = GlobalGameObjects.ShopHud.priceTagBackgroundBoxSmallForeground;
            // A new copy of the material per card, shared by both of its backgrounds.
            Material spriteMaterialColored = new Material(PopupConfiguration.UnlitColorMaterial());
            Material spriteMaterialBlurred = GlobalGameObjects.PopupProvider.materialStretchbox;

            //
            // Define the size of the box in regard to the rotation angle to fill the available space
            //
            float boxWidth = size.x * 0.9f / (Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * angle)) + Mathf.Abs(Mathf.Cos(Mathf.Deg2Rad * angle)));

            //
            // Create the selection box environment object
            //
            gameObject = new GameObject(data.GetEnumIdentifier() + "_Root");
            GameObject backgroundRoot = new GameObject("BackgroundRoot");
            backgroundRoot.transform.parent = gameObject.transform;

            GameObject box = new GameObject("StretchboxRoot");
            box.transform.parent = backgroundRoot.transform;
            box.transform.localPosition = Vector3.zero;

            // Create the different backgrounds for the different states
            //
            CreateDefaultBackground(box, boxWidth, data, stretchboxBack, stretchboxFront, spriteMaterialColored);
            CreateActiveBackground(box, boxWidth, stretchboxActive, spriteMaterialColored);

            // Creates the title and icon of the environment
            CreateTitle(gameObject, data, size);
            CreateIcon(backgroundRoot, data, size);
            // Lowers the backdrop and icon by 30% of the card's extra height to leave room for the
            // title; e.g. (1.145 - 0.916) * 0.3 is about 0.069.
            backgroundRoot.transform.localPosition = new Vector3(0.0f, -(size.y - size.x) * 0.3f, 0.0f);

            // Create the inputhandlers for the buttons on the icon
            MakeButton(size, scrollModule);

            //
            // Create the price label and unlock label for the two kind of situations
            //
            Vector2 priceTagSize = new Vector2(0.4f, 0.2f);
            float labelMargin = 0.033f;
            // The price label and unlock label share one spot below the box and are never shown
            // together.
            CreatePriceLabel(box, data, boxWidth, priceTagSize, labelMargin, priceTagBackgroundBoxSmall, priceTagBackgroundBoxSmallForeground, spriteMaterialBlurred);

            Vector2 unlockSize = new Vector2(0.85f, 0.275f);
            CreateUnlockLabel(box, data, boxWidth, unlockSize, priceTagBackgroundBoxSmallForeground, priceTagBackgroundBoxSmall, spriteMaterialBlurred);

            // Rotate the box after all objects were added since they are linked to the rotated set of axis
            box.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);

            // Switch all layers to the UI Layer
            int layer = LayerMask.NameToLayer("UI");

            // Layers are set before UpdateDisplay deactivates parts, because this lookup skips
            // inactive objects.
            foreach (Transform trans in gameObject.GetComponentsInChildren<Transform>())
                trans.gameObject.layer = layer;

            mEnvironment = data.environmentType;

            // Update the current activation state of the environment
            UpdateDisplay();
        }

        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }

        #region Setup creation

        /// <summary>
        /// Back sprite plus a front sprite tinted with the environment's colour, 0.05 nearer. The
        /// front is a child of the back, so toggling mDefaultBackground hides both.
        /// </summary>
        protected void CreateDefaultBackground(GameObject root, float boxWidth, EnvironmentData data, Sprite stretchboxBack, Sprite stretchboxFront, Material material)
        {
            // First a background stretchbox with background sprite
            StretchBox backgroundBox = new StretchBox(boxWidth, boxWidth, 0.2f, stretchboxBack, material, false);
            backgroundBox.gameObject.transform.parent = root.transform;
            backgroundBox.gameObject.transform.localPosition = new Vector3(-boxWidth * 0.5f, -boxWidth * 0.5f, 0.0f);
            mDefaultBackground = backgroundBox.gameObject;

            // Then with primary stretchbox sprite
            StretchBox middleBox = new StretchBox(boxWidth, boxWidth, 0.2f, stretchboxFront, material, false);
            middleBox.SetColor(data.iconBackgroundColor);
            middleBox.gameObject.transform.parent = backgroundBox.gameObject.transform;
            middleBox.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
        }

        /// <summary>
        /// The same size and position as the default background, shown instead of it when the
        /// environment is active.
        /// </summary>
        protected void CreateActiveBackground(GameObject root, float boxWidth, Sprite stretchboxActive, Material material)
        {
            StretchBox backgroundBox = new StretchBox(boxWidth, boxWidth, 0.2f, stretchboxActive, material, false);
            backgroundBox.gameObject.transform.parent = root.transform;
            backgroundBox.gameObject.transform.localPosition = new Vector3(-boxWidth * 0.5f, -boxWidth * 0.5f, 0.0f);
            mActiveBackground = backgroundBox.gameObject;
        }

        protected void CreateTitle(GameObject root, EnvironmentData data, Vector2 size)
        {
            GameObject title = new GameObject("Title");
            title.transform.parent = root.transform;
            CCText text = title.AddComponent<CCText>();
            title.AddComponent<LocalizedCCText>();

            // Set Fonts and according materials
            text.GetComponent<Renderer>().material = PopupConfiguration.EnvironmentIconTitleMaterial();

            // Center
            text.Alignment = CCText.AlignmentMode.Center;
            text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

            // Text to display
            text.Text = data.GetName();

            // Fit to space
            FitTextBoxInSpace(text, size.x, size.y * 0.25f, 0.15f);
            // Centres the title in the top quarter of the card: 0.5 - 0.25 + 0.125 gives y =
            // size.y * 0.375.
            text.transform.localPosition = new Vector3(0.0f, size.y * 0.5f - size.y * 0.25f + size.y * 0.125f, -0.2f);

            Helper.CreateTextShadow(text.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -0.015f), 0.0f);
        }

        /// <summary>
        /// The icon sits under the un-tilted backdrop root and is scaled so its height is 70% of
        /// the card width.
        /// </summary>
        protected void CreateIcon(GameObject root, EnvironmentData data, Vector2 size)
        {
            GameObject icon = new GameObject("Icon");
            icon.transform.parent = root.transform;
            icon.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);

            mIconRenderer = icon.AddComponent<SpriteRenderer>();
            mIconRenderer.sprite = data.icon;
            mIconRenderer.material = PopupConfiguration.SaturationMaterial();
            icon.transform.localScale = Vector3.one * (size.x * 0.7f / mIconRenderer.bounds.size.y);
        }

        /// <summary>
        /// The collider covers the whole card. The priority matches the back button, clicks go to
        /// OnClicked, and the ScrollableButton is tied to the row's scroll module.
        /// </summary>
        protected void MakeButton(Vector2 size, ScrollAreaModule scrollModule)
        {
            BoxCollider collider = gameObject.AddComponent<BoxCollider>();
            collider.size = new Vector3(size.x, size.y, 0.1f);

            ModularInputHandler modular = gameObject.AddComponent<ModularInputHandler>();
            modular.SetPriority(12100.0f);

            ButtonInputHandler input = gameObject.AddComponent<ButtonInputHandler>();
            input.OnInputEnd += OnClicked;

            ScrollableButton scrollButton = gameObject.AddComponent<ScrollableButton>();
            scrollButton.scrollArea = scrollModule;
        }

        protected void CreatePriceLabel(GameObject root, EnvironmentData data, float boxWidth, Vector2 stretchboxSize, float margin, Sprite background, Sprite foreground, Material spriteMaterial)
        {
            //
            // Create Label around price
            //

            mPriceLabel = new GameObject("PriceBox");
            mPriceLabel.transform.parent = root.transform;
            // Just below the bottom edge of the box (0.52 of its width). It is parented to the
            // box, so it tilts with it.
            mPriceLabel.transform.localPosition = new Vector3(0.0f, -boxWidth * 0.52f, -0.2f);

            StretchBox backgroundBox = new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, background, spriteMaterial, false);
            backgroundBox.gameObject.transform.parent = mPriceLabel.transform;
            backgroundBox.gameObject.transform.localPosition = new Vector3(-stretchboxSize.x * 0.5f, -stretchboxSize.y * 0.5f, -0.1f);

            Resource resourceType = Resource.HappyStars;
            backgroundBox = new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, foreground, spriteMaterial, false);
            backgroundBox.gameObject.transform.parent = mPriceLabel.transform;
            backgroundBox.gameObject.transform.localPosition = new Vector3(-stretchboxSize.x * 0.5f, -stretchboxSize.y * 0.5f, -0.15f);
            backgroundBox.SetColor(GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType).buttonColor);

            GameObject priceIcon = new GameObject("PriceIcon");
            priceIcon.transform.parent = mPriceLabel.transform;
            priceIcon.transform.localPosition = new Vector3(stretchboxSize.x * 0.15f, 0.0f, -0.25f);

            SpriteRenderer iconRenderer = priceIcon.AddComponent<SpriteRenderer>();
            iconRenderer.sprite = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType).simpleIcon;

            // Scale them proportional to width and height
            float iconWidth = iconRenderer.bounds.size.x;
            float iconHeight = iconRenderer.bounds.size.y;

            // Makes the icon's longer side 1, then 55% of the label height; with a height of 0.2
            // the longer side becomes 0.11.
            float scaleFactor = iconWidth > iconHeight ? (1.0f / iconWidth) : (1.0f / iconHeight);
            priceIcon.transform.localScale = Vector3.one * scaleFactor * stretchboxSize.y * 0.55f;

            //
            // Create the price
            //

            // Create new game object to display the price on
            GameObject priceText = new GameObject("Price");
            priceText.transform.parent = mPriceLabel.transform;
            priceText.transform.localPosition = new Vector3(-stretchboxSize.x * 0.15f, 0.0f, -0.25f);

            // Add price text
            Material numberTextMaterial = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType).priceMaterial;

            // Create a text object with the given number
            CCText displayText = Helper.CreateText(priceText, numberTextMaterial, data.GetFinalPrice().ToString());
            displayText.Font = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType).priceFont;

            // Scale text considering sprite scale of the gem icon and stretchbox dimensions
            priceText.transform.localScale = GetTextScale(displayText, stretchboxSize.x - iconRenderer.bounds.size.x - margin * 2.0f, stretchboxSize.y - margin * 3.0f);

            float textWidth = displayText.mesh.bounds.size.x * displayText.transform.localScale.x;

            // A third of the leftover width. Two thirds of it go between the text and the icon.
            float offsetCalc = (stretchboxSize.x - margin * 2.0f - textWidth - iconRenderer.bounds.size.x) / 3.0f;

            // Place it slightly left from the middle
            priceText.transform.localPosition = new Vector3(-stretchboxSize.x * 0.5f + margin + textWidth * 0.5f, 0.0f, -0.25f);
            // e.g. width 0.4, margin 0.033, text 0.15, icon 0.11: the leftover is 0.074 and
            // offsetCalc is about 0.025, so the text centre is at -0.092 and the icon centre at
            // about 0.087.
            priceIcon.transform.localPosition = new Vector3(-stretchboxSize.x * 0.5f + margin + offsetCalc * 2.0f + textWidth + iconRenderer.bounds.size.x * 0.5f, 0.0f, -0.25f);
        }

        /// <summary>
        /// Sits at the same spot as the price label. The front box is a child of the back box, and
        /// the text is fitted to 80% of the front box.
        /// </summary>
        protected void CreateUnlockLabel(GameObject root, EnvironmentData data, float boxWidth, Vector2 stretchboxSize, Sprite foreground, Sprite background, Material spriteMaterial)
        {
            //
            // Create Label around unlock description
            //
            mUnlockLabel = new GameObject("UnlockLabelCarrier");
            mUnlockLabel.transform.parent = root.transform;
            mUnlockLabel.transform.localPosition = new Vector3(0.0f, -boxWidth * 0.52f, 0.0f);

            StretchBox backgroundBox = new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, background, spriteMaterial, false);
            backgroundBox.gameObject.transform.parent = mUnlockLabel.transform;
            backgroundBox.gameObject.transform.localPosition = new Vector3(-stretchboxSize.x * 0.5f, -stretchboxSize.y * 0.5f, -0.1f);

            GameObject unlockBackgroundBox = backgroundBox.gameObject;

            backgroundBox = new StretchBox(stretchboxSize.x, stretchboxSize.y, 0.2f, foreground, spriteMaterial, false);
            backgroundBox.gameObject.transform.parent = unlockBackgroundBox.transform;
            backgroundBox.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.15f);
            backgroundBox.SetColor(new Color(0.8f, 0.8f, 0.8f));

            GameObject unlockBox = backgroundBox.gameObject;

            GameObject unlockIcon = new GameObject("LockIcon");
            unlockIcon.transform.parent = mUnlockLabel.transform;
            // Bounds are read while the card is still unparented and unrotated, so world size
            // equals the box's own size; 0.55 of the width places the lock near the label's right
            // edge.
            unlockIcon.transform.localPosition = new Vector3(unlockBackgroundBox.GetComponent<Renderer>().bounds.size.x * 0.55f, 0.0f, -0.3f);

            var lockRenderer = unlockIcon.AddComponent<SpriteRenderer>();
            lockRenderer.sprite = PopupConfiguration.LockIcon();
            // Scales the lock to 70% of the label height.
            unlockIcon.transform.localScale = Vector3.one * (unlockBackgroundBox.GetComponent<Renderer>().bounds.size.y * 0.7f / lockRenderer.bounds.size.y);

            //
            // Add unlock text on the backgroundBox
            //

            GameObject unlockText = new GameObject("UnlockText");

            var text = unlockText.AddComponent<CCText>();
            text.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.LockedTextMaterial();
            text.Font = BitmapManager.GetFont(PopupConfiguration.LockedTextMaterial());

            // Center
            text.Alignment = CCText.AlignmentMode.Center;
            text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

            // Text to display
            text.Text = data.GetUnlockText();

            FitTextBoxInSpace(text, unlockBox.GetComponent<Renderer>().bounds.size.x * 0.8f, unlockBox.GetComponent<Renderer>().bounds.size.y * 0.8f, 0.1f);

            unlockText.transform.parent = unlockBox.transform;
            // Using the half-extents as the local position centres the text on a box whose
            // geometry grows from its local origin.
            text.transform.localPosition = new Vector3(unlockBox.GetComponent<Renderer>().bounds.extents.x, unlockBox.GetComponent<Renderer>().bounds.extents.y, -0.35f);
        }

        #endregion

        /// <summary>
        /// Scales text uniformly by the smaller of the two fit ratios; e.g. a 1 by 0.5 mesh into
        /// 0.2 by 0.1 gives 0.2 either way. Empty text has zero bounds and makes both ratios
        /// infinite.
        /// </summary>
        protected Vector3 GetTextScale(CCText label, float maxX, float maxY)
        {
            label.mesh.RecalculateBounds();
            float scaleX = maxX / label.mesh.bounds.size.x;
            float scaleY = maxY / label.mesh.bounds.size.y;

            return Vector3.one * Mathf.Min(scaleX, scaleY);
        }

        #region Methods

        /// <summary>
        /// Active shows only the active background. Available shows the default background. Buyable
        /// adds the price label and Locked adds the unlock label with a fully desaturated icon. Any
        /// other state leaves the visuals as they were.
        /// </summary>
        public void UpdateDisplay()
        {
            EnvironmentData data = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(mEnvironment);
            EnvironmentData.State state = data.GetState();

            switch (state)
            {
                case EnvironmentData.State.kStateActive:
                    mActiveBackground.SetActive(true);
                    mDefaultBackground.SetActive(false);
                    mPriceLabel.SetActive(false);
                    mUnlockLabel.SetActive(false);
                    // Reading Renderer.material gives this renderer its own material instance, so
                    // saturation changes affect only this card.
                    mIconRenderer.material.SetFloat("_Saturation", 1.0f);
                    break;

                case EnvironmentData.State.kStateAvailable:
                    mActiveBackground.SetActive(false);
                    mDefaultBackground.SetActive(true);
                    mPriceLabel.SetActive(false);
                    mUnlockLabel.SetActive(false);
                    mIconRenderer.material.SetFloat("_Saturation", 1.0f);
                    break;

                case EnvironmentData.State.kStateBuyable:
                    mActiveBackground.SetActive(false);
                    mDefaultBackground.SetActive(true);
                    mPriceLabel.SetActive(true);
                    mUnlockLabel.SetActive(false);
                    mIconRenderer.material.SetFloat("_Saturation", 1.0f);
                    break;

                case EnvironmentData.State.kStateLocked:
                    mActiveBackground.SetActive(false);
                    mDefaultBackground.SetActive(true);
                    mPriceLabel.SetActive(false);
                    mUnlockLabel.SetActive(true);
                    mIconRenderer.material.SetFloat("_Saturation", 0.0f);
                    break;
            }
        }

        /// <summary>
        /// Active and Locked environments ignore clicks. Available switches and closes. Buyable
        /// pays, or hands off to the pay-with-gems flow.
        /// </summary>
        private void OnClicked()
        {
            EnvironmentData data = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(mEnvironment);

            if (data.GetState() == EnvironmentData.State.kStateAvailable)
            {
                // Change the environment currently used
                GlobalGameObjects.EnvironmentsManager.SetEnvironment(mEnvironment, false);
                mPopup.ClosePopup();
            }
            else if (data.GetState() == EnvironmentData.State.kStateBuyable)
            {
                // Buy the environment or ask for gems to buy it
                if (GlobalGameObjects.ResourceManager.UseResource(Resource.HappyStars, data.GetFinalPrice(), true))
                {
                    data.Buy();
                    GlobalGameObjects.EnvironmentsManager.SetEnvironment(mEnvironment, false);
                    mPopup.ClosePopup();
                }
                else
                {
                    // Gem cost of the HappyStars shortfall, shown in the gem popup.
                    int missingResourceCost = ResourceManager.GetGemCostForMissingResource(Resource.HappyStars, data.GetFinalPrice());
                    // Lists only the missing amount; e.g. a price of 50 with 30 owned gives 20.
                    ShopItem.CurrencyPrices[] prices = new ShopItem.CurrencyPrices[] { new ShopItem.CurrencyPrices(Resource.HappyStars, data.GetFinalPrice() - GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]) };

                    System.Action OnBuyWithGems = new System.Action(OnEnvironmentBought);
                    System.Action OnCancel = new System.Action(ReopenPopup);

                    ResourceManager.CreatePayWithGemsPopup(OnBuyWithGems, OnCancel, missingResourceCost, prices, true);
                    // This popup closes so the gem popup takes its place; cancelling there reopens
                    // a fresh selection popup through ReopenPopup.
                    mPopup.ClosePopup();
                }
            }
        }

        /// <summary>
        /// Runs after paying with gems. It spends whatever HappyStars the player holds, up to the
        /// price (price 50 with 30 owned spends 30), logs the full price, then buys and switches.
        /// The popup is already closed, so it does not close it again.
        /// </summary>
        private void OnEnvironmentBought()
        {
            EnvironmentData data = GlobalGameObjects.EnvironmentsManager.GetEnvironmentData(mEnvironment);
            int resources = Mathf.Min(data.GetFinalPrice(), GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.HappyStars]);
            GlobalGameObjects.ResourceManager.UseResource(Resource.HappyStars, resources, true);
            GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.HappyStars.ToString().ToUpper(), "change environment", data.GetFinalPrice());

            data.Buy();
            GlobalGameObjects.EnvironmentsManager.SetEnvironment(mEnvironment, false);
        }

        /// <summary>
        /// Opens a new selection popup with no fade-out callback.
        /// </summary>
        private void ReopenPopup()
        {
            GlobalGameObjects.EnvironmentsManager.ShowEnvironmentSelectionPopup(null);
        }

        #endregion Methods
    }
}
