/*
 * Builds a modal popup where the player picks amounts of HappyStars, Wool, Wood and Petal to ask
 * for, then sends them as one Request. Create seeds per-resource amounts from the parameters,
 * derives each resource's cap, builds the headline, one picker per resource and OK/Cancel buttons,
 * then centers the root above the ad area and moves every child to the UI layer. Picker buttons go
 * through OnIncrease/OnDecrease, which change mAmounts and then refresh that resource's button
 * sprites and text. UpdateText in turn refreshes the accept button's saturation. All dictionaries
 * must exist before the pickers are built, because the update methods index them by resource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupSocialRequest : Popup
{
  #region editor fields
  [Serializable]
  public class PopupSocialRequestConfig
  {
    public Texture2D Icon;

    [Header("Stretch box")]
    public Sprite stretchBoxSprite;
    public Material stretchBoxMaterial;

    [Header("Buttons")]
    public Sprite increaseEnabled;
    public Sprite increadeDisabled;
    public Sprite decreaseEnabled;
    public Sprite decreaseDisabled;
    public float buttonSize;
    public Vector2 decreaseOffset;
    public Vector2 increaseOffset;

    [Header("Icon")]
    public float iconSize;
    public Vector2 iconOffset;

    [Header("Bar")]
    public Vector2 barSize;
    public Vector2 barOffset;

    [Header("Text")]
    public Vector2 textSize;
    public Vector2 textOffset;

    [Header("Position")]
    public ResourceConfig happyStarConfig;
    public ResourceConfig woolConfig;
    public ResourceConfig woodConfig;
    public ResourceConfig petalConfig;

    [Header("Navigation")]
    public Sprite OkButton;
    public Sprite CancelButton;
    public float navigationButtonSize;
    public Vector2 okButtonOffset;
    public Vector2 cancelButtonOffset;
  }
  #endregion

  [Serializable]
  public class ResourceConfig
  {
    public Vector3 position;
  }

  [Serializable]
  public class TextComponents
  {
    public CCText Main;
    public CCText Shadow;
  }

  #region member fields
  /// <summary>
  /// Per-resource upper bound used only for the increase button's enabled sprite; filled in Create
  /// before any picker exists.
  /// </summary>
  Dictionary<Resource, int> mResourceMaxima;
  /// <summary>
  /// Requested amounts, one byte per resource, so a value never exceeds 255 and shows at most three
  /// digits.
  /// </summary>
  Dictionary<Resource, byte> mAmounts;

  Dictionary<Resource, SpriteRenderer> mDecreaseButtons;
  Dictionary<Resource, SpriteRenderer> mIncreaseButtons;

  Dictionary<Resource, TextComponents> mTexts;

  GameObject mAcceptButton;
  #endregion

  static public Popup Create(PopupQueue.PopupSocialRequestParameters param)
  {
    // Time is stopped here whatever ShouldPause says; ClosePopup restarts it.
    Popup.StopTimeScale();

    int layer_UI = LayerMask.NameToLayer("UI");
    GameObject rootObj = new GameObject("PopupRoot");
    PopupSocialRequest popup = rootObj.AddComponent<PopupSocialRequest>();
    popup.mPauseGame = param.ShouldPause;

    popup.mAmounts = new Dictionary<Resource, byte>(4);
    popup.mAmounts.Add(Resource.HappyStars, param.happyStarAmount);
    popup.mAmounts.Add(Resource.Wool, param.woolAmount);
    popup.mAmounts.Add(Resource.Wood, param.woodAmount);
    popup.mAmounts.Add(Resource.Petal, param.petalAmount);

    Resource[] resources = new Resource[]{Resource.HappyStars, Resource.Wool, Resource.Wood, Resource.Petal};
    popup.mResourceMaxima = new Dictionary<Resource, int>(4);
    for (int i = 0; i < resources.Length; ++i)
    {
      // The cap is the larger of the passed amount and the resource manager's maximum, so a preset
      // above the normal maximum still shows as full: passed 12 with maximum 10 gives 12.
      popup.mResourceMaxima.Add(resources[i], Mathf.Max(popup.mAmounts[resources[i]], GlobalGameObjects.ResourceManager.ResourceMax[resources[i]]));
    }

    popup.mIncreaseButtons = new Dictionary<Resource, SpriteRenderer>();
    popup.mDecreaseButtons = new Dictionary<Resource, SpriteRenderer>();

    popup.mTexts = new Dictionary<Resource, TextComponents>();


    PopupSocialRequestConfig config = PopupConfiguration.SocialRequestConfig();

    // Must match the background size passed on the next line, because it is used below to center
    // the popup.
    Vector2 size = new Vector2(2f, 1.1f);

    popup.CreateBackgroundWithText( new Vector2(2f, 1.1f), galrerel.Language.Get("T_GIFTS_ASK_HEADLINE"), 0.5f, 0.15125f, 0.0825f );

    // Each picker call adds its resource to the button and text dictionaries; Dictionary.Add
    // throws on a duplicate key, so every resource can be built only once.
    popup.CreateResourcePicker(Resource.HappyStars, param.happyStarAmount, config, config.happyStarConfig);
    popup.CreateResourcePicker(Resource.Wool, param.woolAmount, config, config.woolConfig);
    popup.CreateResourcePicker(Resource.Wood, param.woodAmount, config, config.woodConfig);
    popup.CreateResourcePicker(Resource.Petal, param.petalAmount, config, config.petalConfig);

    GameObject ok = new GameObject("Ok");
    ok.transform.SetParent(rootObj.transform);
    popup.mAcceptButton = BasicButton.CreateButton("ok", config.OkButton, popup.OnOk, ok.transform);
    ok.transform.localScale = new Vector2(config.navigationButtonSize, config.navigationButtonSize);
    ok.transform.localPosition = new Vector3(config.okButtonOffset.x, config.okButtonOffset.y, -2);
    // The desaturate shader supplies the _Saturation property that UpdateAcceptButton sets.
    popup.mAcceptButton.GetComponent<Renderer>().material.shader = Shader.Find("Custom/Desaturate");

    GameObject cancel = new GameObject("Cancel");
    cancel.transform.SetParent(rootObj.transform);
    BasicButton.CreateButton("cancel", config.CancelButton, popup.OnCancel, cancel.transform);
    cancel.transform.localScale = new Vector2(config.navigationButtonSize, config.navigationButtonSize);
    cancel.transform.localPosition = new Vector3(config.cancelButtonOffset.x, config.cancelButtonOffset.y, -2);

    // While the pickers were built mAcceptButton was still null, so their UpdateText calls
    // returned early; this call applies the first greyed or colored state.
    popup.UpdateAcceptButton();

    // Screen center of the area above the ad, turned into UI world space at depth 1; then half the
    // popup size is subtracted, moving the root by (1, 0.55) so the 2 by 1.1 box sits centered on
    // that point.
    Vector3 worldCenter = GlobalGameObjects.UICamera.ScreenToWorldPoint( new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight()) * 0.5f, 1) );
    worldCenter.x -= size.x * 0.5f;
    worldCenter.y -= size.y * 0.5f;

    rootObj.transform.position = worldCenter;

    Transform[] transforms = rootObj.GetComponentsInChildren<Transform>();
    foreach (Transform child in transforms)
      child.gameObject.layer = layer_UI;

    return popup;
  }

  /// <summary>
  /// Hands input back to the prop being placed, if there is one and this popup has an input
  /// handler, then restarts time and removes the popup.
  /// </summary>
  public override void ClosePopup()
  {
    if (PlaceablePropInputHandler.currentlyPlaced != null && GetComponent<PopupInputhandler>() != null)
    {
      GetComponent<PopupInputhandler>().GiveInputsToHandler(PlaceablePropInputHandler.currentlyPlaced.GetComponent<PlaceablePropInputHandler>());
    }

    Popup.RestartTimeScale();
    Popup.RemovePopup(this.gameObject);
  }

  /// <summary>
  /// Headline width is (size.x times the configured percentage minus border) times 1.2. Its height
  /// is centered headlineHeight/2 below the top, minus headlineOffset: with 1.1, 0.15125 and 0.0825
  /// the y is about 0.942.
  /// </summary>
  GameObject CreateBackgroundWithText(Vector2 size, string headline, float border, float headlineHeight, float headlineOffset)
  {
    GameObject backgroundRootObj = new GameObject("Background");

    GameObject background = CreateBackground(size, border);
    background.transform.parent = backgroundRootObj.transform;

    GameObject textboxCarrier = new GameObject("TextboxCarrier");
    CCText headlineText = textboxCarrier.AddComponent<CCText>();
    headlineText.transform.parent = backgroundRootObj.transform;
    headlineText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
    headlineText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

    SetUpTextBox(headlineText, headline, GlobalGameObjects.PopupProvider.materialChallengeTitle);
    FitTextBoxInSpace(headlineText, (size.x * PopupConfiguration.HeadlineWidthPercentage() - border) * 1.2f, headlineHeight, 0.15f);

    headlineText.gameObject.transform.localPosition = new Vector3(0.5f * size.x, size.y - headlineHeight * 0.5f - headlineOffset, -0.05f);

    // Two shadows are stacked: a colored one 0.015 below the text and a shadow-material one 0.03
    // below, pushed 0.01 further back in z so it draws behind.
    Helper.CreateTextShadow(headlineText.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0.0f, -0.015f), 0.0f, new Color(0.133f, 0.314f, 0.455f, 1.0f)); // (34, 80, 116)
    GameObject shadow = Helper.CreateTextShadow(headlineText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -0.03f), 0.0f, null);
    shadow.transform.Translate(0.0f, 0.0f, 0.01f);

    backgroundRootObj.transform.parent = this.transform;
    return backgroundRootObj;
  }


  /// <summary>
  /// Builds one picker under a root named after the resource and placed at resConf.position. The
  /// increase and decrease closures capture resource, so each button always acts on its own entry.
  /// </summary>
  void CreateResourcePicker(Resource resource, int amount, PopupSocialRequestConfig config, ResourceConfig resConf)
  {
    ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(resource);

    GameObject resourceRootObj = new GameObject(Enum.GetName(typeof(Resource), resource));
    
    // Background bar
    StretchBox background = new StretchBox(config.barSize.x, config.barSize.y, 0.3f, config.stretchBoxSprite, config.stretchBoxMaterial, false);
    background.gameObject.transform.SetParent(resourceRootObj.transform);
    background.gameObject.transform.localPosition = config.barOffset;
    background.SetColor(graphics.backgroundColor);

    // Inner bar
    StretchBox bar = new StretchBox(config.barSize.x, config.barSize.y, 0.25f, config.stretchBoxSprite, config.stretchBoxMaterial, false);
    bar.gameObject.transform.parent = background.gameObject.transform;
    bar.gameObject.transform.localPosition = Vector3.zero;

    // Increase button
    GameObject increaseGameObject = new GameObject("Increase");
    increaseGameObject.transform.SetParent(resourceRootObj.transform);
    GameObject increase = BasicButton.CreateButton("increase", config.increaseEnabled, delegate { OnIncrease(resource); }, increaseGameObject.transform);
    increaseGameObject.transform.localScale = new Vector2(config.buttonSize, config.buttonSize);
    increaseGameObject.transform.localPosition = new Vector3(config.increaseOffset.x, config.increaseOffset.y, -2);

    // Stored so UpdateButtonSprites can swap the sprite between enabled and disabled.
    mIncreaseButtons.Add(resource, increase.GetComponent<SpriteRenderer>());

    LongPressable longPressIncrease = (LongPressable) (increase.AddComponent<LongPressable>());
    // Long presses on either button only log through OnLongPressStarted/OnLongPressEnded; the
    // amount changes only on normal button clicks.
    longPressIncrease.callbackSuccess += delegate(Vector3 pos) { OnLongPressStarted(true, resource); };
    longPressIncrease.callbackInputEnd += delegate() { OnLongPressEnded(true, resource); };

    // Decrease button
    GameObject decreaseObj = new GameObject("Decrease");
    decreaseObj.transform.SetParent(resourceRootObj.transform);
    GameObject decrease = BasicButton.CreateButton("decrease", config.decreaseEnabled, delegate { OnDecrease(resource); }, decreaseObj.transform);
    decreaseObj.transform.localScale = new Vector2(config.buttonSize, config.buttonSize);
    decreaseObj.transform.localPosition = new Vector3(config.decreaseOffset.x, config.decreaseOffset.y, -2);

    mDecreaseButtons.Add(resource, decrease.GetComponent<SpriteRenderer>());

    LongPressable longPressDecrease = (LongPressable) (decrease.AddComponent<LongPressable>());
    longPressDecrease.callbackSuccess += delegate(Vector3 pos) { OnLongPressStarted(false, resource); };
    longPressDecrease.callbackInputEnd += delegate() { OnLongPressEnded(false, resource); };

    // Deactivate not required buttons
    UpdateButtonSprites(resource);
    
    // Icon
    GameObject icon = new GameObject("Icon");
    icon.transform.SetParent(resourceRootObj.transform);
    icon.transform.localPosition = new Vector3(config.iconOffset.x, config.iconOffset.y, -2);
    icon.transform.localScale = new Vector2(config.iconSize, config.iconSize);

    SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
    iconRenderer.sprite = graphics.IconWithshadow;

    // Text
    GameObject textObj = new GameObject("CCText");
    textObj.transform.SetParent(resourceRootObj.transform);
    textObj.transform.localPosition = new Vector3(config.textOffset.x, config.textOffset.y, -2);

    CCText text = textObj.AddComponent<CCText>();
    // The box is fitted using the three-character "100" before the real amount is written, so its
    // size does not depend on the starting amount.
    PopupSocialRequest.SetUpTextBox(text, "100", graphics.displayMaterial); // IMPORTANT default text
    PopupSocialRequest.FitTextBoxInSpace(text, config.textSize.x, config.textSize.y, 1);
    text.Font = graphics.displayFont;

    // The shadow is reparented under the text object so it moves with it; both CCTexts get the
    // same font, and UpdateText writes to both.
    GameObject shadowObj = Helper.CreateTextShadow(textObj, graphics.displayShadowMaterial, new Vector2(0.001f, -0.001f), -0.001f, graphics.outlineColor);
    CCText shadow = shadowObj.GetComponent<CCText>();
    shadow.Font = graphics.displayFont;
    shadowObj.transform.SetParent(textObj.transform);

    TextComponents texts = new TextComponents();
    texts.Main = text;
    texts.Shadow = shadow;

    // Added before UpdateText, which reads this entry.
    mTexts.Add(resource, texts);
    UpdateText(resource);

    resourceRootObj.transform.SetParent(gameObject.transform);
    resourceRootObj.transform.localPosition = resConf.position;
  }


  /// <summary>
  /// Decrease is shown disabled at 0 and increase at the cap from mResourceMaxima; e.g. amount 10
  /// with cap 10 disables increase.
  /// </summary>
  void UpdateButtonSprites(Resource r)
  {
    if (mAmounts[r] <= 0)
      mDecreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().decreaseDisabled;
    else
      mDecreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().decreaseEnabled;

    if (mAmounts[r] >= mResourceMaxima[r])
      mIncreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().increadeDisabled;
    else
      mIncreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().increaseEnabled;
  }


  /// <summary>
  /// All four amounts at 0 sets _Saturation to 0, which greys the OK button; any nonzero amount
  /// restores 1. Returns early until the button exists.
  /// </summary>
  void UpdateAcceptButton()
  {
    if (mAcceptButton == null)
      return;

    if (mAmounts[Resource.HappyStars] == 0 && mAmounts[Resource.Wool] == 0 && mAmounts[Resource.Wood] == 0 && mAmounts[Resource.Petal] == 0)
      mAcceptButton.GetComponent<Renderer>().material.SetFloat("_Saturation", 0.0f);
    else
      mAcceptButton.GetComponent<Renderer>().material.SetFloat("_Saturation", 1.0f);
  }

  void UpdateText(Resource r)
  {
    // Byte concatenated to a string gives its decimal form, e.g. 7 becomes "7".
    mTexts[r].Main.Text = "" + mAmounts[r];
    mTexts[r].Shadow.Text = "" + mAmounts[r];

    UpdateAcceptButton();
  }

  /// <summary>
  /// Same all-zero test as UpdateAcceptButton, so a greyed OK button does nothing; otherwise it
  /// sends the four amounts with the configured icon and closes.
  /// </summary>
  void OnOk()
  {
    if (mAmounts[Resource.HappyStars] == 0 && mAmounts[Resource.Wool] == 0 && mAmounts[Resource.Wood] == 0 && mAmounts[Resource.Petal] == 0)
      return;

    Request request = new Request(mAmounts[Resource.HappyStars], mAmounts[Resource.Wool], mAmounts[Resource.Wood], mAmounts[Resource.Petal]);
    RequestManager.Send(request, PopupConfiguration.SocialRequestConfig().Icon);

    ClosePopup();
  }

  void OnLongPressStarted(bool increase, Resource r)
  {
    Debug.Log("Longpress started (" + r + ", " + (increase ? "Increase" : "Decrease") + ")");
  }

  void OnLongPressEnded(bool increase, Resource r)
  {
    Debug.Log("Longpress stopped (" + r + ", " + (increase ? "Increase" : "Decrease") + ")");
  }

  void OnCancel()
  {
    ClosePopup();
  }

  /// <summary>
  /// Increments only below the resource manager's maximum; e.g. 9 with maximum 10 becomes 10, and
  /// further presses leave it at 10. Sprites and text are refreshed either way.
  /// </summary>
  void OnIncrease(Resource r)
  {
    if (mAmounts[r] < GlobalGameObjects.ResourceManager.ResourceMax[r])
    {
      ++mAmounts[r];
    }

    UpdateButtonSprites(r);

    UpdateText(r);
  }

  /// <summary>
  /// The guard matters because a byte at 0 would wrap to 255 on decrement; at 0 the press only
  /// refreshes the display.
  /// </summary>
  void OnDecrease(Resource r)
  {
    if (mAmounts[r] > 0)
    {
      --mAmounts[r];
    }

    UpdateButtonSprites(r);

    UpdateText(r);
  }
}
