using UnityEngine;

/// <summary>
/// Builds tappable buttons: a sprite with a box collider the size of the sprite, a
/// ModularInputHandler and a ButtonInputHandler module that calls the callback on a tap.
/// </summary>
public static class BasicButton
{
    /// <summary>Priority of a button that does not name one: above a popup's modal plane (11999).</summary>
    public const float DEFAULT_PRIORITY = 12000f;

    /// <param name="uiLayer">Puts the button on the "UI" layer, where the UI camera shows it and InputMaster's
    /// UI pass hits it (also a placed prop's accept and cancel buttons, which name no layer).</param>
    public static GameObject CreateButton(string name, Sprite sprite, ButtonInputHandler.InputEndDelegate callback,
        Transform parent, float priority = DEFAULT_PRIORITY, bool uiLayer = true)
    {
        GameObject button = new GameObject(name);
        if (uiLayer) button.layer = LayerMask.NameToLayer("UI");
        if (parent != null) button.transform.SetParent(parent, false);
        button.transform.localPosition = Vector3.zero;
        button.transform.localScale = Vector3.one;

        SpriteRenderer spriteRenderer = button.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        if (GlobalGameObjects.PopupProvider != null && GlobalGameObjects.PopupProvider.buttonMaterial != null)
            spriteRenderer.sharedMaterial = GlobalGameObjects.PopupProvider.buttonMaterial;

        BoxCollider collider = button.AddComponent<BoxCollider>();
        if (sprite != null)
        {
            collider.size = sprite.bounds.size;
            collider.center = sprite.bounds.center;
        }

        AddInput(button, priority, callback);
        return button;
    }

    /// <summary>
    /// A button of the given size: the background sprite stretched over it and the text fitted
    /// inside, centred.
    /// </summary>
    public static GameObject CreateTextButton(string text, Material textMaterial, Sprite background, Material spriteMaterial,
        Vector2 size, ButtonInputHandler.InputEndDelegate callback, Transform parent)
    {
        GameObject button = new GameObject("Button_" + text);
        // A text button is a screen button the UI pass of InputMaster must hit, whatever layer
        // its parent (e.g. the tester menu's plain root) is on.
        button.layer = LayerMask.NameToLayer("UI");
        if (parent != null)
        {
            button.transform.SetParent(parent, false);
        }

        GameObject backgroundObject = new GameObject("Background");
        backgroundObject.layer = button.layer;
        backgroundObject.transform.SetParent(button.transform, false);
        SpriteRenderer backgroundRenderer = backgroundObject.AddComponent<SpriteRenderer>();
        backgroundRenderer.sprite = background;
        if (spriteMaterial != null) backgroundRenderer.sharedMaterial = spriteMaterial;
        if (background != null && background.bounds.size.x > 0f && background.bounds.size.y > 0f)
        {
            backgroundObject.transform.localScale = new Vector3(size.x / background.bounds.size.x, size.y / background.bounds.size.y, 1f);
        }

        GameObject label = new GameObject("Label");
        label.layer = button.layer;
        label.transform.SetParent(button.transform, false);
        label.transform.localPosition = new Vector3(0f, 0f, -0.01f);
        CCText labelText = Helper.CreateText(label, textMaterial, text);
        labelText.WordWrap = false;
        Popup.FitTextBoxInSpace(labelText, size.x * 0.85f, size.y * 0.6f, 1f);

        BoxCollider collider = button.AddComponent<BoxCollider>();
        collider.size = new Vector3(size.x, size.y, 0.1f);

        AddInput(button, DEFAULT_PRIORITY, callback);
        return button;
    }

    private static void AddInput(GameObject button, float priority, ButtonInputHandler.InputEndDelegate callback)
    {
        ModularInputHandler inputHandler = button.AddComponent<ModularInputHandler>();
        inputHandler.SetPriority(priority);
        ButtonInputHandler buttonHandler = button.AddComponent<ButtonInputHandler>();
        if (callback != null) buttonHandler.OnInputEnd += callback;
        // Marks it as a target the gamepad highlight of a popup or menu can move to (GamepadUIBaseInputHandler).
        button.AddComponent<UIInputModule>();
    }
}
