/*
 * Builds a challenge popup from plain GameObjects. Create first stores the layout numbers. It then
 * asks the PopupChallengeBase component on the target object to build a headline frame, a
 * description card, a button row with an optional countdown ring, and a reward strip. Each builder
 * returns a root object that Create parents and places in the popup's local space, measured from
 * its bottom-left corner. The layer and size fields must be set before the builders run, because
 * they read them. Last, the popup is centred on the UI camera, the objects under it are moved to
 * the UI layer, and a view is logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derived popups pass their own GameObject and parameters to Create. CreateDescriptionBox and
/// GetTimeIndicator stamp mLayer on new objects, so Create must have assigned it before they are
/// called.
/// </summary>
public abstract class PopupChallengeBase : Popup
{
    protected int mLayer;
    protected float mPopupBorder;
    protected Vector2 mPopupSize;
    /// <summary>
    /// The headline band is 13.75% of popup height; with the 1.1 height set in Create that is
    /// 0.15125 units.
    /// </summary>
    protected float mHeadLineHeight;
    /// <summary>
    /// Gap below the headline band, 7.5% of height: 1.1 * 0.075 = 0.0825 units.
    /// </summary>
    protected float mOffset;
    string mDescription;
    Sprite mTargetIcon;
    Sprite mOverlayIcon;
    Color mOverlayColor;
    int mTargetAmount;

    protected virtual void Create(GameObject obj, PopupQueue.PopupGemChallengeParametersCommon param, string analyticsHandler, Action callbackRemove = null)
    {
        // Time is stopped before anything is built, and the flag is copied to mPauseGame so the
        // popup knows it paused the game.
        if (param.ShouldPause)
        {
            Popup.StopTimeScale();
        }

        mLayer = LayerMask.NameToLayer("UI");
        mPopupBorder = 0.5f;
        mPopupSize = new Vector2(2.0f, 1.1f);
        mHeadLineHeight = mPopupSize.y * 0.1375f;
        mOffset = mPopupSize.y * 0.075f;
        
        obj.layer = mLayer;

        // The builders below run on the component fetched from obj, not on this, so obj must carry
        // a PopupChallengeBase or these calls throw on null.
        PopupChallengeBase popup = obj.GetComponent<PopupChallengeBase>();
        popup.mPauseGame = param.ShouldPause;

        popup.mSoundAppear = "sfx_popup_challenge_appears";
        popup.mSoundDisappear = "sfx_popup_challenge_disappears";
        // The back button gets the same confirm handler as the accept button.
        popup.backbuttonCallback += param.CallbackConfirm;
        
        // background
        popup.CreateBackgroundWithText(mPopupSize, param.Headline, mPopupBorder, mHeadLineHeight, mOffset);

        // description
        float fontSizeDescription = FONT_SIZE_TEXT;
        // The card is 70% of the width and 33% of the height, which gives 1.4 by 0.363 for the 2.0
        // by 1.1 popup.
        Vector2 sizeDescription = new Vector2(mPopupSize.x * 0.7f, mPopupSize.y * 0.33f);
        // Extra space under the headline, scaled from popup height by FONT_SIZE_TEXT.
        float lineHeightDescription = mPopupSize.y * FONT_SIZE_TEXT;

        GameObject description = CreateDescriptionBox(sizeDescription, param.Description, param.TargetIcon, param.OverlayIcon, param.OverlayColor, param.TargetAmount, fontSizeDescription);
        description.transform.parent = obj.transform;
        // x centres the card: (2.0 - 1.4) * 0.5 = 0.3. y drops its bottom so its top sits below
        // the headline band, the gap and the extra line: 1.1 - 0.363 - 0.15125 - 0.0825 - extra =
        // 0.50325 - extra.
        description.transform.localPosition = new Vector3((mPopupSize.x - sizeDescription.x) * 0.5f, mPopupSize.y - sizeDescription.y - mHeadLineHeight - mOffset - lineHeightDescription, -0.01f);

        // reward
        Vector2 sizeReward = new Vector2(mPopupSize.x * 0.4f, 0.125f);

        // buttons
        float buttonScale = 0.275f;
        GameObject buttons = null;
        // With no timer, a remove button is offered next to confirm when callbackRemove is set.
        // With a timer there is only confirm plus the ring. This branch also means the fill
        // division in GetTimeIndicator only ever runs with a positive total.
        if (param.secondsTotal <= 0)
        {
            buttons = popup.GetButtons(mPopupSize, buttonScale, callbackRemove, param.CallbackConfirm, param.ShouldPause, mPopupBorder);
            buttons.transform.parent = obj.transform;
        }
        else
        {
            buttons = popup.GetButtons(mPopupSize, buttonScale, param.CallbackConfirm, param.ShouldPause, mPopupBorder);
            buttons.transform.parent = obj.transform;

            float radius = FONT_SIZE_TEXT;
            GameObject timeIndicator = GetTimeIndicator(param.secondsLeft, param.secondsTotal, radius);
            timeIndicator.transform.parent = buttons.transform;
            // The ring centre sits radius plus the scaled border in from the container's
            // bottom-left corner, the spot the remove button takes in the other branch.
            timeIndicator.transform.localPosition = new Vector3(radius + mPopupBorder * buttonScale, radius + mPopupBorder * buttonScale, -0.05f);
        }

        GameObject reward = popup.CreateRewardBox(sizeReward, param.ResourceType, param.SolvedResourceAmount, param.SolvedExpAmount, FONT_SIZE_TEXT);
        // The strip is centred horizontally, and its centre is set half its height below the first
        // button's centre. The button row therefore needs at least one child, or GetChild(0)
        // throws.
        reward.transform.localPosition = new Vector3((mPopupSize.x - sizeReward.x) * 0.5f, buttons.transform.GetChild(0).localPosition.y - sizeReward.y * 0.5f, -0.075f);

        // Takes the middle of the screen area left after subtracting the ad height, at depth 1
        // from the UI camera. Subtracting half the popup size then moves the bottom-left origin
        // there, so the popup's middle lands on that point.
        Vector3 point = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3((float)Screen.width * 0.5f, ((float)Screen.height - Config.GetAdHeight(true)) * 0.5f, 1.0f));
        point.x -= mPopupSize.x * 0.5f;
        point.y -= mPopupSize.y * 0.5f;
        obj.transform.position = point;

        // Layers are reassigned after every builder has run, because several child objects are
        // created without a layer being set.
        Transform[] children = obj.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            child.gameObject.layer = mLayer;
        }
        GoogleAnalyticsHandler.LogView(analyticsHandler);
    }

    /// <summary>
    /// Returns a root holding the stretched frame and a centred headline with two shadow copies.
    /// The root is parented to this popup's transform.
    /// </summary>
    protected GameObject CreateBackgroundWithText(Vector2 size, string headline, float border, float headlineHeight, float headlineOffset)
    {
        // box
        GameObject background = new GameObject("Background");

        // background
        GameObject box = CreateBackground(size, border);
        box.transform.parent = background.transform;

        // headline
        GameObject headlineTextCarrier = new GameObject("TextboxCarrier");
        CCText headlineText = headlineTextCarrier.AddComponent<CCText>();
        headlineText.transform.parent = background.transform;
        headlineText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        headlineText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        SetUpTextBox(headlineText, headline, (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).materialChallengeTitle);
        // The headline width comes from the configured headline share minus the border, then
        // widened by 20%. For the 2.0 width and 0.5 border that is (2.0 * p - 0.5) * 1.2, with
        // height equal to the band.
        FitTextBoxInSpace(headlineText, (size.x * PopupConfiguration.HeadlineWidthPercentage() - border) * 1.2f, headlineHeight, 0.15f);
        // Centred horizontally and vertically in the band: 1.1 - 0.0756 - 0.0825 ≈ 0.942.
        headlineText.gameObject.transform.localPosition = new Vector3(size.x / 2.0f, (size.y - (headlineHeight * 0.5f) - headlineOffset), -0.05f);

        Helper.CreateTextShadow(headlineText.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0, -0.015f), 0, new Color(0.133f, 0.314f, 0.455f, 1.000f)); //darkblue outline
        // The second copy is a shadow offset twice as far down and pushed 0.01 along z, behind the
        // outline and text, since forward elements here use negative z.
        GameObject icon = Helper.CreateTextShadow(headlineText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0, -0.03f));  //shadow
        icon.transform.Translate(0, 0, 0.01f);

        background.transform.parent = this.transform;

        return background;
    }

    /// <summary>
    /// Lays out a strip holding the exp bubble flush against the right edge and the resource icon
    /// near the middle. Each amount is right-aligned just left of its icon.
    /// </summary>
    protected GameObject CreateRewardBox(Vector2 size, Resource resourceType, int resourceAmount, int expAmount, float border)
    {
        GameObject background = new GameObject("Rewards");
        StretchBox missionBackground = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
        missionBackground.gameObject.transform.parent = background.transform;

        ResourceDisplay.ResourceGraphics gfxForResource = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resourceType);

        // resource icon
        GameObject rewardResource = new GameObject("ResourceRoot");
        rewardResource.transform.parent = background.transform;
        SpriteRenderer renderer = rewardResource.AddComponent<SpriteRenderer>();
        renderer.sprite = gfxForResource.IconWithshadow;

        float borderInner = 0.02f;

        // Icons are scaled to 1.4 times the strip height, so they overhang it: 0.125 * 1.4 = 0.175
        // units. Bounds are read while the strip root is still unparented at unit scale, so they
        // match the local sizes.
        rewardResource.transform.localScale = Vector3.one * (size.y / renderer.bounds.size.y) * 1.4f;
        rewardResource.transform.localPosition = new Vector3((size.x - renderer.bounds.size.x) * 0.5f - borderInner, size.y * 0.5f, -0.05f);

        GameObject rewardExpIcon = new GameObject("ExpIcon");
        rewardExpIcon.transform.parent = background.transform;
        SpriteRenderer expRenderer = rewardExpIcon.AddComponent<SpriteRenderer>();
        expRenderer.sprite = GlobalGameObjects.ExperienceDisplay.ExperienceBubbleWithShadow;
        rewardExpIcon.transform.localScale = Vector3.one * (size.y / expRenderer.bounds.size.y) * 1.4f;
        // Right edge of the strip minus the bubble's half width minus the 0.02 inner border.
        rewardExpIcon.transform.localPosition = new Vector3(size.x - expRenderer.bounds.extents.x - borderInner, size.y * 0.5f, -0.05f);

        // resource amount
        GameObject rewardResourceAmountCarrier = new GameObject("ResourceAmount");
        CCText rewardResourceAmount = rewardResourceAmountCarrier.AddComponent<CCText>();
        rewardResourceAmount.transform.parent = background.transform;
        rewardResourceAmount.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        rewardResourceAmount.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        SetUpTextBox(rewardResourceAmount, resourceAmount.ToString(), (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).materialChallengeReward);
        rewardResourceAmount.Alignment = CCText.AlignmentMode.Right;
        rewardResourceAmount.Font = (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).fontChallengeReward;

        // Each amount fits a quarter of the width and 92.5% of the height. For the 0.8 by 0.125
        // strip this is 0.2 by about 0.116.
        Vector2 rewardAmountBounds = new Vector2(size.x * 0.25f, size.y * 0.925f);
        FitTextBoxInSpace(rewardResourceAmount, rewardAmountBounds.x, rewardAmountBounds.y, 0.15f);
        rewardResourceAmount.gameObject.transform.localPosition = new Vector3(rewardResource.transform.localPosition.x - renderer.bounds.extents.x - borderInner, rewardResource.transform.localPosition.y, rewardResource.transform.localPosition.z);

        // exp amount
        GameObject rewardExpAmountCarrier = new GameObject("ExpAmount");
        // The same text variable is reused for the exp amount.
        rewardResourceAmount = rewardExpAmountCarrier.AddComponent<CCText>();
        rewardResourceAmount.transform.parent = background.transform;
        rewardResourceAmount.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        rewardResourceAmount.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        SetUpTextBox(rewardResourceAmount, expAmount.ToString(), (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).materialChallengeReward);
        rewardResourceAmount.Alignment = CCText.AlignmentMode.Right;
        rewardResourceAmount.Font = (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).fontChallengeReward;
        FitTextBoxInSpace(rewardResourceAmount, rewardAmountBounds.x, rewardAmountBounds.y, 0.15f);
        // y and z are copied from the resource icon so both amounts share one line.
        rewardResourceAmount.gameObject.transform.localPosition = new Vector3(rewardExpIcon.transform.localPosition.x - expRenderer.bounds.extents.x - borderInner, rewardResource.transform.localPosition.y, rewardResource.transform.localPosition.z);

        background.transform.parent = this.transform;

        return background;
    }

    /// <summary>
    /// Builds a card with a tinted overlay, an icon in a square of side size.y at the left, a
    /// tilted amount badge, and the description text in the remaining width.
    /// </summary>
    protected GameObject CreateDescriptionBox(Vector2 size, string description, Sprite icon, Sprite overlayIcon, Color overlayColor, int amount, float border)
    {
        // box
        GameObject descriptionBox = new GameObject("Description");
        descriptionBox.layer = mLayer;

        StretchBox cardBackground = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
        StretchBox cardBackgroundOverlay = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackgroundOverlay(), PopupConfiguration.PopupBackgroundMaterial(), false);
        cardBackgroundOverlay.SetColor(PopupConfiguration.ChallengeDescriptionBackgroundOverlayColor());
        cardBackgroundOverlay.gameObject.transform.parent = cardBackground.gameObject.transform;
        // The overlay is a same-size stretch box pushed 0.005 in front of the card.
        cardBackgroundOverlay.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.005f);
        cardBackgroundOverlay.gameObject.layer = mLayer;

        cardBackground.gameObject.transform.parent = descriptionBox.transform;
        cardBackground.gameObject.layer = mLayer;
        
        // icon
        GameObject iconRoot = new GameObject("Icon");
        iconRoot.layer = mLayer;
        iconRoot.transform.parent = descriptionBox.transform;
        iconRoot.transform.localPosition = new Vector3(size.y * 0.5f, size.y * 0.5f, -0.05f);
        SpriteRenderer iconRenderer = iconRoot.AddComponent<SpriteRenderer>();
        iconRenderer.sprite = icon;

        // Scales the icon so its longer side is 80% of card height, about 0.29 for a 0.363 card.
        // The bounds are read at unit scale right after the sprite is set.
        iconRoot.transform.localScale = Vector3.one * ((size.y * 0.8f) / Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y));
       
        // The overlay is a child of the icon at scale 1, so it inherits the icon's scale. It sits
        // FONT_SIZE_TEXT in front, because Vector3.back points along negative z.
        if(overlayIcon != null)
        {
            GameObject overlayBoxRoot = new GameObject("overlay");
            overlayBoxRoot.transform.parent = iconRoot.transform;
            overlayBoxRoot.layer = LayerMask.NameToLayer("UI");
            overlayBoxRoot.transform.localPosition = Vector3.back * FONT_SIZE_TEXT;
            overlayBoxRoot.transform.localScale = Vector3.one;
            SpriteRenderer overlayRenderer = overlayBoxRoot.AddComponent<SpriteRenderer>();
            overlayRenderer.sprite = overlayIcon;
            overlayRenderer.color = overlayColor;

        }

        // amount text
        GameObject textAmountGameObject = new GameObject("TextAmount");
        textAmountGameObject.layer = mLayer;

        CCText amountText = textAmountGameObject.AddComponent<CCText>();
        amountText.transform.parent = descriptionBox.transform;
        amountText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        amountText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        SetUpTextBox(amountText, string.Format("x {0}", amount), (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).materialChallengeAmount);
        amountText.Font = (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).fontChallengeAmount;

        Vector2 amountSize = new Vector2(size.x * 0.25f, size.y * 0.35f);
        FitTextBoxInSpace(amountText, amountSize.x, amountSize.y, 0.15f);
        // The badge sits on the card's top edge, a sixteenth of the card width in from the left,
        // rotated 8 degrees.
        amountText.gameObject.transform.localPosition = new Vector3(amountSize.x * 0.25f, size.y, -0.075f);
        amountText.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 8);

        // description text
        GameObject textDescriptionGameObject = new GameObject("TextDescription");
        textDescriptionGameObject.layer = mLayer;

        CCText descriptionText = textDescriptionGameObject.AddComponent<CCText>();
        descriptionText.transform.parent = descriptionBox.transform;
        descriptionText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        descriptionText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        SetUpTextBox(descriptionText, description, (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).materialChallengeDescription);

        // inject params in string
        Dictionary<string, string> subsitutions = new Dictionary<string, string>();
        subsitutions.Add("number", amount.ToString());
        // Replaces the text set just above with the result of GetStringWithParams for the raw
        // description and a single "number" entry holding the amount.
        descriptionText.Text = galrerel.Language.GetStringWithParams(description, subsitutions);

        // The text area is 90% of the width left of the icon square and 75% of the card height:
        // (1.4 - 0.363) * 0.9 ≈ 0.933 by 0.272.
        Vector2 descriptionBounds = new Vector2((size.x - size.y) * 0.9f, size.y * 0.75f);
        FitTextBoxInSpace(descriptionText, descriptionBounds.x, descriptionBounds.y, FONT_SIZE_TEXT);
        // Centred in the space right of the icon, about x 0.88 for the 1.4 by 0.363 card, and
        // slightly above the middle.
        descriptionText.gameObject.transform.localPosition = new Vector3(size.y + (size.x - size.y) * 0.5f, size.y * 0.55f, -0.075f);
        return descriptionBox;
    }

    /// <summary>
    /// Passes null for the negative callback, so only the accept button can appear.
    /// </summary>
    protected GameObject GetButtons(Vector2 size, float scale, Action positiveCallback, bool shouldPauseGame, float border)
    {
        return GetButtons(size, scale, null, positiveCallback, shouldPauseGame, border);
    }

    /// <summary>
    /// Makes up to two buttons: accept at the bottom right and remove at the bottom left. Each is
    /// inset by 85% of the scaled border, for example 0.5 * 0.275 * 0.85 ≈ 0.117. A button is
    /// skipped when its callback is null, and remove is also skipped when it equals the positive
    /// callback.
    /// </summary>
    protected GameObject GetButtons(Vector2 size, float scale, Action negativeCallback, Action positveCallback, bool ShouldPauseGame, float border)
    {
        GameObject containerObject = new GameObject("Buttons");

        if (positveCallback != null)
        {
            ButtonInputHandler.InputEndDelegate action = delegate() {
		    // The popup closes before the confirm callback runs.
		    ClosePopup();
		    if (positveCallback != null)
		    {
			    positveCallback();
		    }
	    };

            GameObject buttonAccept = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonAccept(), action, containerObject.transform, BasicButton.DEFAULT_PRIORITY, true);

            buttonAccept.transform.parent = containerObject.transform;

            // The accept button becomes the popup's default input handler.
            defaultInputHandler = buttonAccept.GetComponent<InputHandler>();

            SpriteRenderer renderer = buttonAccept.GetComponent<SpriteRenderer>();
            buttonAccept.transform.localScale = Vector3.one * scale;
            buttonAccept.transform.localPosition = new Vector3(size.x - renderer.bounds.extents.x - border * scale * 0.85f, renderer.bounds.extents.y + border * scale * 0.85f, -0.05f);
        }

        if (negativeCallback != null && negativeCallback != positveCallback)
        {
            
            // Pressing remove does not remove at once. It closes this popup, logs a view and
            // queues a pausing yes/no popup. Yes runs the negative callback, while cancel runs the
            // positive one, the same callback the accept button runs.
            ButtonInputHandler.InputEndDelegate delegateRemove = delegate() {
		    ClosePopup();

		    PopupQueue.PopupYesNoParameters param = new PopupQueue.PopupYesNoParameters();

		    param.ShouldPause = true;
		    param.Title = galrerel.Language.Get("T_SKIP_CHALLENGE");
		    param.CallbackConfirm += delegate()
		    {
			    if (negativeCallback != null)
			    {
				    negativeCallback();
			    }
		    };
                    GoogleAnalyticsHandler.LogView("SKIP_QUEST_POPUP");
		    param.CallbackCancel += delegate { 
			    if (positveCallback != null)
			    {
				    positveCallback();
			    }
			    
		    };
		    PopupQueue.CreatePopup<PopupYesNo>(param);
        };
            GameObject buttonRemove = BasicButton.CreateButton("ButtonRemove", PopupConfiguration.ButtonDustBin(), delegateRemove, containerObject.transform, BasicButton.DEFAULT_PRIORITY, true);
            
            buttonRemove.transform.parent = containerObject.transform;
            
            SpriteRenderer renderer = buttonRemove.GetComponent<SpriteRenderer>();
            buttonRemove.transform.localScale = Vector3.one * scale;
            buttonRemove.transform.localPosition = new Vector3(renderer.bounds.extents.x + border * scale * 0.85f, renderer.bounds.extents.y + border * scale * 0.85f, -0.05f);
        }
        return containerObject;
    }

    protected GameObject GetTimeIndicator(int secondsLeft, int totalSeconds, float radius)
    {
        GameObject containerObject = new GameObject("timeIndicator");
        containerObject.layer = mLayer;
        // add background
        GameObject background = new GameObject("meshBackground");
        background.layer = mLayer;
        background.transform.parent = containerObject.transform;
        SpriteRenderer backgroundRenderer = background.AddComponent<SpriteRenderer>();
        backgroundRenderer.sprite = GlobalGameObjects.ShopHud.cooldownBackground;
        background.transform.localPosition = Vector3.zero + Vector3.forward * 0.01f;
        // The background is scaled to a 2.3 * radius diameter, so it rims the foreground ring of
        // the given radius.
        background.transform.localScale = Vector3.one * (radius * 1.15f * 2.0f / backgroundRenderer.bounds.size.x);
        background.layer = this.gameObject.layer;

        // add forground
        GameObject foreground = new GameObject("meshForeground");
        foreground.layer = mLayer;
        CooldownMeshGenerator generator = foreground.AddComponent<CooldownMeshGenerator>();
        generator.sprite = GlobalGameObjects.ShopHud.cooldownSprite;
        generator.radius = radius;
        generator.Init(null);
        // Fill fraction is left over total: 90 of 360 seconds gives 0.25.
        generator.UpdateMesh(((float)secondsLeft) / ((float)totalSeconds), 1.0f);
        foreground.transform.parent = containerObject.transform;
        foreground.transform.localPosition = Vector3.zero;

        // Integer division truncates. 7200 s gives "2h", 3600 to 7199 s give ">1h", 3599 s gives
        // "59m", and anything under 60 s is shown as seconds.
        int minLeft = secondsLeft / 60;
        int hourLeft = minLeft / 60;

        string timeLeft = String.Empty;

        if (hourLeft > 1)
        {
            timeLeft = hourLeft.ToString() + "h";
        }
        else if (hourLeft == 1)
        {
            timeLeft = ">" + hourLeft.ToString() + "h";
        }
        else if (minLeft > 0)
        {
            timeLeft = minLeft.ToString() + "m";
        }
        else
        {
            timeLeft = secondsLeft.ToString() + "s";
        }

        GameObject textCarrier = new GameObject("textCarrier");
        textCarrier.layer = mLayer;
        CCText text = Helper.CreateText(textCarrier, (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).materialChallengeReward, timeLeft);
        textCarrier.transform.parent = foreground.transform;
        textCarrier.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        // The text is fitted into a box radius * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON wide and
        // radius tall, placed 1.0 in front of the ring in the foreground's space.
        FitTextBoxInSpace(text, radius * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON, radius, 1.0f);
        text.Font = (GlobalGameObjects.PopupProvider as PopupConfigurationSpeed).fontChallengeReward;
        return containerObject;
    }

}
