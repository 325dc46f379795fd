/*
 * Builds a gem notice popup: a two-layer framed background, a sprite icon and one or two text
 * lines, all parented under the message and laid out as fractions of a 1.6 by 0.575 popup.
 * Initialize reads data, title and text, which must be assigned before it runs;
 * MessageSystem.ShowImportantMessageGems sets them before MessageSystem.Update initializes the
 * message on a later frame. It then places the message at the top screen edge, scales it to the
 * available screen height and hands the start and target points to StartMessage.
 */
using UnityEngine;

public class ImportantMessageGems : ImportantMessage
{
    /// <summary>
    /// Supplies the sprites, colour and text materials every Create method reads; a null value here
    /// throws at the first access in CreateBackground.
    /// </summary>
    public ImportantMessageGemsData data;
    public string title = string.Empty;
    /// <summary>
    /// Optional second line; when left empty only the title is shown, centred vertically.
    /// </summary>
    public string text = string.Empty;

    public override void Initialize(MessageSystem messageSystem)
    {
        base.Initialize(messageSystem);

        Vector2 popupSize = new Vector2(1.6f, 0.575f);

        GameObject backgroundRoot = CreateBackground(popupSize);
        backgroundRoot.transform.localPosition = Vector3.zero;

        GameObject iconRoot = CreateIcon(popupSize.y * 0.65f);
        iconRoot.transform.localPosition = new Vector3(-popupSize.x * 0.38f, popupSize.y * 0.15f, -0.1f);

        GameObject textRoot = CreateText(new Vector2(popupSize.x * 0.6f, popupSize.y * 0.425f));
        textRoot.transform.localPosition = new Vector3(-popupSize.x * 0.195f, 0.01f, -0.15f);


        // calculate position in world space coordinates. UI Node is always based on world spaces
        Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f,
                                                                                     Screen.height,
                                                                                     -9.0f));
        // The start point is the top centre of the screen raised by half the unscaled popup
        // height. The target below sits at 80% of the screen height left after the ad, e.g. 720
        // pixels up for a 1000-pixel screen with a 100-pixel ad.
        position.y += popupSize.y * 0.5f;

        // get the target position for moving on screen and the "off screen point"
        Vector3 targetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f,
                                                                                           (Screen.height - Config.GetAdHeight()) * 0.8f,
                                                                                           -9.0f));

        transform.position = position;
        AddInputComponents(new Vector3(popupSize.x, popupSize.y, 0));

        // this has to be last, because transform.localScale is relativ to the screen but not to the size
        transform.localScale *= Config.GetAvailableScreenHeight();

        StartMessage(position, targetPosition, 3.0f);
    }

    GameObject CreateBackground(Vector2 size)
    {
        const float frameSize = 0.8f;    // image coordinates

        // root node is used for moving 
        GameObject backgroundRoot = new GameObject("BackgroundRoot");
        backgroundRoot.transform.parent = transform;

        // Back and front boxes share size and frame. The front one sits 0.05 lower in z and is
        // tinted with backgroundColor, and the icon (-0.1) and text (-0.15) continue that z order.
        StretchBox background1 = new StretchBox(size.x, size.y, frameSize, data.backgroundBack, mMessageSystem.defaultStretchboxMaterial, false) ;
        background1.gameObject.transform.parent = backgroundRoot.transform;
        background1.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0.0f);
        background1.gameObject.layer = LayerMask.NameToLayer("UI");

        StretchBox background2 = new StretchBox(size.x, size.y, frameSize, data.backgroundFront, mMessageSystem.defaultStretchboxMaterial, false) ;
        background2.gameObject.transform.parent = backgroundRoot.transform;
        background2.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, -0.05f);
        background2.SetColor(data.backgroundColor);
        background2.gameObject.layer = LayerMask.NameToLayer("UI");

        return backgroundRoot;
    }

    GameObject CreateIcon(float height)
    {
        GameObject icon = new GameObject("Icon");
        icon.layer = LayerMask.NameToLayer("UI");
        icon.transform.parent = transform;

        SpriteRenderer spriteRenderer = icon.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = data.icon;
        // Scales the sprite so its rendered height equals height: in Initialize that is 0.575 ×
        // 0.65 = 0.37375, so a sprite 0.5 units high gets scale 0.7475. The bounds are read before
        // Initialize multiplies the message's localScale, so they reflect the unscaled layout.
        icon.transform.localScale = Vector3.one * (height / spriteRenderer.bounds.size.y);

        return icon;
    }

    GameObject CreateText(Vector2 size)
    {
        GameObject rootGameObject = new GameObject("TextRoot");
        rootGameObject.transform.parent = transform;

        // gems amount
        GameObject valueObject = new GameObject("GemsText");
        valueObject.layer = LayerMask.NameToLayer("UI");
        valueObject.transform.parent = rootGameObject.transform;

        CCText valueText = Helper.CreateText(valueObject, data.gemsTextMaterial, title);
        valueText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
        valueText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        valueText.Alignment = CCText.AlignmentMode.Left;

        valueText.mesh.RecalculateBounds();
        // Uniform scale fits the title within the full width or 40% of the height, whichever is
        // tighter. For the 0.96 by 0.244375 box from Initialize and a mesh 2.0 by 0.3, width gives
        // 0.48 and height gives 0.3258, so 0.3258 is used.
        valueObject.transform.localScale = Vector3.one * Mathf.Min(size.x / valueText.mesh.bounds.size.x,
                                                                    size.y * 0.4f / valueText.mesh.bounds.size.y);
        

        // state
        if (text != string.Empty)
        {
            // With a second line, the title is re-anchored at its top and placed at the upper
            // edge, while the state text hangs from the lower edge, splitting the box between
            // them.
            valueText.VerticalAnchor = CCText.VerticalAnchorMode.Top;
            valueObject.transform.localPosition = new Vector3(0, size.y * 0.5f, 0);

            Material messageMaterial = data.stateTextMaterial;
            GameObject messageObject = new GameObject("StateText");
            messageObject.layer = LayerMask.NameToLayer("UI");
            messageObject.transform.parent = rootGameObject.transform;

            CCText messageText = Helper.CreateText(messageObject, messageMaterial, text);
            messageText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
            messageText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
            messageText.Alignment = CCText.AlignmentMode.Left;

            messageText.mesh.RecalculateBounds();
            messageObject.transform.localScale = Vector3.one * Mathf.Min(size.x / messageText.mesh.bounds.size.x,
                                                                       size.y * 0.4f / messageText.mesh.bounds.size.y);
            messageObject.transform.localPosition = new Vector3(0, -size.y * 0.5f, 0);
        }

        // Only the title gets a shadow, offset 0.02 downward.
        Helper.CreateTextShadow(valueObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -0.02f));

        return rootGameObject;
    }
}
