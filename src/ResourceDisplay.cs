/*
 * Builds one on-screen box per resource in a fixed list (icon, amount text with shadow, progress
 * bar and plus sign) and slides each box between an off-screen spot right of the screen and a
 * stacked slot under the top-right corner. Start fills the per-resource state, builds the boxes
 * and subscribes to resource changes, the shop open state and ad toggles. ShowResource refreshes
 * the text, marks the box as wanted and starts a per-resource coroutine. That coroutine compacts
 * the shared slot numbers each frame, moves the box one step per frame and counts down its fade
 * timer. A box is kept on screen while it is forced (shop open or storage full) or not allowed to
 * hide.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The ResourceManager this attribute requires is fetched in Start with GetComponent and supplies
/// amounts, maxima, limit checks and the OnResourceChanged event.
/// </summary>
[RequireComponent(typeof(ResourceManager))]
public class ResourceDisplay : MonoBehaviour
{
    // this is the distance to the screen which matches the desired height in independent pixels.
    // To compute it, manually set the resource display in the prefred half screen position and note down the z distance in units.
    // Here is the formula to compute the distance from the half height of the screen:
	//
    // tan(cameraVerticalFoV / 2) = edgeSize / distance 
    // =>
    // 
    // distance = edgeSize/tan(cameraVerticalFoV / 2)
    // 
    // Then round the height to a nice number to complete.
    private const float DEPTH = -2.0f;
    /// <summary>
    /// Seconds ShowResource puts on fadeOutTimer. The coroutine hides a box once the timer reaches
    /// -1, so an unforced box stays about DISPLAY_DURATION + 1 = 4 real seconds after its last
    /// show.
    /// </summary>
    private const float DISPLAY_DURATION = 3.0f;

	/// <summary>
	/// Per-resource assets and colours set in the inspector. Lookups take the first entry whose
	/// type matches, so a resource with no entry makes those lookups throw.
	/// </summary>
	[Serializable]
    public class ResourceGraphics
    {
        public Resource type;
        public Sprite barFront;
        public Sprite barBack;
        public Sprite plus;
        public Sprite simpleIcon;
		public Sprite IconWithshadow;
		public Sprite decoIcon;
		public Sprite close;
		public Vector3 iconOffset;
        public Color textColor;
        public Color outlineColor;
		public Color popupColor;
		public Color buttonColor;
		public Color decoColor;
		public Color backgroundColor;
		public string popupTitle;
		public string storageTitle;
        public GameObject resourceDisplayPrefab;
		public GameObject resourceObjectPrefab;
        public Material textMaterial;
        public Material textMaterialBig;
        public Material amountMaterial;
        public CCFont amountFont;
        public Material displayMaterial;
        public Material displayShadowMaterial;
        public CCFont displayFont;
        public Material priceMaterial;
        public CCFont priceFont;
	}

    [SerializeField]
    private Material mProgressbarMaterial;

    [SerializeField]
    private Material backgroundMaterial;

    public ResourceGraphics[] resourceGraphics;

    /// <summary>
    /// Mutable per-resource state shared by ShowResource, the movement coroutine and the hide,
    /// release and storage-limit methods.
    /// </summary>
    public class ResourceDisplayData
    {
        /// <summary>
        /// True from the moment a coroutine starts moving the box until it finishes. IsVisible()
        /// reads it, and ShowResource starts a coroutine only while it is false.
        /// </summary>
        public bool displayStarted;
        public int slot; // -1 = offscreen, 0 = top, 1 = x-offset, ...
        /// <summary>
        /// Fixed ordering value set in Start; only GetResourceDisplayOrder reads it, while slot
        /// stacking follows the mResources array.
        /// </summary>
        public int order;
        /// <summary>
        /// Seconds left before hiding. ShowResource sets it to DISPLAY_DURATION and the coroutine
        /// lowers it each frame. A value of -1 or below means hidden or heading off screen.
        /// </summary>
        public float fadeOutTimer;
        /// <summary>
        /// Count of outstanding "forever" show requests; ReleaseResource lowers it but never below
        /// zero. While it is positive the fade timer is paused unless all resources are hidden.
        /// </summary>
        public int numForces;
        /// <summary>
        /// Last seen storage-full state, so CheckIfStorageIsFull acts only when that state flips.
        /// </summary>
        public bool isAtLimit;
        /// <summary>
        /// Guards against running two movement coroutines for the same resource at once.
        /// </summary>
        public bool isAnimated;
        /// <summary>
        /// When false, the fade timer never runs, so the box stays in its slot.
        /// </summary>
        public bool allowHide;

        public ResourceDisplayData(int _order)
        {
            order = _order;
            displayStarted = false;
            slot = -1;
            fadeOutTimer = 0.0f;
            numForces = 0;
            isAtLimit = false;
            allowHide = true;
        }
    }

    /// <summary>
    /// Equality and hash by the enum's integer value; used by the Resource-keyed dictionaries
    /// below.
    /// </summary>
    public class ResourceComparer : IEqualityComparer<Resource>
    {
        public bool Equals(Resource x, Resource y)
        {
            return x == y;
        }

        public int GetHashCode(Resource x)
        {
            return (int)x;
        }
    }

    /// <summary>
    /// Each value maps to an Animator state name in PlayResourceAnimation.
    /// </summary>
    public enum ResourceAnimation
    {
        kBigSmile,
        kSurprise,
        kSad,
        kSmile,
        kFull,
    }

    private ResourceManager mResourceManager;
    private Camera mCamera;

    private Dictionary<Resource, ResourceDisplayData> mResourceData = new Dictionary<Resource, ResourceDisplayData>(new ResourceComparer());
    private Dictionary<Resource, CCText> mResourceTexts = new Dictionary<Resource, CCText>(new ResourceComparer());
    private Dictionary<Resource, ProgressBar> mResourceProgressbars = new Dictionary<Resource, ProgressBar>(new ResourceComparer());
    /// <summary>
    /// Created in Start, so it is null until then; PlayResourceAnimation checks for that.
    /// </summary>
    private Dictionary<Resource, GameObject> mResourceDisplays;

    /// <summary>
    /// Parent of all resource boxes; it also carries the single gamepad hint.
    /// </summary>
    private GameObject mResourceDisplayCarrier;

    private ShopHud mShopHud;

    [HideInInspector]
    public Vector2 mResourceDisplaySize;

    private Vector3 mResourceScale;
    /// <summary>
    /// One hint shared by all boxes; the coroutines move its spriteOffset next to the box being
    /// shown.
    /// </summary>
    private GamePadButtonHint mGamePadButtonHint;

    /// <summary>
    /// Iteration order for every loop here. DefineResourceDisplaySlot numbers visible boxes in this
    /// order, so the top-to-bottom stacking follows this array.
    /// </summary>
    private Resource[] mResources = new Resource[] { Resource.Gem, Resource.HappyStars, Resource.Wool, Resource.Wood, Resource.Petal };
    /// <summary>
    /// Set by HideAllResources. While true, forced boxes also count down and hide.
    /// </summary>
    private bool mResourcesAreHidden = false;

    #region Grayscale material for when a resource display can't be clicked currently.
    public Material materialGrayscaleSprites;	// One material for the sprites
    public Material materialGrayscaleText;	// And one for the text
    public Material materialButtonTitle;    // Bigger font color
    #endregion

    // find the highest used slot for the resource display (this displays the offscreen resources in a
    // compact manner)
    private int mHighestUsedSlot;

	/// <summary>
	/// Frame number of the latest ad toggle. Each coroutine keeps a local copy and re-aims when the
	/// two differ.
	/// </summary>
	private int mFrameOfLastAdChange = 0;

    /// <summary>
    /// The order matters here. mResourceData must be filled before CreateResourceDisplays, which
    /// reads each slot, and the event handlers are hooked only after the boxes exist, because they
    /// index mResourceDisplays.
    /// </summary>
    private void Start()
    {
        // Box size in world units before density scaling; text, bar, collider and slot spacing all
        // derive from it.
        mResourceDisplaySize = new Vector2(0.52325f, 0.1495f);
        mResourceDisplays = new Dictionary<Resource, GameObject>();
        mResourceManager = this.gameObject.GetComponent<ResourceManager>();
        mCamera = GlobalGameObjects.UICamera;

		// Assign the custom order of the resource boxes
		mResourceData.Add (Resource.Gem, new ResourceDisplayData (0));
		mResourceData.Add (Resource.HappyStars, new ResourceDisplayData (1));
		mResourceData.Add (Resource.Wool, new ResourceDisplayData (2));
		mResourceData.Add (Resource.Wood, new ResourceDisplayData (3));
		mResourceData.Add (Resource.Petal, new ResourceDisplayData (4));
            
        CreateResourceDisplays();
        mResourceManager.OnResourceChanged += ShowResource;
        mResourceManager.OnResourceChanged += CheckIfStorageIsFull;

        mShopHud = GlobalGameObjects.ShopHud;
        mShopHud.shopOpenStateChangedCallback += this.OnShopOpenStateChanged;

        // Seeds isAtLimit for each resource, so any storage already full at startup is shown,
        // forced and plays its "full" animation.
        for (int i = 0; i < mResources.Length; ++i)
        {
            CheckIfStorageIsFull(mResources[i]);
        }

        // when an ad is shown or hidden we want to move the resources accordingly. With this flag it can be done independent from the screensize
		Config.OnAdsEnabled += this.OnAdStateChanged;
        Config.OnAdsDisabled += this.OnAdStateChanged;
	}

    private void OnDestroy()
    {
        Config.OnAdsEnabled -= this.OnAdStateChanged;
        Config.OnAdsDisabled -= this.OnAdStateChanged;
    }

	/// <summary>
	/// Only records the frame; running coroutines notice the change on their next pass and
	/// recompute their target.
	/// </summary>
	private void OnAdStateChanged()
    {
        // we store the frame in which we should do an update since it is not safe to assume that UpdateResourceDisplayPosition will always be processed after a check on the current ad activation status
		mFrameOfLastAdChange = Time.frameCount;
    }


    /// <summary>
    /// Returns a new dictionary on each call, so callers may modify it without affecting this
    /// component.
    /// </summary>
    public Dictionary<Resource, int> GetResourceDisplayOrder()
    {
        return mResourceData.ToDictionary(x => x.Key, y => y.Value.order);
    }

    public float GetResourceDisplayWidth()
    {
        return this.mResourceDisplaySize.x * ScreenData.densityScale;
    }

    public float GetResourceDisplayHeight()
    {
        return this.mResourceDisplaySize.y * ScreenData.densityScale;
    }

    /// <summary>
    /// Converts the world width to pixels as units / (orthographicSize * 2) * Screen.height. For
    /// example, 0.52325 units with orthographicSize 5 on a 1000 px tall screen gives 0.52325 / 10 *
    /// 1000 ≈ 52.3 px. The result is 0 while no box has started displaying.
    /// </summary>
    public float GetCurrentWidth()
    {
        Camera camera = GlobalGameObjects.UICamera;
        float width = this.GetResourceDisplayWidth() / (camera.orthographicSize * 2.0f) * Screen.height;
        return IsVisible() ? width : 0.0f;
    }

    public Vector3 GetResourceDisplayPosition(Resource resourceType)
    {
        return mResourceDisplays[resourceType].transform.position;
    }

    /// <summary>
    /// Renumbers every box whose slot is not -1 to consecutive slots 0, 1, 2… in mResources order,
    /// and leaves mHighestUsedSlot at the last number used (-1 if none). For example, slots (-1,
    /// 10, -1, 2, 10) become (-1, 0, -1, 1, 2), with the highest used slot 2. The static lastFrame
    /// limits this to one run per frame across all callers.
    /// </summary>
    public void DefineResourceDisplaySlot()
    {
        if (lastFrame == Time.frameCount)
        {
            return;
        }
       
        lastFrame = Time.frameCount;
        mHighestUsedSlot = -1;
        for (int i = 0; i < mResources.Length; ++i)
        {
            ResourceDisplayData rd = mResourceData[mResources[i]];
			if (rd.slot != -1) {
                mHighestUsedSlot++;
				rd.slot = mHighestUsedSlot;
			}
		}
    }

    /// <summary>
    /// Builds the object hierarchy for every resource under the carrier, places each box off screen
    /// and creates the gamepad hint. It returns early, leaving no boxes and no hint, when no
    /// graphics are configured.
    /// </summary>
    private void CreateResourceDisplays()
    {

        mResourceScale = Vector3.one * ScreenData.densityScale;

        if (this.mResourceDisplayCarrier == null)
        {
            this.mResourceDisplayCarrier = new GameObject("resource_display");
            this.mResourceDisplayCarrier.layer = LayerMask.NameToLayer("UI");
        }
        if (this.resourceGraphics.Count() <= 0)
        {
            return;
        }

        // Every slot is still -1 here, so this only resets mHighestUsedSlot to -1 and stamps
        // lastFrame.
        this.DefineResourceDisplaySlot();

        for (int i = 0; i < mResources.Length; ++i)
        {
            Resource resource = mResources[i];
            GameObject display = new GameObject("ResourceAmountDisplay_" + resource);

            display.transform.parent = this.mResourceDisplayCarrier.transform;

            ResourceGraphics g = this.resourceGraphics.Where(x => x.type == resource).ToArray()[0];

            GameObject iconCarrier = new GameObject("resource_icon_scaling_helper");
            GameObject icon = (GameObject)Instantiate(g.resourceDisplayPrefab, display.transform.position, Quaternion.identity);
            icon.transform.parent = iconCarrier.transform;
            iconCarrier.transform.parent = display.transform;
            icon.transform.localPosition = Vector3.zero;
            // The Animator is enabled so that the "smile" state played at the end of this loop
            // takes effect.
            icon.GetComponent<Animator>().enabled = true;

            GameObject textCarrier = new GameObject("textBoxCarrier");
            textCarrier.transform.parent = display.transform;
            CCText resourceText = textCarrier.AddComponent<CCText>();
            resourceText.Alignment = CCText.AlignmentMode.Center;
            resourceText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            resourceText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
            resourceText.Text = mResourceManager.ResourceAmounts[resource].ToString();
            resourceText.GetComponent<Renderer>().sharedMaterial = g.displayMaterial;
            resourceText.Font = g.displayFont;
            resourceText.Color = Color.white;
            resourceText.Width = 4.0f;
            // Scales the text so its rendered height equals the box height. For example, bounds of
            // 0.3 against a height of 0.1495 give a scale of about 0.498.
            resourceText.transform.localScale = Vector3.one * mResourceDisplaySize.y / resourceText.GetComponent<Renderer>().bounds.size.y;
            mResourceTexts.Add(resource, resourceText);

            ProgressBar progressBar = ProgressBar.Create(Vector3.zero, mResourceDisplaySize, g.barBack, g.barFront, 0.0f, 1.0f, GetResourceRatio(resource), mProgressbarMaterial, true, true, new Vector3(-0.001f, 0.005f, 0));
            progressBar.transform.parent = display.transform;
            mResourceProgressbars.Add(resource, progressBar);

            GameObject plus = new GameObject("plusIcon");
            plus.transform.parent = display.transform;
            SpriteRenderer plusIcon = plus.AddComponent<SpriteRenderer>();
            plusIcon.sprite = g.plus;

            // GetComponentsInChildren includes the root, so the loop alone would already cover the
            // display itself.
            display.layer = LayerMask.NameToLayer("UI");
            foreach (Transform child in display.GetComponentsInChildren<Transform>())
            {
                child.gameObject.layer = LayerMask.NameToLayer("UI");
            }

            display.transform.position = mCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height)) + new Vector3(0f, 0f, -10f);

            // This runs after the plus sprite is assigned, because PositionChildren reads the plus
            // renderer's bounds.
            this.PositionChildren(iconCarrier, textCarrier, plus, this.mResourceDisplaySize, g.iconOffset);

            GameObject textShadow = Helper.CreateTextShadow(textCarrier, g.displayShadowMaterial, new Vector2(0.003f, -0.003f), -0.2f, g.outlineColor);
            textShadow.GetComponent<CCText>().Font = g.displayFont;
            textShadow.GetComponent<CCText>().Width = 4.0f;

            // The collider is 1.2 times the box size. The Vector2 converts to a Vector3 with z =
            // 0.
            display.AddComponent<BoxCollider>().size = mResourceDisplaySize * 1.2f;
            display.AddComponent<ModularInputHandler>();
            display.AddComponent<ResourceDisplayInputHandler>().resource = resource;
            display.AddComponent<ActivateOnTap>();

            this.mResourceDisplays.Add(resource, display);

            // The slot is still -1 here, so this is the off-screen position right of the screen.
            display.transform.position = GetTargetPosition(mResourceData[resource].slot, false);

            Rigidbody rigidbody = display.AddComponent<Rigidbody>();
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
            display.transform.localScale = this.mResourceScale;
            this.PlayResourceAnimation(resource, ResourceAnimation.kSmile);

            // mark it as not showing this resource right now ...
            mResourceData[resource].fadeOutTimer = -1.0f;
        }

        this.mGamePadButtonHint = this.mResourceDisplayCarrier.AddComponent<GamePadButtonHint>();
        this.mGamePadButtonHint.button = GamePadButton.kButtonY;
        this.mGamePadButtonHint.spriteOffset = Vector3.zero;
        // Makes the Y-button hint 0.8 times the box height, relative to the sprite's own height.
        this.mGamePadButtonHint.scale = Vector3.one * 0.8f * (this.mResourceDisplaySize.y / GlobalGameObjects.GamePadHints.GetSpriteForButton(GamePadButton.kButtonY).bounds.size.y);
    }

    /// <summary>
    /// Local layout inside one box. The icon is scaled by size.y / 0.6. The plus sits at the left
    /// edge, inset by half its width plus 0.015, and the text is 0.19 further right. For example,
    /// with size.x 0.52325 and a plus 0.06 wide, the plus x is -0.2616 + 0.03 + 0.015 ≈ -0.217 and
    /// the text x is ≈ -0.027.
    /// </summary>
    private void PositionChildren(GameObject iconCarrier, GameObject textCarrier, GameObject plusIcon, Vector2 size, Vector3 iconOffset)
    {
        iconCarrier.transform.localScale = Vector3.one * (size.y / 0.6f);
        iconCarrier.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f) + iconOffset;
		plusIcon.transform.localScale = Vector3.one * 0.5f * (size.y / plusIcon.GetComponent<Renderer>().bounds.size.y);
		plusIcon.transform.localPosition = new Vector3(-size.x / 2.0f + plusIcon.GetComponent<Renderer>().bounds.size.x / 2 + 0.015f, 0.005f, -0.1f);
		textCarrier.transform.localPosition = new Vector3(plusIcon.transform.localPosition.x + 0.19f, 0.0075f, -0.15f);
    }

    /// <summary>
    /// This is the overload OnResourceChanged calls, so resource changes never add a force.
    /// </summary>
    public void ShowResource(Resource resource)
    {
        this.ShowResource(resource, false);
    }

    /// <summary>
    /// Slot 10 is only a "wanted" marker. Compaction replaces it on a later frame, and with five
    /// resources the real slots are only 0–4. Resetting the timer on each call keeps a frequently
    /// changing resource on screen. The text is set on every CCText child, including the shadow
    /// copy.
    /// </summary>
    public void ShowResource(Resource resource, bool forever)
    {
        if (forever)
        {
            mResourceData[resource].numForces++;
        }

        GameObject display = mResourceDisplays[resource];
        mResourceData[resource].fadeOutTimer = DISPLAY_DURATION;
        mResourceData[resource].slot = 10;
        string resourceAmountString = mResourceManager.ResourceAmounts[resource].ToString();

        CCText[] gameObjects = display.GetComponentsInChildren<CCText>();
        for (int i = 0; i < gameObjects.Length; ++i)
        {
            gameObjects[i].Text = resourceAmountString;
        }

        this.UpdateResourceDisplay();

        // Start animation coroutine if it's not running.
        if (!mResourceData[resource].displayStarted)
        {
            this.StartCoroutine(UpdateResourceDisplayPosition(resource));
        }
    }

    public void SetResourceCanBeHidden(Resource resource, bool allowHide)
    {
        mResourceData[resource].allowHide = allowHide;
    }

    /// <summary>
    /// Aims at the slot just below the lowest visible box. It returns one frame's step toward that
    /// point, not the point itself, so callers must call it every frame.
    /// </summary>
    public Vector3 GetPositionBeneathResourceDisplays(Vector3 currentPosition, bool onScreen)
    {
        // Get height of lowest resource separator
        // -> slot = mHighestUsedSlot + 1, y = ScreenData.mapperTop.y - [resource display y position at slot]
        Vector3 resourceSeparatorPosition = this.GetTargetPosition(this.mHighestUsedSlot + 1, onScreen);
        return currentPosition + GetMovement(currentPosition, resourceSeparatorPosition);
    }

    /// <summary>
    /// Static, so one once-per-frame gate is shared by every instance of this component.
    /// </summary>
    private static int lastFrame = -1;

    /// <summary>
    /// Per-resource movement loop. Each frame it waits, re-aims after an ad change, compacts the
    /// slots, re-aims if its slot changed, steps toward the target and counts down the fade timer.
    /// It runs until the slot is -1 and the target is reached, then disables the collider, waits
    /// one more frame, snaps to the target and clears its flags.
    /// </summary>
    private IEnumerator UpdateResourceDisplayPosition(Resource resource)
    {
        GameObject display = mResourceDisplays[resource];
        ResourceDisplayData resourceData = mResourceData[resource];
        
        if (resourceData.isAnimated) 
        {
            // Don't start a new one if there is already one going ...
            yield break; // otherwise this will get a problem ...
        }

		// When the current game state is the transition e.g. after finishing the mission we dont want that the resource display slides in at mission ending
		if (GlobalGameObjects.StateHandler.GetState () == StateHandler.State.Transition) {
			yield break;
		}
        
        resourceData.isAnimated = true;

        
        resourceData.displayStarted = true;

        // The collider is enabled only while the box is being shown and is disabled again at the
        // end of the loop.
        display.GetComponent<Collider>().enabled = true;
        Vector3 topRightAbsolute, topRightCurrent;
        ScreenHelper.GetUpperRightScreenCorner(out topRightAbsolute, out topRightCurrent);

        Vector3 targetPosition = this.GetTargetPosition(resourceData.slot, resourceData.fadeOutTimer < 0.0f);
        int displaySlot = resourceData.slot;

        // Puts the hint left of the box: half its width plus 0.05, scaled by density, with a z
        // offset of -0.05.
        mGamePadButtonHint.spriteOffset = targetPosition + new Vector3(-(mResourceDisplaySize.x * 0.5f + 0.05f) * ScreenData.densityScale, 0.0f, -0.05f);

		int frameOfLastAdChange = this.mFrameOfLastAdChange;
        while (display != null && ((display.transform.position - targetPosition).sqrMagnitude > 0f || resourceData.slot != -1))
        {
			yield return null;

			// update if ad state has changed
			if(frameOfLastAdChange != this.mFrameOfLastAdChange)
			{
				frameOfLastAdChange = this.mFrameOfLastAdChange;
				// After an ad toggle the corners may shift, so the target is recomputed. It is on
				// screen only while the box holds a slot.
				targetPosition = this.GetTargetPosition(resourceData.slot, resourceData.slot >= 0);
				mGamePadButtonHint.spriteOffset = targetPosition + new Vector3(-(mResourceDisplaySize.x * 0.5f + 0.05f) * ScreenData.densityScale, 0.0f, -0.05f);
			}

            this.DefineResourceDisplaySlot();

            if (displaySlot != resourceData.slot)
            {
                // When compaction moves this box to another slot, the target is re-aimed at that
                // slot with the on-screen x.
                targetPosition = this.GetTargetPosition(resourceData.slot, true);
                displaySlot = resourceData.slot;
            }

            if ((display.transform.position - targetPosition).sqrMagnitude > 0f)
            {
                display.transform.position += GetMovement(display.transform.position, targetPosition);
                
                // if resource display has been moved to top, make sure the hint is positioned correctly again
                if (resourceData.slot == 0) {
                    mGamePadButtonHint.spriteOffset = display.transform.position + new Vector3(-(mResourceDisplaySize.x * 0.5f + 0.05f) * ScreenData.densityScale, 0.0f, -0.05f);
                }
            }

            if (resourceData.allowHide)
            {
                // The countdown pauses while forced, unless HideAllResources is in effect.
                if (resourceData.numForces <= 0 || mResourcesAreHidden)
                {
                    resourceData.fadeOutTimer -= RealTimesystem.RealDeltaTime;

                    // The box hides once the timer reaches -1, i.e. DISPLAY_DURATION + 1 seconds
                    // after the last ShowResource.
                    if (resourceData.fadeOutTimer <= -1.0f)
                    {
						bool wasOnTop = resourceData.slot == 0;
                        resourceData.slot = -1;
                        targetPosition = this.GetTargetPosition(resourceData.slot, false);
						if (wasOnTop)
						{
							// if we were on top immediately move the gamepad hint as well (looks nicer)
							mGamePadButtonHint.spriteOffset = targetPosition;
						}
                    }
                }
            }
        }

        display.GetComponent<Collider>().enabled = false;

        yield return null;
		display.transform.position = targetPosition;
    
        resourceData.displayStarted = false;
        
        resourceData.isAnimated = false;
    }

    /// <summary>
    /// Returns one frame's step at 2 units per real second, moving one axis at a time and never
    /// overshooting. While the target is to the right (hiding), only x moves. Otherwise y moves
    /// first until within 0.001, then the normalized vector is used. For example, with a frame time
    /// of 0.02 and a target 1 unit below and 1 unit left, each step is y = -0.04 until y is
    /// aligned.
    /// </summary>
    private Vector3 GetMovement(Vector3 currentPosition, Vector3 targetPosition)
    {
        Vector3 newPosition = targetPosition - currentPosition;
        Vector3 movement = newPosition.normalized * RealTimesystem.RealDeltaTime * 2.0f;
        if (Mathf.Abs(movement.x) > Mathf.Abs(newPosition.x) || Mathf.Abs(movement.y) > Mathf.Abs(newPosition.y))
        {
            movement = newPosition;
        }

        if (newPosition.x > 0.0f)
        {
            movement.y = 0.0f;
            movement.x = Mathf.Clamp(Mathf.Sign(newPosition.x) * RealTimesystem.RealDeltaTime * 2.0f, -Mathf.Abs(newPosition.x), Mathf.Abs(newPosition.x));
            newPosition.y = 0.0f;
        }
        else if (Mathf.Abs(newPosition.y) > 0.001f)
        {
            movement.x = 0;
            movement.y = Mathf.Clamp(Mathf.Sign(newPosition.y) * RealTimesystem.RealDeltaTime * 2.0f, -Mathf.Abs(newPosition.y), Mathf.Abs(newPosition.y));
        }

        return movement;
    }

    /// <summary>
    /// Distance below the top for a slot: padding + 0.12 + half the height + slot * (0.025 +
    /// height), times density. For example, padding 0, density 1 and slot 2 give 0.12 + 0.07475 + 2
    /// * 0.1745 = 0.54375.
    /// </summary>
    private float GetTargetHeight(int slot)
    {
        return (Config.GetPaddingForZPosition(0.0f) + 0.120f + mResourceDisplaySize.y / 2.0f + (0.025f + mResourceDisplaySize.y) * slot) * ScreenData.densityScale;
    }

    /// <summary>
    /// The on-screen x is the first corner's x minus half the width and 0.05. The off-screen x adds
    /// the same amount to the second corner's x. Every y comes from the first corner, less the slot
    /// height and the flock display height.
    /// </summary>
    private Vector3 GetTargetPosition(int slot, bool onScreen)
    {
        Vector3 topRightCorner = ScreenHelper.GetScreenUpperRightCorner(true, true);
        Vector3 topRightCornerWithoutAds = ScreenHelper.GetScreenUpperRightCorner(false, true);

        float targetPositionX = (this.mResourceDisplaySize.x / 2.0f + 0.05f) * ScreenData.densityScale;

        // if onScreen is set to true the target position gets (close to) the intended slot
        float x = onScreen ? topRightCorner.x - targetPositionX : topRightCornerWithoutAds.x +  + targetPositionX;

        // Determine y based on slot
        float y = topRightCorner.y - this.GetTargetHeight(slot) - GlobalGameObjects.FlockSizeDisplay.GetHeight();

        return new Vector3(x, y, DEPTH);
    }

    /// <summary>
    /// With the timers at -1, the next coroutine frame drops below -1 and sends every box off
    /// screen. Clearing displayStarted makes IsVisible() false at once.
    /// </summary>
    public void HideAllResources()
    {
        this.mResourcesAreHidden = true;
        for (int i = 0; i < this.mResources.Length; ++i)
        {
            Resource r = this.mResources[i];
            this.mResourceData[r].fadeOutTimer = -1.0f;
            this.mResourceData[r].displayStarted = false;
        }
    }

    /// <summary>
    /// Clears only the flag; boxes come back on the next ShowResource call.
    /// </summary>
    public void UnhideResources()
    {
        this.mResourcesAreHidden = false;
    }

    /// <summary>
    /// Removes one force per resource, matching one ShowAllResources(true) call.
    /// </summary>
    public void ReleaseAllResources()
    {
        for (int i = 0; i < this.mResources.Length; ++i)
        {
            this.ReleaseResource(this.mResources[i]);
        }
    }

    public void ReleaseResource(Resource resource)
    {
        if (mResourceData[resource].numForces > 0)
        {
            mResourceData[resource].numForces--;
        }
    }

    public bool IsResourceForced(Resource resource)
    {
        return mResourceData[resource].numForces > 0;
    }

    public bool IsVisible()
    {
        for (int i = 0; i < this.mResources.Length; ++i)
        {
            if (this.mResourceData[this.mResources[i]].displayStarted)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True for any assigned slot, including the temporary marker 10.
    /// </summary>
    public bool IsVisible(Resource resource)
    {
        return this.mResourceData[resource].slot >= 0;
    }

    public void ShowTutorial(Resource res)
    {
        TutorialSystem.GetInstance().ShowTutorial<TutorialIncreaseStorage>(mResourceDisplays[res]);
    }

    public void PlayResourceAnimation(Resource res, ResourceAnimation resAnim)
    {
        // Before Start has run, the dictionary is null and the call does nothing.
        if (mResourceDisplays == null)
        {
            return;
        }

        string animationName;
        switch (resAnim)
        {
            case ResourceAnimation.kBigSmile:
                animationName = "big_smile";
                break;
            case ResourceAnimation.kFull:
                animationName = "full";
                break;
            case ResourceAnimation.kSad:
                animationName = "sad";
                break;
            case ResourceAnimation.kSmile:
                animationName = "smile";
                break;
            case ResourceAnimation.kSurprise:
                animationName = "surprise";
                break;
            default:
                animationName = string.Empty;
                break;
        }
        this.mResourceDisplays[res].GetComponentInChildren<Animator>().Play(animationName);
    }

    /// <summary>
    /// Unlimited resources show a full bar. The amount text is rewritten only when the bar value
    /// changes; ShowResource sets the text directly.
    /// </summary>
    public void UpdateResourceDisplay()
    {
        // update progress bar and text
        for (int i = 0; i < mResources.Length; ++i)
        {
            Resource r = mResources[i];
            float ratio = mResourceManager.IsResourceUnlimited(r) ? 1.0f : GetResourceRatio(r);

            if (mResourceProgressbars[r].value != ratio)
            {
                mResourceProgressbars[r].SetValue(ratio);
                mResourceTexts[r].Text = mResourceManager.ResourceAmounts[r].ToString();
            }      
        }
    }

    /// <summary>
    /// fadeOutTimer is only ever set to DISPLAY_DURATION (3) or -1 and otherwise only decreases, so
    /// this test passes for every resource. The smile is skipped for full storages so their "full"
    /// state stays.
    /// </summary>
    public void ShowAllResources(bool forever = false)
    {
        this.mResourcesAreHidden = false;
        for (int i = 0; i < this.mResources.Length; i++)
        {
            Resource r = this.mResources[i];
            if (mResourceData[r].fadeOutTimer <= 3.0f) // i know, not really safe ...
            {
                this.ShowResource(r, forever);
                if (!this.mResourceManager.IsAtResourceLimit(r))
                {
                    this.PlayResourceAnimation(r, ResourceAnimation.kSmile);
                }
            }
        }
    }

    /// <summary>
    /// Shows the full storages without forcing them, so they fade out after the normal duration.
    /// </summary>
    public void ShowFullResources()
    {
        for (int i = 0; i < this.mResources.Length; i++)
        {
            Resource r = this.mResources[i];
            if (mResourceData[r].fadeOutTimer <= 3.0f && this.mResourceManager.IsAtResourceLimit(r)) // i know, not really safe ...
            {
                this.ShowResource(r);
            }
        }
    }

    /// <summary>
    /// Float division, for example 30 / 120 = 0.25. A max of 0 yields Infinity or NaN.
    /// </summary>
    private float GetResourceRatio(Resource r)
    {
        float current = (float)mResourceManager.ResourceAmounts[r];
        float max = (float)mResourceManager.ResourceMax[r];
        return current / max;
    }

    public ResourceGraphics GetGraphicsForResource(Resource r)
    {
        return this.resourceGraphics.Where(x => x.type == r).ToArray()[0];
    }

    /// <summary>
    /// Acts only on transitions. Reaching the limit forces the box on screen (except in the Menu
    /// state) and plays "full". Dropping below the limit removes one force. The ContainsKey check
    /// covers the case where no boxes were built.
    /// </summary>
    private void CheckIfStorageIsFull(Resource currentResource)
    {
        ResourceDisplayData rd = mResourceData[currentResource];
		bool status = mResourceManager.IsAtResourceLimit(currentResource);

        if (this.mResourceDisplays.ContainsKey(currentResource))
        {
            if (!rd.isAtLimit && status)
            {
                rd.isAtLimit = true;

                if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu)
                {
                    this.ShowResource(currentResource, true);
                }
                
                this.PlayResourceAnimation(currentResource, ResourceAnimation.kFull);
            }
            else if (rd.isAtLimit && !status)
            {
                rd.isAtLimit = false;
                this.ReleaseResource(currentResource);
            }
        }
    }

	/// <summary>
	/// An open shop forces every box on screen; closing it removes one force from each.
	/// </summary>
	private void OnShopOpenStateChanged()
	{
        if (!this.mShopHud.shopVisible)
        {
            this.ReleaseAllResources();
        }
        else
        {
            this.ShowAllResources(true);
        }
	}

    public GameObject[] GetResourceDisplays()
    {
        return this.mResourceDisplays.Select(x => x.Value).ToArray();
    }

    /// <summary>
    /// Throws when the resource has no box, because of the [0] on an empty array.
    /// </summary>
    public GameObject GetResourceDisplay(Resource resource)
    {
        return this.mResourceDisplays.Where(x => x.Key == resource).Select(x => x.Value).ToArray()[0];
    }
}
