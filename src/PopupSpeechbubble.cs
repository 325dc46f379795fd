/*
 * Shows a speech bubble with a description and an arrow pointing at a target object, and keeps it
 * attached as the target moves. Create sizes a stretch box to the fitted text, attaches this
 * handler, a collider and input handlers so that tapping the bubble closes it, scales it by screen
 * density and available height, places it and starts following. FollowAction waits until the popup
 * is opened, focuses the camera around the target, then re-places the bubble every frame until it
 * is closed. PlaceOnTarget maps the target's screen point into UI space, pushes the bubble below
 * the ad area and clamps and flips the arrow. ClosePopup undoes the input, tutorial and sheep
 * hooks added in Create.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupSpeechbubble : Popup
{
  GameObject mSpeechBubble;
  /// <summary>
  /// World object the bubble points at; read every frame by FollowAction and on close.
  /// </summary>
  GameObject mTarget;
  protected Vector3 mScreenOffset = Vector3.zero;
  /// <summary>
  /// Unscaled bubble size from CreateBackgroundWithText; PlaceOnTarget and GetTutorialArrowOffset
  /// multiply or divide by the root scale.
  /// </summary>
  Vector3 mSize = Vector3.zero;
  public bool faceLeft = true;

  
  public static Popup Create(PopupQueue.PopupSpeechbubbleParameters param)
  {
    if (param.ShouldPause)
    {
      Popup.StopTimeScale();
    }

    // Despite its name this is the target's screen position from the main camera.
    Vector3 worldPos = Camera.main.WorldToScreenPoint(param.Target.transform.position);
    Vector2 size = new Vector2(1.5f, 1.0f);
    int layer_UI = LayerMask.NameToLayer("UI");
    float borderDistance = size.x * 0.025f;
    
    // size is passed by ref and comes back as the text-fitted box size, which the collider and
    // mSize use below.
    GameObject rootObj = PopupSpeechbubble.CreateBackgroundWithText(ref size, param.Description, borderDistance, param.Target, out GameObject background, out GameObject arrow);
    rootObj.layer = layer_UI;

    PopupSpeechbubble popupHandler = rootObj.AddComponent<PopupSpeechbubble>();
    popupHandler.mPauseGame = param.ShouldPause;
    // Inputs are blocked while the bubble is assembled and released again after it is placed.
    popupHandler.mBlockInputs = true;
    popupHandler.backbuttonCallback += param.CallbackCancel;
    popupHandler.faceLeft = param.faceLeft;

    BoxCollider collider = background.gameObject.AddComponent<BoxCollider>();
    collider.size = size;
    // The collider spans from the background's origin to size, so its center is half the size.
    collider.center = size * 0.5f;
    popupHandler.mSize = size;

    ModularInputHandler inputHandler = background.gameObject.AddComponent<ModularInputHandler>();
    inputHandler.SetPriority(12000);
    ButtonInputHandler spectateHandler = background.gameObject.AddComponent<ButtonInputHandler>();
    // Any tap that ends on the bubble closes it.
    spectateHandler.OnInputEnd += popupHandler.ClosePopup;
    spectateHandler.ShouldBounce(false);

    // Root scale is density scale times available screen height; PlaceOnTarget reads this scale to
    // get the real size.
    rootObj.transform.localScale = Vector3.one * ScreenData.densityScale;
    rootObj.transform.localScale *= Config.GetAvailableScreenHeight();
    PlaceOnTarget(rootObj, size, worldPos, param.faceLeft);

    Transform[] transforms = rootObj.GetComponentsInChildren<Transform>();
    foreach (Transform child in transforms)
      child.gameObject.layer = layer_UI;

    popupHandler.mSpeechBubble = rootObj;
    // Screen offset between where the root ended up in the UI camera and the target's screen
    // point.
    popupHandler.mScreenOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(rootObj.transform.position) - worldPos;
    popupHandler.mBlockInputs = false;
    popupHandler.mTarget = param.Target;

    popupHandler.FollowTarget();

    var sheep = param.Target.GetComponentInParent<SheepStateMachine>();
    if (sheep != null)
    {
      // This module is found and destroyed again in ClosePopup.
      var module = sheep.gameObject.AddComponent<SheepSpeechbubbleModule>();
      module.popup = popupHandler;
    }

    TutorialSystem.GetInstance().ShowTutorial<TutorialSpeechbubble>(background);

    return popupHandler;
  }

  public void FollowTarget()
  {
    StartCoroutine(FollowAction());
  }

  /// <summary>
  /// Target world position goes to screen through the camera controller's camera, then to UI world
  /// space, with z forced to -6.
  /// </summary>
  protected override Vector3 GetPositionForRootObject()
  {
    Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(GlobalGameObjects.CameraController.GetComponent<Camera>().WorldToScreenPoint(mTarget.transform.position));
    position.z = -6f;
    return position;
  }

  IEnumerator FollowAction()
  {
    while (!mOpened)
      yield return null;

    // Camera focus covers a span 4 units wide centered on the target, given as start point and
    // size (4, 0, 0).
    Vector3 worldPositionMin = mTarget.transform.position - new Vector3(2.0f, 0.0f, 0.0f);
    Vector3 worldPositionMax = mTarget.transform.position + new Vector3(2.0f, 0.0f, 0.0f);
    GlobalGameObjects.CameraController.FocusTarget(worldPositionMin, worldPositionMax - worldPositionMin);

    while (!mClosed)
    {
      Vector3 screenPosition = Camera.main.WorldToScreenPoint(mTarget.transform.position);
      PlaceOnTarget(mSpeechBubble, mSize, screenPosition, faceLeft);
      yield return null;
    }
  }

  protected override void OnFadeInStarts()
  {
    base.OnFadeInStarts();

    // Long presses are disabled while the bubble is visible and re-enabled once its fade-out ends.
    LongPressable.SetLongpressActive(false);
  }

  protected override void OnFadeOutFinished()
  {
    base.OnFadeOutFinished();

    LongPressable.SetLongpressActive(true);

    PopupQueue.PopupParameters param = PopupQueue.GetNextPopupParameters();
    // Focus is reset only if the next queued popup is not another speech bubble, so consecutive
    // bubbles do not reset the camera between them.
    if (param == null || param.GetType() != typeof(PopupQueue.PopupSpeechbubbleParameters))
      GlobalGameObjects.CameraController.ResetFocus();
  }


  #region static helpers
  /// <summary>
  /// Centers the bubble horizontally over the target and raises it by 0.25, using depth -1.25 for
  /// the UI camera. If the top-right corner is above the screen height minus the ad height, the
  /// excess is subtracted from the screen y and the position recomputed: height 1000, ad 100,
  /// corner at 950 gives a 50-pixel shift down.
  /// </summary>
  protected static void PlaceOnTarget(GameObject obj, Vector3 size, Vector3 screenPosition, bool faceLeft)
  {
    Camera camera = GlobalGameObjects.UICamera;


    Vector3 actualSize = new Vector3(size.x * obj.transform.localScale.x, size.y * obj.transform.localScale.y, 0.0f);
    Vector3 worldPosition = camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, -1.25f));
    worldPosition.x -= actualSize.x * 0.5f;
    worldPosition.y += 0.25f;

    // Move popup if too close to top
    Vector2 screenOffset = Vector2.zero;
    Vector3 sizeCheck = camera.WorldToScreenPoint(worldPosition + actualSize);
    if (sizeCheck.y > (Screen.height - Config.GetAdHeight()))
    {
      screenOffset.y = sizeCheck.y - (Screen.height - Config.GetAdHeight());
    }

    if (screenOffset.x != 0.0f || screenOffset.y != 0.0f)
    {
      worldPosition = camera.ScreenToWorldPoint(new Vector3(screenPosition.x - screenOffset.x, screenPosition.y - screenOffset.y, -1.25f));
      worldPosition.x -= actualSize.x * 0.5f;
      worldPosition.y += 0.25f;
    }

    obj.transform.position = worldPosition;

    GameObject arrowObj = obj.transform.Find("ArrowRoot").gameObject;
    SpriteRenderer sprRenderer = arrowObj.GetComponentInChildren<SpriteRenderer>();

    Vector3 arrowPosition = arrowObj.transform.position;

    // The arrow starts 0.15 to the left or right of the target, depending on faceLeft.
    arrowPosition.x = camera.ScreenToWorldPoint(screenPosition).x + (faceLeft ? -0.15f : 0.15f);

    // Make sure the center of the arrow does not exceed the borders of the popup
    float minX = obj.transform.position.x + sprRenderer.bounds.size.x;
    float maxX = obj.transform.position.x + actualSize.x - sprRenderer.bounds.size.x;
    arrowPosition.x = Mathf.Clamp(arrowPosition.x, minX, maxX);

    arrowObj.transform.position = arrowPosition;

    Vector3 arrowScreenPosition = camera.WorldToScreenPoint(arrowObj.transform.position);
    // The arrow is mirrored when the target lies to the right of the arrow on screen, so it always
    // points toward it.
    arrowObj.transform.localScale = new Vector3((screenPosition.x - arrowScreenPosition.x) > 0.0f ? -1.0f : 1.0f, 1.0f, 1.0f);
  }

  /// <summary>
  /// Fits the text into size.x by 0.4 of size.y, then measures the mesh bounds times the text scale
  /// and adds 0.3 on each axis. A 1.2 by 0.3 text gives a 1.5 by 0.6 box, whose border is the
  /// configured fraction times its width.
  /// </summary>
  protected static GameObject CreateBackgroundWithText(ref Vector2 size, string text, float borderDistance, GameObject target, out GameObject bg, out GameObject arrow)
  {
    GameObject bgObj = new GameObject("Popup_Speechbubble");
    #region build background
    float border = PopupConfiguration.StretchBoxBorderSize();

    GameObject textboxCarrier = new GameObject("TextboxCarrier");
    CCText textBox = textboxCarrier.AddComponent<CCText>();
    textBox.transform.parent = bgObj.transform;
    textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
    textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

    SetUpTextBox(textBox, text, GlobalGameObjects.PopupProvider.materialSpeechBubble);
    textBox.LineHeight = 1.0f;      
    FitTextBoxInSpace(textBox, size.x, (0.4f) * size.y, 0.15f);

    textBox.mesh.RecalculateBounds();
    size = textBox.mesh.bounds.size;
    size = size * textBox.transform.localScale.x;

    size = size + new Vector2(0.3f, 0.3f);
    StretchBox box = new StretchBox(size.x, size.y, border * size.x, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), true);
    box.gameObject.transform.parent = bgObj.transform;

    // Text is centered in the box, raised 0.03, and placed in front of it in z.
    textBox.gameObject.transform.localPosition = new Vector3(size.x / 2, size.y / 2 + 0.03f, -0.15f);
    #endregion

    arrow = new GameObject("Arrow");
    arrow.transform.localScale = Vector3.one * border * size.x * 0.6f;
    SpriteRenderer arrowRenderer = arrow.AddComponent<SpriteRenderer>();
    arrowRenderer.sprite = PopupConfiguration.SpeechbubbleArrow();

    // Named ArrowRoot because PlaceOnTarget and GetTutorialArrowOffset look it up by this name.
    GameObject arrowRootObj = new GameObject("ArrowRoot");
    arrowRootObj.transform.parent = bgObj.transform;

    // Arrow root sits slightly below the box origin, by width/27, and in front of it in z.
    Vector3 offset = new Vector3(0.0f, -size.x / 27, -0.05f);
    arrowRootObj.transform.position = box.gameObject.transform.position + offset;

    arrow.transform.parent = arrowRootObj.transform;
    arrow.transform.localPosition = new Vector3(0, 0, 0);

    bg = box.gameObject;
    return bgObj;
  }

  protected virtual GameObject GetButtons(Vector2 size, Action negativeCallback, Action positveCallback, bool shouldPauseGame, float borderDistance)
  {
    Vector3 worldOffset = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
    // Border size in world units is the difference between two screen points run through the UI
    // camera.
    Vector3 borderOffset = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0.0f, PopupConfiguration.StretchBoxBorderSize() * size.x, 0.0f));

    float borderDistance_ = borderOffset.y - worldOffset.y;

    // Button scale is 0.45 of the height minus that border; the button is placed near the
    // bottom-right corner of the box.
    float yesNoButtonScale = size.y * 0.45f - borderDistance_;
    float textSize = FONT_SIZE_TEXT;

    // Acts only when the popup accepts input: it runs the positive callback if there is one, then
    // closes.
    ButtonInputHandler.InputEndDelegate buttonPositiveCallback = delegate()
    {
      if (CanProcessInputs())
      {
        if (positveCallback != null)
          positveCallback();

        ClosePopup();
      }
    };

    GameObject carrier = new GameObject("buttonCarrier");
    GameObject button = BasicButton.CreateButton("button_yes", PopupConfiguration.ButtonAccept(), buttonPositiveCallback, carrier.transform);
    button.transform.parent = carrier.transform;
    button.transform.localPosition = new Vector3(size.x - ( button.GetComponent<Renderer>().bounds.size.x / 2.0f * yesNoButtonScale ) - borderDistance_ / yesNoButtonScale - textSize, (button.GetComponent<Renderer>().bounds.size.y / 2.0f * yesNoButtonScale) + borderDistance_ / yesNoButtonScale + textSize, -0.1f);
    button.transform.localScale = Vector3.one * yesNoButtonScale * ScreenData.densityScale;
    // Makes this button the popup's default input handler.
    defaultInputHandler = button.GetComponent<InputHandler>();

    return carrier;
  }
  #endregion

  public override void ClosePopup()
  {
    // Returns if the popup is not yet opened, so a close request before that has no effect.
    if (!mOpened) return;

    ModularInputHandler modularInputHandler = mTarget.GetComponentInParent<ModularInputHandler>();
    if (modularInputHandler != null)
      modularInputHandler.onInputBlocked -= ClosePopup;

    TutorialSystem.GetInstance().FinishTutorial<TutorialSpeechbubble>();

    // The cancel callback from the parameters runs on every close, including a close from tapping
    // the bubble.
    if (backbuttonCallback!=null)
      backbuttonCallback();
    var sheepSpeechbubbles = mTarget.GetComponentInParent<SheepSpeechbubbleModule>();
    if ( sheepSpeechbubbles != null)
    {
      sheepSpeechbubbles.enabled = false;
      modularInputHandler.RemoveInputModule( sheepSpeechbubbles );
      Destroy(sheepSpeechbubbles);
    }
    Popup.RemovePopup(this.gameObject);
  }

  /// <summary>
  /// Arrow root offset in unscaled bubble units decides the result. Left third doubles it, middle
  /// third gives 0.85, and the rest halves it. With width 2: 0.4 gives 0.8, 1.0 gives 0.85 and 1.6
  /// gives 0.8.
  /// </summary>
  public Vector3 GetTutorialArrowOffset()
  {
    Vector3 switchPosition = mSpeechBubble.transform.Find("ArrowRoot").position;
    Vector3 switchPositionLocal = switchPosition - mSpeechBubble.transform.position;
    switchPositionLocal /= mSpeechBubble.transform.localScale.x;

    Vector3 tutorialPosition;
    if (switchPositionLocal.x < mSize.x * 0.3f)
    {
      tutorialPosition = Vector3.right * switchPositionLocal.x * 2f;
    }
    else if (switchPositionLocal.x < mSize.x * 0.6f)
    {
      tutorialPosition = new Vector3(0.85f, 0, 0);
    }
    else
    {
      tutorialPosition = Vector3.right * switchPositionLocal.x / 2f;
    }

    return tutorialPosition;
  }
}
