/*
 * Builds and shows a popup offering a newly unlocked environment for a price. `Create` assembles
 * the whole object tree from static helpers: background and headline, environment image, Ok and
 * Cancel buttons, question text, prices, sale badge and a speech bubble with the environment name.
 * The helpers read their layout from the shared `PopupConfiguration.UnlockedEnvironmentParams()`
 * object. `CreateBackgroundWithHeadline` stops the time scale and marks HappyStars as not
 * hideable, and `ClosePopup` undoes both. Both buttons route through `ClosePopup`, so every close
 * path restores that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using galrerel;
using UnityEngine;

public class PopupUnlockedEnvironment : Popup
{
    /// <summary>
    /// Layout settings for this popup, read through
    /// `PopupConfiguration.UnlockedEnvironmentParams()` by every helper below. Offsets are local
    /// positions relative to the popup root or to a helper's own root. Sizes are mostly uniform
    /// scale factors.
    /// </summary>
    [Serializable]
    public class PopupUnlockedEnvironmentParams
    {
        [Header("General")]
        public Vector2 popupSize;
        public Sprite backgroundBack;
        public Sprite backgroundFront;
    	public Material headlineMaterial;
        [Header("Sprite")]
        public float spriteSize;
        public Vector2 spriteOffset;
        [Header("Buttons")]
        public Sprite btnOkSprite;
        public Sprite btnCancelSprite;
        public float btnSize;
        public Vector2 btnOkOffset;
        public Vector2 btnCancelOffset;
        [Header("Text")]
    	public Vector2 textOffset;
        public float textBoxWidth;
    	public float textSize;
        public Material textMaterial;
        [Header("Prices")]
        public Vector2 pricesSize;
        public Sprite pricesStretchboxBack;
        public Sprite pricesStretchboxFront;
        public Material pricesStretchboxMaterial;
        public float pricesRotation;
        public Vector2 pricesIconOffset;
        public float pricesIconSize;
        public Vector2 pricesPriceOffset;
        public float pricesPriceScale;
        [Header("New Price")]
        public Vector2 newPriceOffset;
        /// <summary>
        /// Used in place of `newPriceOffset` only when the discount percentage is 0, because then
        /// no old price or sale badge sits beside the new price.
        /// </summary>
        public Vector2 newPriceOffsetNoDiscount;
        [Header("Old Price")]
        public Vector2 oldPriceOffset;
		public Sprite oldPriceStrechboxSprite;
        public Material oldPriceStretchboxMaterial;
        public Vector2 oldPriceStretchboxSize;
        public float oldPriceStretchboxRotation;
        public Vector2 oldPriceStretchboxOffset;
        public float oldPriceStretchboxScale;
        [Header("Sale")]
        public Sprite saleIcon;
        public float saleSize;
        public Vector2 saleOffset;
        public Material saleTextMaterial;
        public float saleTextRotation;
        public Vector2 saleTextOffset;
        public float saleTextScale;
        [Header("SpeechBubble")]
        public Vector2 speechBubbleBeginSize;
        public Vector2 speechBubbleBeginOffset;
        public Sprite speechBubbleBeginSprite;
        /// <summary>
        /// Its y also serves as the height limit when the environment name is fitted into the
        /// bubble.
        /// </summary>
        public Vector2 speechBubbleSize;
        public Vector2 speechBubbleOffset;
        public Sprite speechBubbleSprite;
        public Material speechBubbleMaterial;
        public Material speechBubbleTextMaterial;
        public float speechBubbleTextScale;
        public float speechBubbleTextWidth;
        public Vector2 speechBubbleTextOffset;
	}
    
    /// <summary>
    /// Builds the popup in the order background, content, layer fix-up, then centring. The root
    /// stays at the origin until the last step, so the local offsets the helpers set match world
    /// positions while the tree is built. A percentage of 0 means no discount: a different question
    /// text, the alternate new-price offset, and no old price or sale badge.
    /// </summary>
    public static Popup Create(PopupQueue.PopupUnlockedEnvironmentParameters param) {
        GlobalGameObjects.ResourceDisplay.ShowResource(Resource.HappyStars);
        // The flag is cleared before `HideAllResources` runs; `ClosePopup` sets it back to true.
        GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, false);
        GlobalGameObjects.ResourceDisplay.HideAllResources();
        Vector2 popupSize = PopupConfiguration.UnlockedEnvironmentParams().popupSize;
        GameObject popup = CreateBackgroundWithHeadline(popupSize, Language.Get("T_SCENARIO_NEW"), 0.3f, FONT_SIZE_TEXT);
        GameObject sprite = CreateImage(param.environmentIcon);
        sprite.transform.SetParent(popup.transform);
        // Added before the buttons are created so that both button delegates capture a reference
        // to this component and can close the popup.
        PopupUnlockedEnvironment popupScript = popup.AddComponent<PopupUnlockedEnvironment>();
		// Runs the optional success handler first, then closes; a null handler just closes.
		CreateButton("Ok", popup.transform, PopupConfiguration.UnlockedEnvironmentParams().btnOkSprite, PopupConfiguration.UnlockedEnvironmentParams().btnSize, PopupConfiguration.UnlockedEnvironmentParams().btnOkOffset, delegate {
    		if (param.successHandler != null) {
                param.successHandler();
            }
            popupScript.ClosePopup();
    	});
        // Same pattern as Ok, but with the optional failure handler.
        CreateButton("Cancel", popup.transform, PopupConfiguration.UnlockedEnvironmentParams().btnCancelSprite, PopupConfiguration.UnlockedEnvironmentParams().btnSize, PopupConfiguration.UnlockedEnvironmentParams().btnCancelOffset, delegate {
            if (param.failureHandler != null) {
                param.failureHandler();
            }
            popupScript.ClosePopup();
    	});
        CreateDescriptionText(popup.transform, param.percentage == 0 ? Language.Get("T_SCENARIO_POPUP_QUESTION") : Language.Get("T_SCENARIO_POPUP_QUESTION_DISCOUNT"), PopupConfiguration.UnlockedEnvironmentParams().textOffset, PopupConfiguration.UnlockedEnvironmentParams().textSize);
		Vector2 savedNewPriceOffset = PopupConfiguration.UnlockedEnvironmentParams().newPriceOffset;
		if (param.percentage == 0) {
            // Writes into the shared configuration object, not a copy, so the no-discount offset
            // replaces newPriceOffset only while the new price is built. The saved offset is put
            // back right after, so later popups keep the configured position.
            PopupConfiguration.UnlockedEnvironmentParams().newPriceOffset = PopupConfiguration.UnlockedEnvironmentParams().newPriceOffsetNoDiscount;
        }
        // Must run between the override above and the restore below, because `CreateNewPrice`
        // reads `newPriceOffset` from the shared configuration.
        CreateNewPrice(popup.transform, param.newPrice.resource, param.newPrice.amount);
        PopupConfiguration.UnlockedEnvironmentParams().newPriceOffset = savedNewPriceOffset;
        // Both blocks depend on the same condition: a discounted offer shows the struck old price
        // and the percentage badge, and a full-price offer shows neither.
        if (param.percentage != 0) {
            CreateOldPrice(popup.transform, param.oldPrice.resource, param.oldPrice.amount);
        }
        if (param.percentage != 0) {
            CreateSale(popup.transform, param.percentage);
        }
        CreateSpeechBubble(popup.transform, param.environmentName);

        // Breadth-first walk over the whole tree that puts every descendant on the "UI" layer.
        // Children are enqueued before their layer is set, so nested objects are reached too. The
        // root's own layer is not touched by this loop.
        Queue<Transform> objects = new Queue<Transform>();
        objects.Enqueue(popup.transform);
        while (objects.Count > 0) {
            Transform current = objects.Dequeue();
            foreach (Transform child in current) {
                objects.Enqueue(child);
                child.gameObject.layer = LayerMask.NameToLayer("UI");
            }
        }
        
        // Picks the screen point at half the width and at half of the screen height minus the ad
        // height, at depth 1. With a height of 1920 and an ad height of 100, the y pixel is 910.
        Vector3 dialogPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f));
        // The content is laid out from the root towards positive x and y, with the headline placed
        // using `size.x` and `size.y`. Subtracting half the popup size centres that rectangle. A
        // (4, 3) popup at a world centre of (0, 0) gets its root at (-2, -1.5).
        dialogPosition.x -= popupSize.x * 0.5f;
        dialogPosition.y -= popupSize.y * 0.5f;
        popup.transform.position = dialogPosition;
        
        return popupScript;
    }
    
    /// <summary>
    /// Builds the price currently charged: a back box, a front box tinted with the resource's
    /// background colour, the resource icon, and the amount. It looks up the resource's graphics by
    /// type. Each layer gets a smaller z than the one beneath it: back -0.1, front -0.2, icon and
    /// text -0.3.
    /// </summary>
    private static void CreateNewPrice(Transform parent, Resource resource, int amount) {
        ResourceDisplay.ResourceGraphics info = GlobalGameObjects.ResourceDisplay.resourceGraphics.FirstOrDefault(r => r.type == resource);
        GameObject root = new GameObject("Old Price");
        root.transform.SetParent(parent);
        StretchBox back = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y, FONT_SIZE_TEXT, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxBack, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial, false);
        back.gameObject.transform.SetParent(root.transform);
        back.gameObject.transform.localPosition = new Vector3(0, 0, -0.1f);
        StretchBox front = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y, FONT_SIZE_TEXT, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxFront, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial, false);
        front.gameObject.transform.SetParent(root.transform);
        front.gameObject.transform.localPosition = new Vector3(0, 0, -0.2f);
        front.SetColor(info.backgroundColor);
        GameObject sprite = new GameObject("Sprite");
        sprite.transform.SetParent(root.transform);                          
        SpriteRenderer spriteRenderer = sprite.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = info.simpleIcon;
        spriteRenderer.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.y, -0.3f);
        spriteRenderer.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, 1);
        // Uses the resource's own amount material and font, so the number looks like the resource
        // display's numbers.
        GameObject text = CreateText("" + amount, info.amountMaterial);
        text.GetComponent<CCText>().Font = info.amountFont;
        text.transform.SetParent(root.transform);
        text.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.y, -0.3f);
        text.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, 1);
        // Position is taken from `newPriceOffset` at call time, which is why `Create` swaps that
        // field around this call. Rotation comes after and turns the group about its own origin
        // without moving it.
        root.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().newPriceOffset.x, PopupConfiguration.UnlockedEnvironmentParams().newPriceOffset.y, -0.1f);
        root.transform.Rotate(new Vector3(0, 0, PopupConfiguration.UnlockedEnvironmentParams().pricesRotation));
    }

    /// <summary>
    /// Builds the pre-discount price with the same layout as the new price, but muted. The front
    /// box is fully transparent, the icon gets a desaturating shader, the text is desaturated with
    /// its outline made transparent, and an extra box (`lowerText`) is laid on top.
    /// </summary>
    private static void CreateOldPrice(Transform parent, Resource resource, int amount) {
        ResourceDisplay.ResourceGraphics info = GlobalGameObjects.ResourceDisplay.resourceGraphics.FirstOrDefault(r => r.type == resource);
        GameObject root = new GameObject("New Price");
        root.transform.SetParent(parent);
        StretchBox back = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y, FONT_SIZE_TEXT, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxBack, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial, false);
        back.gameObject.transform.SetParent(root.transform);
        back.gameObject.transform.localPosition = new Vector3(0, 0, -0.1f);
        StretchBox front = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y, FONT_SIZE_TEXT, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxFront, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial, false);
        front.gameObject.transform.SetParent(root.transform);
        front.gameObject.transform.localPosition = new Vector3(0, 0, -0.2f);
        // Keeps the resource's hue but sets alpha to 0, so the front box adds no tint here.
        Color c = info.backgroundColor;
        c.a = 0;
        front.SetColor(c);
        GameObject sprite = new GameObject("Sprite");
        sprite.transform.SetParent(root.transform);                          
        SpriteRenderer spriteRenderer = sprite.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = info.simpleIcon;
        spriteRenderer.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.y, -0.3f);
        spriteRenderer.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, 1);
        // `Renderer.material` gives this renderer its own material instance, so swapping the
        // shader does not affect other sprites that use the shared material.
        spriteRenderer.material.shader = Shader.Find("Custom/Desaturate");
        // The text gets a copy of the resource's amount material, so the desaturate and outline
        // changes below stay on this text and do not spread to other texts using
        // `info.amountMaterial`.
        Material amountMaterial = UnityEngine.Object.Instantiate(info.amountMaterial) as Material;
        GameObject text = CreateText("" + amount, amountMaterial);
        text.GetComponent<CCText>().Font = info.amountFont;
        text.transform.SetParent(root.transform);
        text.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.y, -0.3f);
        text.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, 1);
        text.GetComponent<Renderer>().material.SetFloat("_DesaturateFromAlpha", 1);
        // Only the outline's alpha is zeroed; its colour channels are kept.
        c = text.GetComponent<Renderer>().material.GetColor("_OutlineColor");
        c.a = 0;
        text.GetComponent<Renderer>().material.SetColor("_OutlineColor", c);
        // Uses its own size, sprite, material, scale, rotation and offset from the "Old Price"
        // settings and sits at z -0.4, in front of the amount text. Its colour is the resource's
        // outline colour with alpha 0.
        StretchBox lowerText = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxSize.x, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxSize.y, FONT_SIZE_TEXT, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStrechboxSprite, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxMaterial, false);
        c = info.outlineColor;
        c.a = 0;
        lowerText.SetColor(c);
        lowerText.gameObject.transform.SetParent(root.transform);
        lowerText.gameObject.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxOffset.x, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxOffset.y, -0.4f);
        lowerText.gameObject.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxScale, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxScale, 1);
        lowerText.gameObject.transform.Rotate(new Vector3(0, 0, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxRotation));
        root.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().oldPriceOffset.x, PopupConfiguration.UnlockedEnvironmentParams().oldPriceOffset.y, -0.1f);
        root.transform.Rotate(new Vector3(0, 0, PopupConfiguration.UnlockedEnvironmentParams().pricesRotation));
    }
    
    /// <summary>
    /// Creates the centred question text. The box width comes from the configuration, while the
    /// offset and uniform scale are passed in by the caller.
    /// </summary>
    private static void CreateDescriptionText(Transform root, string text, Vector2 offset, float size) {
        GameObject textObject = new GameObject("TextDescription");
        textObject.transform.SetParent(root.transform);
        CCText cctext = textObject.AddComponent<CCText>();
        cctext.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        cctext.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        cctext.Width = PopupConfiguration.UnlockedEnvironmentParams().textBoxWidth;
        string changedText = text;
    	SetUpTextBox(cctext, changedText, PopupConfiguration.UnlockedEnvironmentParams().textMaterial);
        textObject.transform.localPosition = new Vector3(offset.x, offset.y, -0.1f);
        textObject.transform.localScale = new Vector3(size, size, 1);
    }

    /// <summary>
    /// Creates the sale badge: an icon and a "N%" label. The label is a child of the icon, so its
    /// scale multiplies with `saleSize`. A `saleSize` of 2 and a `saleTextScale` of 0.5 give the
    /// label an effective scale of 1.
    /// </summary>
    private static void CreateSale(Transform parent, int percentage) {
        GameObject root = new GameObject("Sale");
        root.transform.SetParent(parent);

        GameObject sprite = new GameObject("Icon");
        sprite.transform.SetParent(root.transform);
        SpriteRenderer spriteRenderer = sprite.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = PopupConfiguration.UnlockedEnvironmentParams().saleIcon;
        sprite.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().saleSize, PopupConfiguration.UnlockedEnvironmentParams().saleSize, 1);

        GameObject text = new GameObject("text");
        text.transform.SetParent(sprite.transform);
        CCText textCCText = text.AddComponent<CCText>();
        textCCText.Text = percentage + "%";
        // The material must be assigned before the font, because the font is looked up from that
        // material.
        text.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.UnlockedEnvironmentParams().saleTextMaterial;
        textCCText.Font = BitmapManager.GetFont(text.GetComponent<Renderer>().sharedMaterial);
        text.transform.Rotate(new Vector3(0, 0, PopupConfiguration.UnlockedEnvironmentParams().saleTextRotation));
        text.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().saleTextOffset.x, PopupConfiguration.UnlockedEnvironmentParams().saleTextOffset.y, -0.1f);
        text.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().saleTextScale, PopupConfiguration.UnlockedEnvironmentParams().saleTextScale, 1);

        root.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().saleOffset.x, PopupConfiguration.UnlockedEnvironmentParams().saleOffset.y, -0.1f);
    }

    /// <summary>
    /// Creates the speech bubble: a stretch box, a "Begin" sprite and the environment name. The
    /// sprite and the text are children of the box, so `speechBubbleOffset` moves all three
    /// together.
    /// </summary>
    private static void CreateSpeechBubble(Transform parent, string text) {
        GameObject root = new GameObject("SpeechBubble");
        root.transform.SetParent(parent);

        StretchBox box = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSize.x, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSize.y, 0.3f, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSprite, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleMaterial, false);
        box.gameObject.transform.SetParent(root.transform);
        box.gameObject.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleOffset.x, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleOffset.y, -0.3f);

        GameObject speechBubbleSprite = new GameObject("Begin");
        speechBubbleSprite.transform.SetParent(box.gameObject.transform);                          
        SpriteRenderer spriteRenderer = speechBubbleSprite.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginSprite;
        speechBubbleSprite.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginSize.x, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginSize.y, 1);
        speechBubbleSprite.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginOffset.x, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginOffset.y, -0.1f);

        GameObject textObject = new GameObject("Text");
        textObject.transform.SetParent(box.gameObject.transform);
        CCText cctext = textObject.AddComponent<CCText>();
        cctext.Width = PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextWidth;
		cctext.Text = text;
		cctext.Alignment = CCText.AlignmentMode.Center;
		// Word wrap is off, so a long name stays on one line and is shrunk by `FitTextBoxInSpace`
		// below. It is fitted into the configured text width and the bubble's height.
		cctext.WordWrap = false;
		cctext.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        cctext.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        textObject.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextMaterial;
        cctext.Font = BitmapManager.GetFont(textObject.GetComponent<Renderer>().sharedMaterial);
        textObject.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextScale, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextScale, 1);
        textObject.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextOffset.x, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextOffset.y, -0.2f);
        FitTextBoxInSpace(cctext, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextWidth, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSize.y, 1);
    }

    /// <summary>
    /// Creates the environment image with no parent. `Create` parents it to the popup root while
    /// that root is still at the origin, so these local values end up unchanged relative to the
    /// root.
    /// </summary>
    private static GameObject CreateImage(Sprite sprite) {
        GameObject imageObject = new GameObject("sprite");
        SpriteRenderer spriteRenderer = imageObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        imageObject.transform.localScale = new Vector2(PopupConfiguration.UnlockedEnvironmentParams().spriteSize, PopupConfiguration.UnlockedEnvironmentParams().spriteSize);
        imageObject.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().spriteOffset.x, PopupConfiguration.UnlockedEnvironmentParams().spriteOffset.y, -0.1f);
        return imageObject;
    }

    /// <summary>
    /// Wraps the button in a named holder object under the popup, so the configured scale and
    /// offset apply to the whole button. The z of -0.1 puts it in front of the background.
    /// </summary>
    private static void CreateButton(string name, Transform parent, Sprite sprite, float size, Vector2 offset, ButtonInputHandler.InputEndDelegate callback)
    {
        GameObject button = new GameObject("Btn_" + name);
        button.transform.SetParent(parent);

        BasicButton.CreateButton(name, sprite, callback, button.transform, 12000f, true);

        button.transform.localScale = new Vector3(size, size);
        button.transform.localPosition = new Vector3(offset.x, offset.y, -0.1f);
    }
    
    /// <summary>
    /// Stops the time scale, then builds the root with a headline and two background boxes. Callers
    /// must pair this with `ClosePopup`, which restarts the time scale. The `border` argument goes
    /// to both boxes.
    /// </summary>
    private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset) {
        StopTimeScale();

        GameObject root = new GameObject("Popup_UnlockedEnvironment");

        GameObject headlineObject = new GameObject("Headline");
        headlineObject.transform.SetParent(root.transform);
        CCText headlineCCText = headlineObject.AddComponent<CCText>();
        headlineCCText.Text = headline;

	    // The width is given in unscaled text units so that it equals `size.x` after the 0.18
	    // local scale below. A `size.x` of 4 gives a width of about 22.2, which scales back to 4.
	    headlineCCText.Width = size.x / 0.18f;
        headlineCCText.Alignment = CCText.AlignmentMode.Center;
        headlineCCText.transform.position = new Vector3(size.x * 0.5f, size.y - (size.y * FONT_SIZE_TEXT), -0.1f);
        // The material is set before the font, because the font is looked up from the renderer's
        // material.
        headlineObject.GetComponent<Renderer>().sharedMaterial = PopupConfiguration.UnlockedEnvironmentParams().headlineMaterial;
        headlineCCText.Font = BitmapManager.GetFont(headlineObject.GetComponent<Renderer>().sharedMaterial);
	    headlineObject.transform.localScale = new Vector3(0.18f, 0.18f, 1);
        // Resize the text so that it fits into the space
        float textWidth = size.x * 0.8f;
        FitTextBoxInSpace(headlineCCText, textWidth, size.y * 0.18f, 1);
        headlineObject.transform.position = new Vector3((size.x - textWidth) / 2, size.y - (size.y * 0.05f), -0.075f);

        // The back box keeps the default local position, and the front box is moved to z -0.02 so
        // it draws over it. Both use the popup root's layer and the shared popup background
        // material.
        StretchBox back = new StretchBox(size.x, size.y, border, PopupConfiguration.UnlockedEnvironmentParams().backgroundBack, PopupConfiguration.PopupBackgroundMaterial(), false);
        back.gameObject.transform.parent = root.transform;
        back.gameObject.layer = root.gameObject.layer;

        StretchBox front = new StretchBox(size.x, size.y, border, PopupConfiguration.UnlockedEnvironmentParams().backgroundFront, PopupConfiguration.PopupBackgroundMaterial(), false);
        front.gameObject.transform.parent = root.transform;
        front.gameObject.layer = root.gameObject.layer;
        front.gameObject.transform.localPosition = new Vector3(0, 0, -0.02f);
        front.SetColor(new Color(0.9411765f, 0.93333334f, 0.74509805f));
        
        return root;
    }

    /// <summary>
    /// Single close path used by both buttons. It makes HappyStars hideable again and restarts the
    /// time scale paused in `CreateBackgroundWithHeadline`, then removes this popup's object.
    /// </summary>
    public override void ClosePopup() {
        GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, true);
        RestartTimeScale();
        RemovePopup(gameObject);
    }
}
