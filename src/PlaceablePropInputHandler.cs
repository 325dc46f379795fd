/*
 * Attaches itself to a prop and takes exclusive input while the player moves it, then hands the
 * prop back to a fresh ModularInputHandler. CreateObject adds the component and calls Init. Init
 * disables every component not in PERMITED_TYPES, points the prop's InputColliders here, and
 * builds the accept, cancel and optional centre buttons, the icon, the range marker and the
 * overlay. Pointer, gamepad and LateUpdate calls all go through GetTargetPosition and then
 * InputUpdate, which moves the prop and runs an overlap test that sets mCanBeUsed, shades
 * consumables and swaps the prop for its icon. Accept, cancel, dustbin and release all end in
 * FinishDrag, which restores the prop and destroys this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The two hints bound to the right upper shoulder carry the names of HasRandomizeButton and
/// HasDustBinButton below. Init gives the centre slot to at most one of those buttons, so the two
/// hints do not apply at the same time.
/// </summary>
[RegisterButtonCombination("T_GAMEPAD_HINT_RANDOMIZE_PROP", "HasRandomizeButton", new int[] { (int)GamePadButton.kButtonRightShoulderUpper })]
[RegisterButtonCombination("T_CONTROLS_CONFIRM", new int[] { (int)GamePadButton.kButtonA })]
[RegisterButtonCombination("T_CONTROLS_CANCEL", new int[] { (int)GamePadButton.kButtonB })]
[RegisterButtonCombination("T_GAMEPAD_HINT_DELETE", "HasDustBinButton", new int[] { (int)GamePadButton.kButtonRightShoulderUpper })]
public class PlaceablePropInputHandler : PlaceableObjectInputHandler, IBackButtonReceiver, INullableUnityObject
{
  // Signatures for the three outcome callbacks. Init adds each one with +=, and OnSuccess,
  // OnCancelClicked and OnDustBinClicked invoke them.
  public delegate void AcceptButtonClicked (InputHandler sender);
  public delegate void DustBinButtonClicked ();
  public delegate void CancelButtonClicked ();

  // all components of this types (and its child types)
  // will be permitted to remain active while the object is placed
  public static readonly List<System.Type> PERMITED_TYPES = new List<System.Type> 
  { 
    typeof(PlaceableObjectData), 
    typeof(ColorizableObject), 
    typeof(ColorizableMesh),
    typeof(LightZone),
    typeof(LightMeshGenerator),
    typeof(ShadowMeshGenerator),
    typeof(PlaceablePropInputHandler),
    typeof(ModularInputHandler),
    typeof(AbsorbShadow),
    typeof(SaveGameObjectPool), 
    typeof(WellController),
    typeof(MoveToGround)
  };

  public AcceptButtonClicked OnAcceptButtonClicked;
  public CancelButtonClicked OnCancelButtonClicked;
  public DustBinButtonClicked OnDustBinButtonClicked;

  // Footprint and behaviour flags for the prop. Init reads it, and InputUpdate and
  // UpdateButtonPositions dereference it without a null check.
  private PlaceableObjectData mObjectData;
  // Consumables under the footprint that are currently tinted at half white. OnSuccess respawns
  // and pools them, and FinishDrag restores their tint.
  private List<Consumable> mConsumablesInRange = new List<Consumable>();
  private ShadowMeshGenerator[] mShadows;
  private GameObject mRangeObject;
  // Instance IDs of colliders that the overlap test in InputUpdate skips. Init fills it with every
  // collider on the prop, including inactive ones.
  private List<int> mOmittedColliderIds = new List<int>();

  // Screen position of the prop after the last InputUpdate. LateUpdate compares against it to
  // detect movement caused by something other than input.
  private Vector3 mLastScreenPosition = Vector3.zero;

  private GameObject mBtnAccept;
  private GameObject mBtnCancel;
  private GameObject mBtnCenter;
  // Pointer-to-object screen offset, so a grabbed prop keeps the grab point instead of snapping
  // its centre under the pointer.
  private Vector3 mInputOffset = Vector3.zero;
  // Screen point where the current input began, passed to ApplyCameraScrolling.
  private Vector3 mInputStart = Vector3.zero;
  private bool mClampInPastureBounds = true;
  private bool mCheckCollisions = true;

  private Camera mUiCamera;

  // Width of the accept button in screen pixels, used to space the buttons when the icon is
  // hidden.
  private float mButtonWidth;

  private bool mScrollCamera;

  // Starts false, so the first MouseBegin or TouchBegin leaves mInputOffset at zero and the prop
  // snaps under the pointer. Later begins, or any begin after SaveOffset, measure the offset.
  private bool mGetOffset;

  // False when the data sets activateOnRelease. No buttons are made in that case, and InputEnd
  // commits the placement on release.
  private bool mHasButtons;

  private bool mClampHeight;
  
  // Set once the prop has been returned to the ObjectPool, so cancel does not move a pooled object
  // back to its start.
  private bool mIsPooled = false;
  
  // Last movement delta from mouse, touch or gamepad. GetTargetPosition reads it to keep x steady
  // past the depth limit.
  private Vector3 mDelta = Vector3.zero;
  // Non-UI children hidden while the icon is shown. They are reactivated when the icon hides and
  // again in FinishDrag.
  private List<GameObject> mDisabledChildren = new List<GameObject>();

  private GameObject mIcon;

  private ConsumablesSpawnManager mConsumableSpawnManager;
  private RandomizableObject mRandomizableObject;
  // Previous state of the analog right trigger, so a held trigger fires the centre action only
  // once when it crosses Config.AxisPressedRatio.
  private bool mRightTriggerWasPressed = false;
  // World bounds of the accept button at creation. It sizes the button layout around the icon.
  private Vector3 mDefaultButtonSize = Vector3.zero;
  private Vector3 mStartPosition = Vector3.zero;
  
  // Height above the pivot where the buttons are anchored: the tallest collider dimension, but at
  // least 0.5.
  private float mButtonPositionY = 0.0f;

  // Scratch list rebuilt on each InputUpdate with the consumables found in range this pass.
  private List<Consumable> mHandledConsumables = new List<Consumable>();
  private GameObject mOverlay;
  // Frame of the last accepted button action. CheckAndUpdateValidInput uses it to allow only one
  // action per frame.
  private int mLastFrameWithButtonPress = -1;

  // The prop currently being placed. CreateObject sets it, and FinishDrag and OnDestroy (while a
  // scene loads) clear it.
  public static GameObject currentlyPlaced = null;

  // Takes an instance of the given type and variation from the ObjectPool, then runs the
  // GameObject overload on it.
  public static PlaceablePropInputHandler CreateObject (ObjectPool.ObjectType objectType, int variation,
                                                        AcceptButtonClicked confirmCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustBinCallback,
                                                        ShopItem item, bool addDustBinButton, Vector3? screenPosition = null)
	{
	  GameObject go = ObjectPool.GetInstance().GetObject(objectType, variation, false);

    return CreateObject(go, confirmCallback, cancelCallback, dustBinCallback, item, addDustBinButton, screenPosition);
	}

  public static PlaceablePropInputHandler CreateObject (GameObject go, 
    AcceptButtonClicked confirmCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustBinCallback,
    ShopItem item, bool addDustBinButton, Vector3? screenPosition = null)
  {
    // Assigned before the checks, so a null object clears the static.
    PlaceablePropInputHandler.currentlyPlaced = go;

    if (go == null)
    {
      return null;
    }

    // Shop items of the consumable type cannot be placed, and this method returns null for them
    // without adding a handler.
    if (item != null)
    {
      // only allow placing of placeable items and deco
      if (item.itemType == ShopItem.ShopItemType.kTypeConsumableItem)
      {
        return null;
      }
    }

    GameObject placedPropRoot = go;

    // Tutorial targets never get a dustbin button.
    if (TutorialSystem.GetInstance().IsTutorialTarget(go))
    {
      addDustBinButton = false;
    }

    PlaceablePropInputHandler instance = placedPropRoot.AddComponent<PlaceablePropInputHandler>();
    PlaceableObjectData objectData = placedPropRoot.GetComponent<PlaceableObjectData>();

    // Init must run before GetTargetPosition, because GetTargetPosition depends on the clamp flags
    // that Init reads from the object data.
    instance.Init(confirmCallback, cancelCallback, dustBinCallback, objectData, item, addDustBinButton);
    if (screenPosition.HasValue)
    {
      placedPropRoot.transform.position = instance.GetTargetPosition(screenPosition.Value);
    }

    // Recorded after the optional move, so cancel returns the prop to this spot and not to where
    // it was before CreateObject.
    instance.SaveStartPosition();

    return instance;
  }

  public void SaveStartPosition()
  {
    mStartPosition = transform.position;
  }

  // Shadow meshes are refreshed after the move because UpdatePosition is what moves them along
  // with the prop.
  private void SetToStartPosition()
  {
    transform.position = mStartPosition;

    if ( mShadows != null && mShadows.Length > 0 )
    {
      for ( int i = 0; i < mShadows.Length; i++ )
      {
        mShadows[i].UpdatePosition();
      }
    }
  }

  // Only the components that EnableComponents(false) switched off, so re-enabling leaves
  // components that were already disabled as they were.
  private List<MonoBehaviour> components = new List<MonoBehaviour>();
  private void EnableComponents(bool enable)
  {
    if (!enable)
    {
      int uiLayer = LayerMask.NameToLayer("UI");

      components.Clear();

      // disable the placed prop, but not part of the gui
      MonoBehaviour[] comps = GetComponentsInChildren<MonoBehaviour>();
      foreach (MonoBehaviour comp in comps)
      {
        // List.Contains compares the component's exact runtime type. Components on UI-layer
        // objects and components that are already disabled are left alone.
        if (!PlaceablePropInputHandler.PERMITED_TYPES.Contains(comp.GetType()) && comp.gameObject.layer != uiLayer && comp.enabled)
        {
          comp.enabled = false;
          components.Add(comp);
        }
      }
    }
    else
    {
      foreach (MonoBehaviour comp in components)
      {
        // Entries can be destroyed while the prop is being placed, so they are skipped.
        if (comp != null)
        {
          comp.enabled = true; 
        }
      }
    }
  }

	public float a = 0.6f;
	public float b = 1f;
	
    // Makes the next MouseBegin or TouchBegin measure the grab offset, even if it is the first
    // one.
    public void SaveOffset()
    {
        mGetOffset = true;
    }

  public void Init (AcceptButtonClicked acceptCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustbinCallback, 
    PlaceableObjectData data, ShopItem item, bool addDustBinButton)
	{
    // Delegates are combined with +=, so repeated Init calls would invoke each callback more than
    // once.
    base.Init(item);

    OnAcceptButtonClicked += acceptCallback;
    OnCancelButtonClicked += cancelCallback;
    OnDustBinButtonClicked += dustbinCallback;

    this.Init(addDustBinButton, data);
	}

  private void Init (bool addDustBinButton, PlaceableObjectData data)
  {
    // Exclusive registration routes all input here until FinishDrag passes null.
    GlobalGameObjects.InputMaster.RegisterInputHandler(this);
    GlobalGameObjects.InputMaster.SetExclusiveHandler( this );

    mUiCamera = GlobalGameObjects.UICamera;
    Vector3 objectScale = transform.localScale;

    bool startAtPastureFront = true;
    // Defaults for when no PlaceableObjectData is given. The data block below overrides them.
    mHasButtons = true;
    mClampInPastureBounds = true;
    mClampHeight = false;
    mCheckCollisions = true;

    mConsumableSpawnManager = GlobalGameObjects.ConsumablesSpawnManager;

    // remove modular input handler behaviour
    Destroy(GetComponent<ModularInputHandler>());

    EnableComponents(false);

    // set new input handler to collider components
    InputCollider[] inputColliders = GetComponentsInChildren<InputCollider>(true);
    foreach (InputCollider col in inputColliders)
    {
      col.handler = this;
    }

    // make sure ignore goal check colliders
    foreach (Collider col in GetComponentsInChildren<Collider>(true))
    {
      AddOmittedColliderId(col.GetInstanceID());
    }

    mObjectData = data;

    if (data != null)
    {
      startAtPastureFront = data.startAtPasutreFront;
      mHasButtons = !data.activateOnRelease;
      mClampInPastureBounds = data.clampInPastureBounds;
      mClampHeight = data.clampHeight;
      mCheckCollisions = data.checkCollisions;

      // renderOnTop lifts every child SpriteRenderer to sorting order 10.
      if (data.renderOnTop)
      {
        SpriteRenderer[] renderes = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderes.Length; i++)
        {
          if(renderes[i] != null)
          {
            renderes[i].sortingOrder = 10;
          }
        }
      }
    }

    // One copy of the desaturated material is shared by all buttons through sharedMaterial. Later
    // reads through Renderer.material give each button its own instance, so their saturation fades
    // independently.
    Material desaturateMaterial = new Material(GlobalGameObjects.ShopItemHolder.desaturatedMaterial);
    desaturateMaterial.SetFloat("_Saturation", 1.0f);

    mIcon = data.GetShopItem().SupplyIcon();
    Vector2 iconSize = mIcon.GetComponentInChildren<SpriteRenderer>().bounds.size;
    mIcon.transform.parent = transform;
    float biggestDimension = Mathf.Max(iconSize.x, iconSize.y);
    // Dividing by the prop's scale cancels the parent scale, and dividing by the larger sprite
    // side normalises it to 0.35 units. Example: prop scale 2 and an icon of 0.7 by 0.5 give a
    // local scale of 0.5 × 0.35 / 0.7 = 0.25, a world scale of 0.5 and a wider side of 0.35, if
    // the size was measured at unit scale.
    mIcon.transform.localScale = new Vector3(1.0f / objectScale.x, 1.0f / objectScale.y, 1.0f / objectScale.z) * 0.35f * ( 1 / biggestDimension);
    // The collider and InputCollider let the player drag the prop by its icon. The icon stays
    // hidden until InputUpdate finds a CollisionObject3D hit.
    mIcon.AddComponent<BoxCollider>();
    mIcon.AddComponent<InputCollider>().handler = this;
    mIcon.SetActive(false);

    if (mHasButtons)
    {
      // Scale that makes buttons 0.25 world units regardless of the prop's scale, using the same
      // inverse-scale trick as the icon.
      Vector3 buttonScale = new Vector3(1.0f / objectScale.x, 1.0f / objectScale.y, 1.0f / objectScale.z) * 0.25f;

      mBtnAccept = BasicButton.CreateButton("Button_Accept", GlobalGameObjects.ShopItemHolder.btnAccept, OnAcceptClicked, transform, PRIORITY_INGAME_UI);
      mBtnAccept.transform.localScale = buttonScale;
      mBtnAccept.GetComponent<Renderer>().sharedMaterial = desaturateMaterial;
      mBtnAccept.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
      mDefaultButtonSize = mBtnAccept.GetComponent<Renderer>().bounds.size;

      mBtnCancel = BasicButton.CreateButton("Button_Cancel", GlobalGameObjects.ShopItemHolder.btnCancel, OnCancelClicked, transform, PRIORITY_INGAME_UI);
      mBtnCancel.transform.localScale = buttonScale;
      mBtnCancel.GetComponent<Renderer>().sharedMaterial = desaturateMaterial;
      mBtnCancel.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);

      // The centre slot holds the dustbin when one is requested. Otherwise it holds a randomize
      // button if the prop has a RandomizableObject, and otherwise it stays empty.
      if (addDustBinButton)
      {
        mBtnCenter = BasicButton.CreateButton("Button_DustBin", GlobalGameObjects.ShopItemHolder.btnDustBin, OnDustBinClicked, transform, PRIORITY_INGAME_UI);
        mBtnCenter.transform.localScale = buttonScale;
        mBtnCenter.GetComponent<Renderer>().sharedMaterial = desaturateMaterial;
        mBtnCenter.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
      }
      else if (GetComponent<RandomizableObject>() != null)
      {
        mRandomizableObject = GetComponent<RandomizableObject>();

        mBtnCenter = BasicButton.CreateButton("Button_Randomize", GlobalGameObjects.ShopItemHolder.btnRandomize, OnRandomizeClicked, transform, PRIORITY_INGAME_UI);
        mBtnCenter.transform.localScale = buttonScale;
        mBtnCenter.GetComponent<Renderer>().sharedMaterial = desaturateMaterial;
        mBtnCenter.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
      }

      // The button's size vector is projected as if it were a point, and the projection of the
      // origin is subtracted, which gives its width in screen pixels.
      Vector3 zeroOnScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(Vector3.zero);
      Vector3 buttonSizeOnScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(mBtnAccept.GetComponent<Renderer>().bounds.size);
      mButtonWidth = (buttonSizeOnScreen.x - zeroOnScreen.x);

      // Must come after mIcon is created, because UpdateButtonPositions reads mIcon.activeSelf.
      UpdateButtonPositions();
    }

    GameObject particle = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/prefPlaceObjectParticle");
    // Rotating 90° about x lays the placement particle flat. It is scaled to the footprint, and
    // InputUpdate moves it to ground level.
    mRangeObject = Instantiate(particle, Vector3.zero, Quaternion.Euler(90.0f, 0.0f, 0.0f)) as GameObject;
    mRangeObject.transform.localScale = new Vector3(data.size.x, data.size.y, 1.0f);

    mShadows = this.gameObject.GetComponentsInChildren<ShadowMeshGenerator>();

    // With a shop item the prop starts at the pasture front or centre and is kept out of saving,
    // and FinishDrag turns saving back on. Without an item the prop already exists, so its current
    // position is stored for PlaceableObject.
    if (mItem != null)
    {
      if (startAtPastureFront)
      {
        PlaceAtPastureFront();
      }
      else
      {
        PlaceInPastureCenter();
      }

      SaveGameObjectPool saveGameObject = GetComponent<SaveGameObjectPool>();
      if (saveGameObject != null)
      {
        saveGameObject.save = false;
      }
    }
    else
    {
      PlaceableObject placeable = GetComponent<PlaceableObject>();
      if (placeable != null)
      {
        placeable.StoreCurrentPosition();
      }
    }

    // Delayed to the end of the frame so the grass is found around the final position set by
    // CreateObject.
    StartCoroutine(ShowDekoGrassAtFinalPosition());

    GlobalGameObjects.PauseButtonController.DisablePauseButton();
    GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

    if (mItem == null)
    {
      DecayHandler decayHandler = GetComponent<DecayHandler>();
      if (decayHandler != null)
      {
        decayHandler.ShowDecayBar(true);
      }
    }

    // The whole hierarchy is activated temporarily so RecalculateColliderSize measures every
    // collider. RevertState restores the previous active states once the overlay is built.
    GameObjectActivator activator = new GameObjectActivator(gameObject);
    activator.SetState(true);

    RecalculateColliderSize();
    // World radius of the overlay hole: half the larger collider side plus 0.15.
    float height = Mathf.Max(colliderSize.x, colliderSize.y) * 0.5f + 0.15f;

    mButtonPositionY = Mathf.Max(maxColliderDimensions.y, 0.5f);

    // The radius is projected at the front depth (worldMin.y used as z) through the main camera
    // and then back through the UI camera. The difference in y gives the same radius in UI units.
    Vector3 referencePositionInWorld = new Vector3(transform.position.x, transform.position.y, GlobalGameObjects.WorldConstraints.worldMin.y);
    Vector3 referencePositionInScreen = Camera.main.WorldToScreenPoint(referencePositionInWorld);
    Vector3 positionLowInScreen = Camera.main.WorldToScreenPoint(referencePositionInWorld + new Vector3(0.0f, height, 0.0f));

    referencePositionInScreen = GlobalGameObjects.UICamera.ScreenToWorldPoint(referencePositionInScreen);
    positionLowInScreen = GlobalGameObjects.UICamera.ScreenToWorldPoint(positionLowInScreen);

    height = positionLowInScreen.y - referencePositionInScreen.y;

    mOverlay = Hole.Create(64, height, height + 0.05f, 10.0f, Color.black, ShopItemHolder.GetInstance().moveObjectOverlayMaterial).gameObject;
    mOverlay.layer = LayerMask.NameToLayer("UI");    

    // Runs until FinishDrag calls StopAllCoroutines.
    StartCoroutine(OverlayWobble(Vector3.one, Vector3.one * 1.1f));

    activator.RevertState();

    GlobalGameObjects.ScreenshotDisplay.DisableButton();
  }

  // Every frame this centres the overlay on the collider middle at UI depth 2.25 and scales it by
  // depth. At min depth 1 − sin(0) = 1 gives 0.975, and at max depth 1 − sin(π/2) = 0 gives 0.625.
  // On top of that it pulses between 1 and 1.1, with a two-second period from sin(t·π).
  private IEnumerator OverlayWobble(Vector3 startScale, Vector3 targetScale)
  {
    float t = 0.0f;
    float min = GlobalGameObjects.WorldConstraints.worldMin.y + 0.5f;
    float max = GlobalGameObjects.WorldConstraints.worldMax.y - 0.5f;
    while (true)
    {
      t += Time.deltaTime;
      Vector3 position = Camera.main.WorldToScreenPoint(transform.position + averageColliderCenter);
      position.z = 2.25f;
      mOverlay.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(position);
      float scaleByPosition = Mathf.Lerp(0.625f, 0.975f, 1.0f - Mathf.Sin(Mathf.PI * 0.5f * ((transform.position.z - min) / (max - min))));
      mOverlay.transform.localScale = Vector3.Lerp(startScale * scaleByPosition, targetScale * scaleByPosition, Mathf.Sin(t * Mathf.PI) *0.5f + 0.5f);
      yield return null;
    }
  }

  private IEnumerator ShowDekoGrassAtFinalPosition()
  {
    yield return new WaitForEndOfFrame();
    HandleGrassInRange(true);
  }

  // Without mGetOffset the offset from the previous grab is kept, which is zero on the first grab.
  protected override void MouseBegin(int button)
  {
    if (mGetOffset)
    {
      mInputOffset = Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position);
    }

    mGetOffset = true;
    mInputStart = Input.mousePosition;
    mDelta = Vector3.zero;

    base.MouseBegin(button);
  }

  protected override void MouseUpdate(int button, Vector3 delta)
  {
    mDelta = delta;
    InputUpdate(Input.mousePosition - mInputOffset);
  }

  // Unlike the mouse path, mInputStart is only updated when the offset is measured.
  protected override void TouchBegin(int fingerId)
  {
    if (mGetOffset)
    {
      Touch touch = Input.touches[0];
      Helper.GetTouchByFingerId(fingerId, out touch);

      mInputOffset = new Vector3(touch.position.x, touch.position.y, 0.0f) - Camera.main.WorldToScreenPoint(transform.position);
      mInputStart = touch.position;
    }

    mGetOffset = true;
    mDelta = Vector3.zero;

    base.TouchBegin(fingerId);
  }

  protected override void TouchUpdate(int fingerId, Vector3 movement, Touch touch)
  {
    mDelta = movement;
    InputUpdate(new Vector3(touch.position.x, touch.position.y, 0) - mInputOffset);
  }

  // Camera scrolling is active only between InputBegin and InputEnd for pointer input.
  // GamePadUpdate sets it itself.
  protected override void InputBegin()
  {
    mScrollCamera = true;
  }

  // Central update. It turns a screen point into a world position, moves the prop and the range
  // marker, then scans the footprint to decide mCanBeUsed, consumable tinting and icon mode.
  // Finally it updates the button tint and scrolls the camera. It is called from pointer updates
  // and from every LateUpdate where no input is claimed.
  protected override void InputUpdate(Vector3 screenPosition, Vector3? movement = null)
  {
    WorldConstraints constraint = GlobalGameObjects.WorldConstraints;

    Vector3 targetPosition = GetTargetPosition(screenPosition);

    // could be wrong, if item is outside the world!!!
    if (movement.HasValue)
    {
      // Only when a movement is passed and its x part is below 0.01: if either depth comparison
      // holds, x stays at the current x.
      if (Mathf.Abs(movement.Value.x) < 0.01f)
      {
        if (Mathf.Abs(targetPosition.z) - Mathf.Abs(constraint.worldMin.y) < 0.01f || Mathf.Abs(targetPosition.z) - Mathf.Abs(constraint.worldMax.y) < 0.01f)
        {
          targetPosition.x = transform.position.x;
        }
      }
    }

    Vector3 ground = targetPosition;
    ground.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(ground);
    // The prop is never placed below the ground height at the target.
    targetPosition.y = System.Math.Max(targetPosition.y, ground.y);

    Vector3 offset = Vector3.zero;
    if (mObjectData != null)
    {
      offset = mObjectData.offset;
    }
    mRangeObject.transform.position = ground + Vector3.up * 0.05f + offset;

    // Starts valid on every pass. Each failed check below clears it.
    mCanBeUsed = true;

    // With mClampHeight the prop sits exactly on the ground, and the x-edge test in the else
    // branch is skipped.
    if (mClampHeight)
    {
      transform.position = ground;
    }
    else
    {
      transform.position = targetPosition;

      // A target within one unit of either x edge of the world cannot be accepted.
      if (targetPosition.x < GlobalGameObjects.WorldConstraints.worldMin.x + 1.0f || targetPosition.x > GlobalGameObjects.WorldConstraints.worldMax.x - 1.0f)
      {
        mCanBeUsed = false;
      }
    }

    // With mClampHeight set this is the only x-edge test. Otherwise it repeats the test above.
    if (!mClampInPastureBounds)
    {
      // keep it in some small bounds, we don not want it to be outside the world
      float border = 1.0f;

      if (targetPosition.x < GlobalGameObjects.WorldConstraints.worldMin.x + border || targetPosition.x > GlobalGameObjects.WorldConstraints.worldMax.x - border)
      {
        mCanBeUsed = false;
      }
    }

    bool waterColliderInRange = false;

    // The search radius is the larger footprint side, or, without collision checks, the larger
    // horizontal extent of the root collider, defaulting to 1.
    float searchRadius = 1.0f;
    if (mCheckCollisions)
    {
      searchRadius = Mathf.Max(mObjectData.size.x, mObjectData.size.y);
    }
    else
    {
      Collider col = GetComponent<Collider>();
      if (col != null)
      {
        searchRadius = Mathf.Max(col.bounds.extents.x, col.bounds.extents.z);
      }
    }

    mHandledConsumables.Clear();

    foreach (Collider col in Physics.OverlapSphere(ground + offset, searchRadius, LayerMask.GetMask(new string[] { "CollideWithSheep", "Items", "CollisionObject3D" })))
    {
      if (col == null)
      {
        continue;
      }

      // do not collide with yourself
      if (col == GetComponent<Collider>())
      {
        continue;
      }

      // do not collide with sheeps
      if (col.CompareTag("Sheep"))
      {
        continue;
      }

      // ignore specific colliders
      if (mOmittedColliderIds.Contains(col.GetInstanceID()))
      {
        continue;
      }

      // only collide with the objects which are really in range
      Vector3 checkPosition = (transform.position + mObjectData.offset);
      Vector3 checkSize = new Vector3(mObjectData.size.x * 2.0f, 1.0f, mObjectData.size.y * 2.0f);
      Vector3 targetPosition1 = col.transform.position;
      Vector3 targetSize = col.bounds.size;

      if (!CheckBoundCollision(checkPosition, checkSize, targetPosition1, targetSize))
      {
        continue;
      }

      // A CollisionObject3D hit, or a CollideWithSheep hit while the prop itself is on
      // CollisionObject3D, turns on icon mode below. Unless the hit is a consumable it also blocks
      // placement.
      if (col.gameObject.layer == LayerMask.NameToLayer("CollisionObject3D"))
      {
        waterColliderInRange = true;
      }
      else if(gameObject.layer == LayerMask.NameToLayer("CollisionObject3D") && col.gameObject.layer == LayerMask.NameToLayer("CollideWithSheep"))
      {
        waterColliderInRange = true;
      }

      // check if item in range of item for grass place controll
      Consumable consumable = col.GetComponent<Consumable>();
      if (consumable == null)
      {
        ItemCollider itemCollider = col.GetComponent<ItemCollider>();
        if (itemCollider != null && itemCollider.item != null && itemCollider.item.GetType().IsSubclassOf(typeof(Consumable)))
        {
          consumable = (Consumable)itemCollider.item;
        }
      }

      // Consumables never block placement. With mCheckCollisions they are tinted once on entering
      // and recorded. Without it they are ignored.
      if (consumable != null)
      {
        if (mCheckCollisions)
        {
          if (!mConsumablesInRange.Contains(consumable))
          {
            mConsumablesInRange.Add(consumable);

            ColorizableObject[] feathers = col.GetComponentsInChildren<ColorizableObject>();
            for (int i = 0; i < feathers.Length; i++)
            {
              feathers[i].SetShadow(this.gameObject, Color.white * 0.5f, 1.0f);
              feathers[i].UpdateColor(true);
            }
          }

          mHandledConsumables.Add(consumable);
        }
      }
      else
      {
        // Any other collider that passes the filters blocks acceptance.
        mCanBeUsed = false;
      }
    }

    // Runs backwards so RemoveAt keeps the remaining indices valid. Destroyed entries are dropped
    // without restoring a tint.
    for (int i = mConsumablesInRange.Count - 1; i >= 0; i--)
    {
      if (!mHandledConsumables.Contains(mConsumablesInRange[i]))
      {
        if (mConsumablesInRange[i] != null)
        {
          ColorizableObject[] feathers = mConsumablesInRange[i].GetComponentsInChildren<ColorizableObject>();
          for (int j = 0; j < feathers.Length; j++)
          {
            feathers[j].SetShadow(this.gameObject, Color.white, 1.0f);
            feathers[j].UpdateColor(true);
          }
        }

        mConsumablesInRange.RemoveAt(i);
      }
    }

    // The randomize button fades toward 0 at 10 per second (1 to 0 in 0.1 s) while the prop
    // overlaps. Icon mode is entered only once, hiding the active non-UI children and showing the
    // icon and overlay.
    if (waterColliderInRange)
    {
      if (HasRandomizeButton())
      {
        float saturation = mBtnCenter.GetComponent<Renderer>().material.GetFloat("_Saturation");
        saturation = Mathf.Max(0, saturation - Time.deltaTime / 0.1f);
        mBtnCenter.GetComponent<Renderer>().material.SetFloat("_Saturation", saturation);
      }

      if ( !mIcon.activeSelf )
      {
        for ( int i = 0; i < transform.childCount; i++ )
        {
          GameObject child = transform.GetChild( i ).gameObject;

          // disable the placed prop, but not part of the gui
          if ( child.layer != LayerMask.NameToLayer( "UI" ) && child.activeSelf)
          {
            child.SetActive(false );  
            mDisabledChildren.Add(child);
          }
        }

        mIcon.SetActive(true);

        if ( mOverlay != null )
        {
          mOverlay.SetActive( true );
        }
      }
    }
    else
    {
      if (HasRandomizeButton())
      {
        float saturation = mBtnCenter.GetComponent<Renderer>().material.GetFloat("_Saturation");
        saturation = Mathf.Min(1, saturation + Time.deltaTime / 0.1f);
        mBtnCenter.GetComponent<Renderer>().material.SetFloat("_Saturation", saturation);
      }

      // Leaving icon mode reactivates exactly the children hidden on entry.
      if ( mIcon.activeSelf )
      {
        for ( int i = 0; i < mDisabledChildren.Count; i++ )
        {
          mDisabledChildren[i].SetActive(true);
        }

        mDisabledChildren.Clear();

        mIcon.SetActive(false);
      }
    }

    // Accept tint moves toward 1 when valid and toward 0 when not, at 10 per second. At 60 fps
    // each frame changes it by about 0.167, so a full fade takes six frames.
    if (mHasButtons)
    {
      float saturation = mBtnAccept.GetComponent<Renderer>().material.GetFloat("_Saturation");
      if (mCanBeUsed)
      {
        saturation = Mathf.Min(1, saturation + Time.deltaTime / 0.1f);
      }
      else
      {
        saturation = Mathf.Max(0, saturation - Time.deltaTime / 0.1f);
      }
      mBtnAccept.GetComponent<Renderer>().material.SetFloat("_Saturation", saturation);
    }
    else
    {
      // Props without buttons show validity instantly through the first child sprite's saturation
      // and the range marker's visibility.
      SpriteRenderer renderer = GetComponentInChildren<SpriteRenderer>();
      if (renderer != null)
      {
        if (mCanBeUsed)
        {
          renderer.material.SetFloat("_Saturation", 1.0f);
          mRangeObject.SetActive(true);
        }
        else
        {
          renderer.material.SetFloat("_Saturation", 0.0f);
          mRangeObject.SetActive(false);
        }
      }
    }

    if (mScrollCamera)
    {
      ApplyCameraScrolling(screenPosition, mInputStart);
    }

    // Stores where the prop ended up on screen. LateUpdate measures the next frame's drift against
    // this value.
    mLastScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
	}

  // Axis-aligned overlap on x and z only. Touching edges count as overlap. Example: p1.x = 0 and
  // s1.x = 2 give [-1, 1], p2.x = 1.5 and s2.x = 1 give [1, 2], no early return is taken, and the
  // result is true.
  private bool CheckBoundCollision(Vector3 p1, Vector3 s1, Vector3 p2, Vector3 s2)
  {
    if (p1.x + s1.x * 0.5f < p2.x - s2.x * 0.5f)
    {
      return false;
    }

    if (p1.x - s1.x * 0.5f > p2.x + s2.x * 0.5f)
    {
      return false;
    }

    if (p1.z + s1.z * 0.5f < p2.z - s2.z * 0.5f)
    {
      return false;
    }

    if (p1.z - s1.z * 0.5f > p2.z + s2.z * 0.5f)
    {
      return false;
    }

    return true;

  }
  // While no touch, mouse or controller input is claimed, this keeps the prop clear of the shop
  // HUD and the right screen edge as the camera moves. Otherwise it refreshes validity and tint
  // every frame.
  protected override void LateUpdate()
  {
    Vector3 currentScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
    Vector3 posDelta = currentScreenPosition - mLastScreenPosition;

    // don't correct placeable object when player is scrolling or using the mouse
    if (mClaimedTouches.Count == 0 && mClaimedMouseInputs.Count == 0 && mClaimedControllerInput.Count == 0)
    {
      float width = mObjectData != null ? mObjectData.size.x : 1.0f;

      Vector3 lastPositionLeft = Camera.main.WorldToScreenPoint(transform.position - new Vector3(width, 0.0f, 0.0f));
      Vector3 lastPositionRight = Camera.main.WorldToScreenPoint(transform.position + new Vector3(width, 0.0f, 0.0f));
      float shopHudWidth = GlobalGameObjects.ShopHud.GetCurrentWidth();

      // The prop's left extent is behind the HUD. The centre is moved so it lies one projected
      // half-width right of the HUD edge. Example: HUD width 200, centre x 150 and right x 250
      // give width2 = 100 and a new x of 300.
      if (lastPositionLeft.x < shopHudWidth)
      {
        float width2 = lastPositionRight.x - currentScreenPosition.x;
        mLastScreenPosition.x = shopHudWidth + width2;

        InputUpdate(mLastScreenPosition);
      }
      else if(lastPositionLeft.x < shopHudWidth && posDelta.x < 0)
      {
        // show hud just after hud is no longer in front of the object
        InputUpdate(mLastScreenPosition);
      }
      else if (lastPositionRight.x > Screen.width && posDelta.x > 0.0f)
      {
        InputUpdate(mLastScreenPosition);
      }
      else
      {
        mLastScreenPosition = currentScreenPosition;

        // force to update section and button states   
        InputUpdate(mLastScreenPosition);
      }
    }

    if (mHasButtons)
    {
      UpdateButtonPositions();
    }

    if ( mShadows != null && mShadows.Length > 0 )
    {
      for ( int i = 0; i < mShadows.Length; i++ )
      {
        mShadows[i].UpdatePosition();
      }
    }
  }

  // Only props without buttons act on release. A valid shop item is snapped to the ground and
  // activated, and every other case simply ends the drag without any accept callback.
  protected override void InputEnd()
  {
    mScrollCamera = false;

    if (!mHasButtons)
    {
      if (mItem != null && mCanBeUsed)
      {
        Vector3 ground = transform.position;
        ground.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(ground);
        transform.position = ground;
        ItemPlaceable placeable = (mItem as ItemPlaceable);
        if (placeable != null) 
        {
            // Both the success and the failure result of the activation end the drag.
            placeable.ActivateItem(this, FinishDrag, FinishDrag);
        } 
        else 
        {
            mItem.ActivateItem(this);
            FinishDrag();
        }
      }
      else
      {
        FinishDrag();
      }
    }
  }

  protected override void GamePadBegin(int index)
  {
    // Gamepad input starts at the prop's own screen position, not at a cursor.
    mInputStart = Camera.main.WorldToScreenPoint(transform.position);
    mDelta = Vector3.zero;

    base.GamePadBegin(index);
  }

  // A accepts. X acts as back only when there is no centre button. The shoulder button, or the
  // trigger crossing the threshold after being released, runs the centre action. The camera
  // scrolls only while the gamepad cursor is near a screen edge.
  protected override void GamePadUpdate(GamePad gamePad, Vector3 movement)
  {
    mDelta = movement;

    base.GamePadUpdate(gamePad, movement);

    if (gamePad.GetButtonDown(GamePadButton.kButtonA))
    {
      OnAcceptClicked();
    }

    if (gamePad.GetButtonDown(GamePadButton.kButtonX) && HasShopButton())
    {
      OnBackButtonPressed();
    }

    // && binds tighter than ||, so the trigger half needs both the earlier release and the new
    // press.
    if (gamePad.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) || !mRightTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
    {
      if (mBtnCenter != null)
      {
        if (HasDustBinButton())
        {
          OnDustBinClicked();
        }
        else
        {
          OnRandomizeClicked();
        }
      }
    }

    mRightTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;
    mScrollCamera = mCameraController.PointIsCloseToScreenEdge(gamePad.GetCursorScreenPosition());
  }

  // While placing, the resource shop may open but screenshots are blocked.
  protected override bool AllowResourceShopToBeOpened()
  {
    return true;
  }

  protected override bool AllowScreenshot()
  {
    return false;
  }

  // Clamps the screen point (y at least 5 px) and casts it onto the Terrain layer within 100
  // units. A miss, or a hit within one unit of the back edge, uses the ray's point at depth max.y
  // − 1 instead. Example: origin z = −10 and direction z = 0.5 give (9 − (−10)) / 0.5 = 38 along
  // the ray for max.y = 10. Clamping and screen bounds are applied afterwards.
  public override Vector3 GetTargetPosition(Vector3 screenPosition)
  {
    screenPosition.x = Mathf.Clamp(screenPosition.x, 0.0f, Screen.width);
    screenPosition.y = Mathf.Clamp(screenPosition.y, 5.0f, Screen.height);
    Vector3 pos = Vector3.zero;

    // place on neutral ground if possible
    Ray ray = Camera.main.ScreenPointToRay(screenPosition);
    RaycastHit hit;

    Vector2 min = GlobalGameObjects.WorldConstraints.worldMin;
    Vector2 max = GlobalGameObjects.WorldConstraints.worldMax;

    bool hitNeutralGround = Physics.Raycast(ray, out hit, 100.0f, LayerMask.GetMask(new string[] { "Terrain" }));
    if (hitNeutralGround)
    {
      if (hit.point.z < GlobalGameObjects.WorldConstraints.worldMax.y - 1.0f)
      {
        pos = hit.point;
      }
      else
      {
        float z = max.y - 1.0f;
        float multiplicator = (z - ray.origin.z) / ray.direction.z;
        pos = ray.origin + multiplicator * ray.direction;
      }
    }
    else
    {
      float z = max.y - 1.0f;
      float multiplicator = (z - ray.origin.z) / ray.direction.z;
      pos = ray.origin + multiplicator * ray.direction;
    }

    // keep it in some small bounds, we don not want it to be outside the world
    float border = 1.0f;

    if (mClampInPastureBounds)
    {
      pos.x = Mathf.Clamp(pos.x, min.x + border, max.x - border);
    }

    if (mClampHeight)
    {
      pos.z = System.Math.Min(pos.z, max.y);
    }

    // After this Max only the far side can still exceed the range. That is possible without
    // mClampHeight, and then a horizontal delta under 0.1 keeps the current x.
    pos.z = Mathf.Max(pos.z, min.y);
    if(pos.z < min.y || pos.z > max.y)
    {
      if(Mathf.Abs(mDelta.x) < 0.1f)
      {
        pos.x = transform.position.x;
      }
    }

    pos = ClampInScreenBounds(pos);

    return pos;
	}

  // Two layouts. In icon mode the buttons are stacked in UI space above the icon. Otherwise they
  // are anchored at mButtonPositionY above the prop and offset in screen pixels. Three buttons sit
  // 1.1 widths apart. Two sit at ±0.55 widths, for example width 0.3 gives centres 0.33 apart with
  // a 0.03 gap.
  private void UpdateButtonPositions()
  {
    float screenDepth = 2.0f;

    if ( mIcon.activeSelf )
    {
      // In icon mode the icon takes its screen x from a point above the prop and its y from the
      // prop's base, converted into the UI camera's world at depth 2.
      float heightOffset = Mathf.Max(maxColliderDimensions.y, 0.5f);
      float x = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * heightOffset).x;
      float y = Camera.main.WorldToScreenPoint(transform.position).y;

      mIcon.transform.position = mUiCamera.ScreenToWorldPoint(new Vector3(x, y, screenDepth));

      float buttonWidth = mDefaultButtonSize.x;
      float buttonHeight = mIcon.GetComponent<Renderer>().bounds.extents.y + mDefaultButtonSize.y * 0.5f + 0.075f;

      if (mBtnCenter != null)
      {
        mIcon.transform.position += new Vector3(0.0f, mIcon.GetComponent<Renderer>().bounds.extents.y + 0.025f, 0.0f);

        mBtnAccept.transform.position = mIcon.transform.position + new Vector3(buttonWidth * 1.1f, buttonHeight, 0.0f);
        mBtnCenter.transform.position = mIcon.transform.position + new Vector3(0.0f, buttonHeight, 0.0f);
        mBtnCancel.transform.position = mIcon.transform.position + new Vector3(-buttonWidth * 1.1f, buttonHeight, 0.0f);
      }
      else
      {
        mIcon.transform.position += new Vector3(0.0f, mIcon.GetComponent<Renderer>().bounds.extents.y * 0.9f, 0.0f);

        mBtnAccept.transform.position = mIcon.transform.position + new Vector3(buttonWidth * 0.55f, buttonHeight, 0.0f);
        mBtnCancel.transform.position = mIcon.transform.position + new Vector3(-buttonWidth * 0.55f, buttonHeight, 0.0f);
      }
    }
    else
    {
      Vector3 currentPositionOnScreen = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * (mButtonPositionY));
      currentPositionOnScreen.z = 0.0f;

      // The vertical offset in UI world units is 0.6 button height plus the data's buttonOffset
      // plus 0.05.
      Vector3 buttonOffset = new Vector3(0.0f, mDefaultButtonSize.y * 0.6f + mObjectData.buttonOffset + 0.05f, 0.0f);

      if (mBtnCenter != null)
      {
        mBtnAccept.transform.position = mUiCamera.ScreenToWorldPoint(currentPositionOnScreen + new Vector3(mButtonWidth * 1.1f, 0, screenDepth)) + buttonOffset;
        mBtnCenter.transform.position = mUiCamera.ScreenToWorldPoint(currentPositionOnScreen + new Vector3(0, 0, screenDepth)) + buttonOffset;
        mBtnCancel.transform.position = mUiCamera.ScreenToWorldPoint(currentPositionOnScreen + new Vector3(-mButtonWidth * 1.1f, 0, screenDepth)) + buttonOffset;
      }
      else
      {
        mBtnAccept.transform.position = mUiCamera.ScreenToWorldPoint(currentPositionOnScreen + new Vector3(mButtonWidth * 0.55f, 0, screenDepth)) + buttonOffset;
        mBtnCancel.transform.position = mUiCamera.ScreenToWorldPoint(currentPositionOnScreen + new Vector3(-mButtonWidth * 0.55f, 0, screenDepth)) + buttonOffset;
      }
    }
	}

  // The layout is refreshed first so the icon's position is current. In icon mode the bar sits on
  // the icon's top edge.
  public override Vector3 GetPositionForDecayBar()
  {
    UpdateButtonPositions();
    if (mIcon.activeSelf)
    {
      return mIcon.transform.position + new Vector3(0.0f, mIcon.GetComponent<Renderer>().bounds.extents.y, 0.0f);
    }
    else
    {
      return base.GetPositionForDecayBar();
    }
  }

  // The first call in a frame returns true and claims that frame. Accept and cancel share the
  // claim, so if A and a button click land in the same frame only the first one runs.
  private bool CheckAndUpdateValidInput()
  {
    if (mLastFrameWithButtonPress < Time.frameCount)
    {
      mLastFrameWithButtonPress = Time.frameCount;
      return true;
    }

    return false;
  }

  // Validity and open popups are checked before the frame token is consumed, so a rejected press
  // does not block another action that frame. A non-ItemPlaceable item only gets ActivateItem here
  // and does not reach OnSuccess from this method.
  private void OnAcceptClicked ()
  {
    if (!mCanBeUsed 
        || GlobalGameObjects.PopupManager.IsPopupOpen())
    {
      return;
    }

    if (!CheckAndUpdateValidInput())
    {
      return;
    }

    if (mItem != null)
    {
      ItemPlaceable placeable = (mItem as ItemPlaceable);
      if (placeable != null) 
      {
          placeable.ActivateItem(this, this.OnSuccess, this.OnCancelClicked);
      } 
      else 
      {
        mItem.ActivateItem(this);
      }
    }
    else
    {
      OnSuccess();
    }
  }

  // The accept callback runs first. With collision checks, each consumable under the footprint is
  // respawned nearby through SpawnConsumableClose and then pooled. Existing props finish the move
  // tutorial, while shop props are returned to the pool and the tutorial is queued.
  private void OnSuccess()
  {
    if (OnAcceptButtonClicked != null)
    {
      OnAcceptButtonClicked(this);
    }

    if (mCheckCollisions)
    {
      for (int i = mConsumablesInRange.Count - 1; i >= 0; i--)
      {
        SpawnConsumableClose(mConsumablesInRange[i]);
        ObjectPool.GetInstance().TryToPoolObject(mConsumablesInRange[i].gameObject, true);

        mConsumablesInRange.RemoveAt(i);
      }
    }

    if (mItem == null)
    {
      TutorialSystem.GetInstance().FinishTutorial<TutorialMoveObjects>(0, false, transform.position + Checkmark.OFFSET_SHEEP, null);
    }
    else
    {
      ObjectPool.GetInstance().PoolObject(this.gameObject, mItem.poolType, mItem.poolVariation);
      mIsPooled = true;
      TutorialSystem.GetInstance().EnqueueTutorial<TutorialMoveObjects>();
    }

    FinishDrag();
  }

  // The first matching rule wins. Example: poison above zero chooses mushrooms even when food is
  // positive, and herbs need positive health together with negative poison. A consumable with no
  // positive factor matching a rule spawns nothing.
  protected void SpawnConsumableClose(Consumable c)
  {
    if (c.poisonFactor > 0.0f)
    {
      mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.mushrooms, c.transform.position);
    }
    else if (c.healthFactor > 0.0f && c.poisonFactor < 0.0f)
    {
      mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.herbs, c.transform.position);
    }
    else if (c.foodFactor > 0.0f && c.loveFactor > 0.0f)
    {
      mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.flowers, c.transform.position);
    }
    else if (c.foodFactor > 0.0f && c.moodFactor > 0.0f)
    {
      mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.clovers, c.transform.position);
    }
    else if (c.foodFactor > 0.0f)
    {
      mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.grass, c.transform.position);
    }
  }

  // If the shop's selection handler still holds this prop, it is released and input goes back to
  // the shop's gamepad handler. The prop returns to its start unless it is pooled, and shop props
  // are pooled after the drag ends.
  private void OnCancelClicked ()
  {
    if (!CheckAndUpdateValidInput())
    {
      return;
    }

    // return to shop
    ItemSelectionInputHandler itemSelectionHandler = GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
    if (itemSelectionHandler != null && itemSelectionHandler.GetPlacedProp() == base.gameObject)
    {
      itemSelectionHandler.SetPlacingGameObject(null);
      this.GiveInputsToHandler(GlobalGameObjects.ShopHud.GetGamePadInputHandler());
    }

    if (OnCancelButtonClicked != null)
    {
      OnCancelButtonClicked.Invoke();
    }

    // don't do this, when the item is pooled
    if (!mIsPooled)
    {
      SetToStartPosition();
    }

    FinishDrag();
    
    if (mItem != null)
    {
      ObjectPool.GetInstance().PoolObject(this.gameObject, mItem.poolType, mItem.poolVariation);
      mIsPooled = true;
    }
  }

  // The callback runs after FinishDrag has queued Destroy(this). Unity delays destruction to the
  // end of the frame, so the callback still runs on a live component.
  private void OnDustBinClicked()
  {
    SetToStartPosition();
    FinishDrag();

    if (OnDustBinButtonClicked != null)
    {
      OnDustBinButtonClicked.Invoke();
    }
  }

  private void OnRandomizeClicked()
  {
    // Randomizing is blocked in icon mode. Shadows are collected again because the new variant can
    // bring other ShadowMeshGenerator children.
    if (mIcon.activeSelf)
    {
      return;
    }

    mRandomizableObject.ActivateNextObject();

    mShadows = this.GetComponentsInChildren<ShadowMeshGenerator>();
  }

  // Undoes Init in order. It clears the static and stops the wobble, restores the shared services,
  // untints consumables, releases exclusive input, shows hidden children, installs a new
  // ModularInputHandler, and re-enables the components and moves colliders over to it. Then it
  // drops the range marker, restores saving, hides grass and releases inputs. Destroy(this)
  // triggers OnDestroy, which removes the buttons and the icon.
  private void FinishDrag()
  {
    PlaceablePropInputHandler.currentlyPlaced = null;
    StopAllCoroutines();

    if(mOverlay != null)
    {
      Destroy(mOverlay);
    }

    GlobalGameObjects.PauseButtonController.EnablePauseButton();
    GlobalGameObjects.InputMaster.RemoveBackButtonReceiver( this );

    if (mCheckCollisions)
    {
      for (int i = mConsumablesInRange.Count - 1; i >= 0; i--)
      {
        ColorizableObject[] feathers = mConsumablesInRange[i].GetComponentsInChildren<ColorizableObject>();
        for (int j = 0; j < feathers.Length; j++)
        {
          feathers[j].SetShadow(this.gameObject, Color.white, 1.0f);
          feathers[j].UpdateColor(true);
        }

        mConsumablesInRange.RemoveAt(i);
      }
    }

    GlobalGameObjects.InputMaster.SetExclusiveHandler( null );

    if (mDisabledChildren.Count > 0)
    {
      for (int i = 0; i < mDisabledChildren.Count; i++)
      {
        mDisabledChildren[i].SetActive(true);
      }
    }

    // The new handler is added before the components are re-enabled, and FindInputModules runs
    // only after, so it sees them enabled.
    ModularInputHandler handler = gameObject.AddComponent<ModularInputHandler>();
    EnableComponents(true);

    handler.FindInputModules();

    if (this.mItem == null)
    {
      DecayHandler decayHandler = GetComponent<DecayHandler>();
      if (decayHandler != null)
      {
        decayHandler.HideDecayBar(true);
      }
    }

    // add new input handler to collider components
    InputCollider[] inputColliders = GetComponentsInChildren<InputCollider>(true);
    foreach (InputCollider col in inputColliders)
    {
      col.handler = handler;
    }

    if (mRangeObject != null)
    {
      Destroy(mRangeObject);
    }

    SaveGameObjectPool saveGameObject = GetComponent<SaveGameObjectPool>();
    // Saving is turned back on only when the pool lists the object as being in the pasture.
    if (saveGameObject != null && ObjectPool.GetInstance().GetObjectsInPasture(saveGameObject.type).Contains(this.gameObject))
    {
      saveGameObject.save = true;
    }

    PlaceableObject placeable = GetComponent<PlaceableObject>();
    if (placeable != null)
    {
      placeable.ReleaseStoredPosition();
    }

    GlobalGameObjects.ScreenshotDisplay.EnableButton();

    HandleGrassInRange(false);

    ReleaseAllInputs(false);
    
    Destroy(this);
	}

	// Public, so other code can exclude extra colliders from the overlap test. Duplicate IDs are
	// simply stored again.
	public void AddOmittedColliderId(int index)
	{
		mOmittedColliderIds.Add (index);
	}
  
	// Unlike InputUpdate this sphere query uses all layers, is centred on the pivot, and has a
	// radius of the larger footprint side or 1.
	private void HandleGrassInRange(bool enable)
  {
    float searchRadius = mObjectData != null ? Mathf.Max(mObjectData.size.x, mObjectData.size.y) : 1.0f;

    Collider[] colliders = Physics.OverlapSphere(transform.position, searchRadius);
    foreach( Collider col in colliders )
    {
			DekoGrass dekoGrass = col.GetComponent<DekoGrass>();

			if(dekoGrass != null)
			{
        if (enable)
        {
          dekoGrass.Show();
        }
        else
        {
          dekoGrass.Hide();
        }
      }
    }
  }

  // Cleanup is skipped entirely on quit. During a scene load only the static is cleared, and the
  // buttons and icon go with the scene.
  protected override void OnDestroy()
  {
    if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
    {
      if (GlobalGameObjects.InputMaster != null)
      {
        GlobalGameObjects.InputMaster.RemoveBackButtonReceiver( this );
      }

      if (mBtnAccept != null)
      {
        Destroy(mBtnAccept);
      }

      if (mBtnCancel != null)
      {
        Destroy(mBtnCancel);
      }

      if (mBtnCenter != null)
      {
        Destroy(mBtnCenter);
      }

      if (mIcon != null)
      {
        Destroy(mIcon);
      }
    }
    else if (!Config.applicationHasQuit && SceneManager.isLoadingScene)
    {
      PlaceablePropInputHandler.currentlyPlaced = null;
    }
	}

  public void OnBackButtonPressed()
  {
    // Deferred to the end of the frame, so cancel runs after the current input pass.
    Helper.CallAtEndOfFrame(OnCancelClicked, this);
  }

  private bool HasDustBinButton()
  {
    return (mBtnCenter != null && mRandomizableObject == null);
  }

  private bool HasRandomizeButton()
  {
    return (mBtnCenter != null && mRandomizableObject != null);
  }

  private bool HasShopButton()
  {
    // True when the centre slot is empty. GamePadUpdate allows X as back only in this case.
    return (mBtnCenter == null);
  }

  // Fixed priority given to InputMaster, which registers this receiver in Init and removes it in
  // FinishDrag and OnDestroy.
  public int GetBackButtonPriority()
  {
    return 4;
  }
}
