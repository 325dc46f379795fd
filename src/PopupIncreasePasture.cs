/*
 * Builds a yes/no purchase popup for a pasture increase. It stacks a headline, a row with the
 * flock-size icon, a bar and "+amount", a price tag, and buttons on a fitted background. Create
 * places elements top-down while adding their heights to currentHeight, sizes the background to
 * the total, then scales and centers the popup.
 */
using UnityEngine;

public class PopupIncreasePasture : PopupYesNoPrice
{
    public static Popup Create(PopupQueue.PopupIncreasePastureParameters param)
    {
        if(param.ShouldPause)
        {
            Popup.StopTimeScale();
        }

        // Define default values.
        Vector2 size = DEFAULT_SIZE;
        int     UI_LAYER = LayerMask.NameToLayer("UI");
        
        // Working variables for dynamically storing the current height to work with by determining size of elements in y-direction.
        // Accumulate and add to size when creating the background to make it fit exactly.
        float   currentHeight   = DEFAULT_PADDING;
        
        // Main GameObject.
        GameObject root = new GameObject("PopupRoot");

        // Attach script.
        PopupIncreasePasture script = root.AddComponent<PopupIncreasePasture>();
        script.mPauseGame = param.ShouldPause;

        // Title.
        float headerHeight;
        GameObject title = CreateHeadline(size, param.Title, out headerHeight);
        title.transform.parent        = root.transform;
        // Each element is centered half its height below the running total. With padding 0.05 and
        // a header 0.2 tall, the title sits at y -0.15 and the total becomes 0.3.
        title.transform.localPosition = new Vector3(0.0f, -currentHeight - (headerHeight * 0.5f), -1.0f);
        currentHeight += headerHeight + DEFAULT_PADDING;

        // The content row is 60% of the popup width and 0.30 tall; headerHeight is reused to hold
        // the row height.
        Vector2    contentSize = new Vector2(size.x * 0.6f, 0.30f);
        GameObject content     = script.CreateContent(contentSize, param.FlockSizeIncrease);
        content.transform.parent        = root.transform;
        headerHeight                    = contentSize.y;
        content.transform.localPosition = new Vector3(0.0f, -currentHeight - (headerHeight * 0.5f), -1.0f);
        currentHeight += headerHeight + DEFAULT_PADDING;

        float priceTagHeight;
        GameObject priceTag = script.CreatePriceTag(param.Prices, out priceTagHeight);
        priceTag.transform.parent = root.transform;

        // Buttons.
        GameObject buttons = script.GetButtons(size, BUTTON_HEIGHT, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, BACKGROUND_BORDER);
        buttons.transform.parent = root.transform;
        headerHeight = BUTTON_HEIGHT;
        // The button row uses the taller of the buttons and the price tag, so neither overlaps
        // what follows.
        buttons.transform.localPosition = new Vector3(0.0f, -currentHeight - (Mathf.Max(headerHeight, priceTagHeight) * 0.5f), -1.1f);
        currentHeight += Mathf.Max(headerHeight, priceTagHeight) + DEFAULT_PADDING;

        //Size buttons.
        ButtonInputHandler[] buttonInputs = buttons.GetComponentsInChildren<ButtonInputHandler>();
        // Moves the price tag to the midpoint of the first two buttons. This needs at least two
        // ButtonInputHandlers under buttons.
        Vector3 newPriceTagPos = (buttonInputs[0].transform.position + buttonInputs[1].transform.position) * 0.5f;
        priceTag.transform.position = newPriceTagPos;

        // Margin bottom.
        currentHeight += 1.0f * DEFAULT_PADDING;

        // Background.
        GameObject background = script.CreateBackground(new Vector2(size.x, currentHeight), BACKGROUND_BORDER);
        background.transform.parent = root.transform;
        // The background's left edge sits at -size.x/2 and its bottom at the final running total.
        background.transform.localPosition = new Vector3(-(size.x * 0.5f), -currentHeight, 0.0f);

        size.y = currentHeight;

        // Scaling.
        root.transform.localScale = Vector3.one * ScreenData.densityScale;
        root.transform.localScale *= Config.GetAvailableScreenHeight(true);

        // Position.
        PlaceInMidOfScreen(root, true);
        // Shifts every part up by half the total height, so the middle of the stack lands on the
        // root. With a total of 1.0, the top ends at +0.5 and the bottom at -0.5.
        title.transform.localPosition       += new Vector3(0.0f, currentHeight * 0.5f, 0.0f);
        content.transform.localPosition     += new Vector3(0.0f, currentHeight * 0.5f, 0.0f);
        buttons.transform.localPosition     += new Vector3(0.0f, currentHeight * 0.5f, 0.0f);
        priceTag.transform.localPosition    += new Vector3(0.0f, currentHeight * 0.5f, 0.0f);
        background.transform.localPosition  += new Vector3(0.0f, currentHeight * 0.5f, 0.0f);

        foreach(Transform child in root.GetComponentsInChildren<Transform>())
        {
            child.gameObject.layer = UI_LAYER;
        }

        // Send statistic.
        GoogleAnalyticsHandler.LogView("INCREASE_PASTURE_POPUP");

        return script;
    }

    /// <summary>
    /// Lays out one row: the icon at the left edge, the right-anchored "+amount" text at the right
    /// edge, and a bar starting at the icon.
    /// </summary>
    protected GameObject CreateContent(Vector2 size, int amount)
    {
        // Define constant values.
        GameObject  root        = new GameObject("GraphicsRoot");
        float       fontSizeMax = size.y * Popup.FONT_SIZE_TEXT;

        // Flocksize symbol.
        GameObject sheep       = new GameObject("Icon");
        SpriteRenderer   sprite = sheep.AddComponent<SpriteRenderer>();
        sprite.sprite              = PopupConfiguration.IconFlocksize();
        // Sprite bounds are unscaled, so dividing gives a rendered icon height equal to size.y,
        // for example 0.30.
        sheep.transform.localScale = Vector3.one * size.y / sprite.bounds.size.y;

        sheep.transform.parent = root.transform;
        // Offset by the sprite's unscaled half-width from the row's left edge, and lowered by
        // fontSizeMax.
        sheep.transform.localPosition = new Vector3(-size.x * 0.5f + sprite.bounds.extents.x, -fontSizeMax, -0.1f);

        // Text.
        GameObject amountGO = new GameObject("Text");
        CCText text         = amountGO.AddComponent<CCText>();
        text.transform.parent = root.transform;
        text.Text = string.Format("+{0}", amount);
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        text.Alignment = CCText.AlignmentMode.Right;
        text.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.PopupProvider.materialUpgradePasture;
        text.Font = GlobalGameObjects.PopupProvider.fontUpgradePasture;
        text.Color = Color.white;
        text.transform.localScale = Vector3.one * size.y * 0.8f;
        text.transform.localPosition = new Vector3 (size.x * 0.5f, 0.0f, -1.0f);
        // Recomputes the mesh bounds so the renderer width used for the bar below matches the new
        // text.
        text.mesh.RecalculateBounds();

        // Create background bar.
        Vector2     rectSize = new Vector2(size.x - sprite.bounds.extents.x - text.GetComponent<Renderer>().bounds.size.x, size.y * 0.5f);
        StretchBox  rectangle       = new StretchBox(rectSize.x, rectSize.y, 0.15f, PopupConfiguration.ProgressbarStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), false);
        rectangle.gameObject.transform.parent        = root.transform;
        rectangle.gameObject.transform.localPosition = new Vector3(sheep.transform.localPosition.x, -rectSize.y * 0.5f - fontSizeMax, 0.0f);
        rectangle.gameObject.transform.localScale    = Vector3.one;

        return root;
    }
}
