/*
 * Runs the title menu: Init builds the play, settings and social buttons and hides the scene under
 * an opaque black overlay. Start then waits for save data, if a save manager exists, before
 * StartGame adds the right-side buttons and badges, spawns background sheep, grass and clouds, and
 * opens any first-start popups. Update fades the overlay out and shows the logo and play button.
 * CloseMainmenu and OpenMainmenu are timed coroutines that tween the menu off or on screen, move
 * the camera and switch the global state between Game and Menu. mActiveTweenCount, mButtonPressed
 * and mFaded gate the play, settings, back and social callbacks.
 */
#pragma warning disable 109

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using galrerel;

public class MainMenuController : MonoBehaviour, IPurchaseObserver, IBackButtonReceiver, INullableUnityObject
{
	public Sprite pauseButtonSprite;
	public Sprite playButtonSprite;
	public Sprite restoreButtonSprite;
	public Sprite environmentButtonSprite;
	public Sprite newsButtonSprite;
	public Sprite fbButtonSprite;
	public Sprite ytButtonSprite;
	public Sprite instaButtonSprite;
	public Sprite twitterButtonSprite;
	public Sprite gpButtonSprite;
	public Sprite spinnerSprite;

	public Sprite badgeSprite;
	public CCFont badgeTextFont;
	public Material badgeTextMaterial;

	/// <summary>
	/// Both are created only when the restore-transactions button exists; EnableSpinner swaps them
	/// on that button, using the desaturated copy while the spinner shows.
	/// </summary>
	private Material mSaturated;
	private Material mDesaturated;

	/// <summary>
	/// Set to the closures returned by CreateBadge. Calling one with a count redraws that badge.
	/// They stay null until CreateButtonsRight runs in StartGame, so any caller before that would
	/// throw.
	/// </summary>
	private System.Action<int> mEnvironmentBadgeUpdate;
	private System.Action<int> mNewsBadgeUpdate;

	private enum PlayButtonAnimations
	{
		kAnimateIn,
		kAnimateOut,
		kNoAnimation
	}

	/// <summary>
	/// Overlay fade in Update: alpha stays at 1 for mOpaqueTime seconds, then falls linearly to 0
	/// over mFadeTime seconds, 0.75 s in total.
	/// </summary>
	private float mAlpha = 1f;
	private float mOpaqueTime = 0.01f;
	private float mFadeTime = 0.74f;

	private ModularInputHandler[] mInputHandlers;
	private GamepadUIBaseInputHandler mInputHandler;
	private InputHandler mClaimee;

	private GameObject buttonsRight;
	private GameObject mBtnRT;
	private GameObject mSpinner;
	private GameObject mPlayButton;
	private GameObject mPauseButton;
	public GameObject Logo;
	public GameObject Sheep;
	public GameObject Ground;
	[SerializeField] private GameObject mButtonBackground; 

	[SerializeField] private GameObject mOverlay;
	private Renderer mOverlayRenderer;
	float buttonHeight = 1.0f;

	private Animator mLogoAnimator;
	private bool mFaded;
	private float mFadeTimer;
	private bool mColorized;

	// Tweens
	private TweenComponent buttonsRightTween;
	private TweenComponent socialTween;
	private TweenComponent playTween;
	private TweenComponent logoTween;
	private TweenComponent groundTween;

	/// <summary>
	/// Each animation helper increments this and schedules DecreaseTweenCount for its duration;
	/// while it is above zero the guarded button callbacks return at once.
	/// </summary>
	private int mActiveTweenCount;

	/// <summary>
	/// True while a settings or quit popup opened from the menu is up. CloseSettingsMenu, the quit
	/// popup's cancel and OpenMainMenu clear it.
	/// </summary>
	private bool mButtonPressed;
	/// <summary>
	/// Number of popups currently open, as counted through the PopupQueue events in HideButtons.
	/// </summary>
	private int requestHiding;

	// Foreground objects - only for the animation
	[SerializeField] private SpriteRenderer[] GroundSprites;
	/// <summary>
	/// ColorizeGround gives these quads the current environment's material and a darkened copy of
	/// the menu ground colour.
	/// </summary>
	[SerializeField] private GameObject[] GroundQuads;

	/// <summary>
	/// ColorizeGround multiplies each RGB channel of the ground colour by this for the quad vertex
	/// colours, so quads are darker than GroundSprites.
	/// </summary>
	float mQuadColorMultiplier = 0.75686276f;

	float percentGroundTime;
	/// <summary>
	/// Off-screen ground offset set by CalculateForegroundPosition; GroundAnimation tweens the
	/// ground parent between this and the origin.
	/// </summary>
	Vector3 groundPosition;

	/// <summary>
	/// One entry per environment. ColorizeGround activates only the entry that matches the current
	/// environment and applies that entry's material to the ground.
	/// </summary>
	[System.Serializable]
	public class ForegroundData
	{
		public Environments environment;
		public Material material;
		public GameObject[] gameObjects;
	}
	public ForegroundData[] decoObjects;

	Vector3 mScale;
	Vector3 mButtonScale;

	private bool mIsPaused;
	private bool mInitialized;
	private bool mSaveGameManagerAvailable;

	/// <summary>
	/// Timers count down in real time in Update. mBlinkCounter counts blinks left before a quick
	/// 1.25 s repeat. Starting at 1: the first blink sets a 2-4 s wait and the counter to 0; the
	/// next blink sets 1.25 s and a new counter of 4-8 after the decrement.
	/// </summary>
	Animator SheepAnimator;
	float mBlinkTimer = 1.0f;
	float mSmileTimer = 2.0f;
	bool mSmiling = true;
	int mBlinkCounter = 1;

	/// <summary>
	/// XZ rectangle in which SpawnBackgroundObjects places objects; OnDrawGizmosSelected draws it
	/// in the editor.
	/// </summary>
	[Header("Background Objects")]
	public ObjectBounds bounds;
	public GameObject menuSheepPrefab;
	public int menuSheepAmount = 1;
	public int menuGrassAmount = 1;
	public GameObject menuCloudPrefab;
	public int menuCloudAmount = 1;

	List<IMenuBackgroundObject> mBackgroundObjects = new List<IMenuBackgroundObject>();

	// Camera
	public Camera bannerCamera;
	
	/// <summary>
	/// CloseMainmenu invokes this with false when the game view is reached, and OpenMainmenu with
	/// true when the menu is back.
	/// </summary>
	public delegate void OnCamerashotEnded(bool intoMainmenu);
	public OnCamerashotEnded onCamerashotEnded;

	/// <summary>
	/// Builds the parts of the menu that need no save data, then leaves the menu hidden under a
	/// black overlay with input blocked, messages paused and time stopped. Update lifts the
	/// overlay. Start guards the call with mInitialized so it runs once.
	/// </summary>
	private void Init()
	{
		// Screen pixel (0,0) is the lower-left corner, so the controller's local origin sits there
		// in UI-camera world space.
		transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		mScale = Vector3.one * 0.35f;

		SheepAnimator = Sheep.GetComponent<Animator>();

		mOverlay.transform.position = new Vector3(GlobalGameObjects.UICamera.transform.position.x, GlobalGameObjects.UICamera.transform.position.y, -5f);
		mOverlay.GetComponent<Renderer>().material.color = new Color(0,0,0,1);
		// Covers the whole orthographic view: height is 2*orthographicSize and width is that times
		// the aspect. For example, size 5 at 1920x1080 gives 17.78 by 10 units.
		mOverlay.transform.localScale = new Vector3(GlobalGameObjects.UICamera.orthographicSize * 2f * Screen.width/Screen.height, GlobalGameObjects.UICamera.orthographicSize * 2f, 1);

		ColorizeGround();
		ColorizeButtonBar();

		DisableHud();

		GlobalGameObjects.CameraController.transform.GetComponent<ScreenSizeController>().CheckForResize(true);
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Menu);

		PopupQueue.OnPopupOpened += PopupQueue_OnPopupOpened;
		PopupQueue.OnPopupClosed += PopupQueue_OnPopupClosed;

		mPlayButton = BasicButton.CreateButton("PlayButton", playButtonSprite, OnPlayButtonPressed, transform, 10000, true);
		// Target height is 1.3*0.35*buttonHeight = 0.455 units per axis, divided by the rendered
		// height. A sprite rendering 0.91 units tall gives a uniform scale of 0.5.
		mButtonScale = 1.3f * mScale * buttonHeight / mPlayButton.GetComponent<Renderer>().bounds.size.y;
	    mPlayButton.transform.localScale = mButtonScale;
	    // This position is provisional; PositionMenuElements sets the final one below.
	    mPlayButton.transform.localPosition = new Vector3(Logo.transform.position.x, Logo.transform.position.y, -1f);
	    // The full scale is stored before zeroing so the input handler keeps the real size.
	    mPlayButton.GetComponent<ButtonInputHandler>().SetDefaultScale(mButtonScale);
	    // The button starts invisible; StartPlayButtonAnimation grows it to mButtonScale.
	    mPlayButton.transform.localScale = Vector3.zero;

		// The settings and social buttons share the button bar's parent, so socialTween, added to
		// that parent, slides them as one group.
		Transform parent = mButtonBackground.transform.parent;

	    mPauseButton = BasicButton.CreateButton("SettingsButton", pauseButtonSprite, OnSettingsButtonPressed, parent, 10000, true);
	    mPauseButton.transform.localScale = Vector3.one * 0.2f;
	    mPauseButton.transform.localPosition = new Vector3(0.23f, 1.78f, 0.9f);

		GameObject btnFacebook = BasicButton.CreateButton("FacebookButton", fbButtonSprite, OnFacebookButtonPressed, parent, 10000, true);
		btnFacebook.transform.localScale = Vector3.one * 0.2f;
		btnFacebook.transform.localPosition = new Vector3(0.23f, 1.2f, -2.5f);

		GameObject btnYoutube = BasicButton.CreateButton("YoutubeButton", ytButtonSprite, OnYoutubeButtonPressed, parent, 10000, true);
		btnYoutube.transform.localScale = Vector3.one * 0.2f;
		btnYoutube.transform.localPosition = new Vector3(0.23f, 0.875f, -2.5f);

		GameObject btnTwitter = BasicButton.CreateButton("TwitterButton", twitterButtonSprite, OnTwitterButtonPressed, parent, 10000, true);
		btnTwitter.transform.localScale = Vector3.one * 0.2f;
		btnTwitter.transform.localPosition = new Vector3(0.23f, 0.55f, -2.5f);

		GameObject btnInsta = BasicButton.CreateButton("InstagramButton", instaButtonSprite, OnInstagramButtonPressed, parent, 10000, true);
		btnInsta.transform.localScale = Vector3.one * 0.2f;
		btnInsta.transform.localPosition = new Vector3(0.23f, 0.225f, -2.5f);

		// This needs mPlayButton and the Logo scale to exist, so it must follow the button
		// creation above.
		PositionMenuElements();

		socialTween = mButtonBackground.transform.parent.gameObject.AddComponent<TweenComponent>();
		socialTween.destroyOnFinish = false;

		playTween = mPlayButton.AddComponent<TweenComponent>();
		playTween.destroyOnFinish = false;

		logoTween = Logo.AddComponent<TweenComponent>();
		logoTween.destroyOnFinish = false;

		groundTween = Ground.transform.parent.gameObject.AddComponent<TweenComponent>();
		groundTween.destroyOnFinish = false;

		mInputHandler = gameObject.AddComponent<GamepadUIBaseInputHandler>();
		// playTween sits on mPlayButton, so the gamepad handler defaults to the play button.
		mInputHandler.defaultInputHandler = playTween.GetComponent<InputHandler>();
		mInputHandler.Activate();

		// ActivateButtons blocks or unblocks exactly the handlers captured in this array.
		mInputHandlers = GetComponentsInChildren<ModularInputHandler>();
		mLogoAnimator = Logo.GetComponent<Animator>();	

		// Kept hidden until the fade ends in Update, or until OpenMainmenu shows it.
		Logo.SetActive(false);

		mFaded = false;
		mInitialized = true;

		GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged += OnEnvironmentChanged;

		// Input stays blocked until Update's fade completion, ShowAnalyticsPopup or StartGame's
		// unlock branch releases it. CloseMainmenu later undoes the pause, the back-button
		// registration and the time stop.
		GlobalGameObjects.MessageSystem.Pause ();
		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
		GlobalGameObjects.InputMaster.BlockAllInputs(true);
		TimeScaleHandler.RequestStop();
	}

	/// <summary>
	/// Builds the column of buttons at the lower right and stacks them upward. Each y starts 0.225
	/// above the bottom edge and grows by the button's rendered height plus 0.025. With 0.2-unit
	/// buttons: environments at +0.225, news at +0.45, restore at +0.675.
	/// </summary>
	private void CreateButtonsRight()
	{
	    buttonsRight = new GameObject("ButtonsRightContainer");
		buttonsRight.transform.parent = transform;
		buttonsRight.transform.localPosition = Vector3.zero;

		// Only the y of the lower corner and the x of the upper corner are used, which together
		// give the lower-right corner.
		Vector3 screenRightLower = ScreenHelper.GetScreenLowerLeftCorner(true);
		Vector3 screenRightUpper = ScreenHelper.GetScreenUpperRightCorner(true, true);

		float spaceBetween = 0.025f;
		float xOffset = 0.225f;
		float yValue = 0.225f;

		GameObject btnEnvironments = BasicButton.CreateButton("EnvironmentsButton", environmentButtonSprite, OnEnvironmentsButtonClicked, buttonsRight.transform, 10000, true);
		btnEnvironments.transform.localScale = Vector3.one * 0.2f;
		btnEnvironments.transform.position = new Vector3(screenRightUpper.x - xOffset, screenRightLower.y + yValue, 1);
		mEnvironmentBadgeUpdate = CreateBadge(btnEnvironments.transform, new Vector2(0.1f,-0.1f), 0);
		yValue += btnEnvironments.GetComponent<Renderer>().bounds.size.y + spaceBetween;

		GameObject btnNews = BasicButton.CreateButton("NewsButton", newsButtonSprite, OnNewsButtonClicked, buttonsRight.transform, 10000, true);
		btnNews.transform.localScale = Vector3.one * 0.2f;
		btnNews.transform.position = new Vector3(screenRightUpper.x - xOffset, screenRightLower.y + yValue, 1);
		mNewsBadgeUpdate = CreateBadge(btnNews.transform, new Vector2(0.1f,-0.1f), 0);
		yValue += btnNews.GetComponent<Renderer>().bounds.size.y + spaceBetween;
		// OnNewsReceived calls mNewsBadgeUpdate, so this must come after the news badge is
		// created.
		CheckNews();

		// Without restore support, mBtnRT, mSpinner and both materials stay null; Update and
		// EnableSpinner check mSpinner before using them.
		if( GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() ) 
		{
			mBtnRT = BasicButton.CreateButton("RestoreTransactionsButton", restoreButtonSprite, OnRestoreTransactionsPressed, buttonsRight.transform, 10000, true);
			mBtnRT.transform.localScale = Vector3.one * 0.2f;
			mBtnRT.transform.position = new Vector3(screenRightUpper.x - xOffset, screenRightLower.y + yValue, 1);
			yValue += mBtnRT.GetComponent<Renderer>().bounds.size.y + spaceBetween;

			// create materials
			mSaturated = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			mDesaturated = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			// With saturation at 0 the restore button looks greyed out while the spinner shows.
			mDesaturated.SetFloat("_Saturation", 0);

			mSpinner = CreateSpinner();
			mSpinner.transform.parent = mBtnRT.transform;
			mSpinner.transform.localPosition = new Vector3(0, 0, -0.3f);
			mSpinner.transform.localScale = Vector3.one;
		}

		buttonsRightTween = buttonsRight.AddComponent<TweenComponent>();
		buttonsRightTween.destroyOnFinish = false;
	}

	/// <summary>
	/// Removes the purchase observer that Start registered.
	/// </summary>
	void OnDestroy()
	{
		InAppPurchaseManager iapm = GlobalGameObjects.InAppPurchaseManager;
		if (iapm != null)
			iapm.RemoveObserver(this);

	}

	// Use this for initialization
	void Start ()
	{
		// Init may already have run, so it is guarded to keep buttons and event subscriptions from
		// being created twice.
		if(!mInitialized)
			Init();

		InAppPurchaseManager iapm = GlobalGameObjects.InAppPurchaseManager;
		if(iapm != null)
		{
			iapm.AddObserver(this);
		}

		// With a save manager, StartGame waits for its OnFinishedLoading event; without one,
		// StartGame runs at once and Update's fade needs no loading wait.
		mSaveGameManagerAvailable = GlobalGameObjects.SaveGameManager != null;
		if(mSaveGameManagerAvailable)
		{
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += StartGame;
		}
		else
		{
			StartGame();
		}
	}

	void CheckNews()
	{
		Framework.CheckNewsItems(OnNewsReceived, string.Empty, string.Empty);
	}

	/// <summary>
	/// Both counts feed one badge; 3 news plus 8 updates gives 11, which CreateBadge shows as "9+".
	/// </summary>
	void OnNewsReceived(int newsItems, int updateItems) 
	{
		mNewsBadgeUpdate( newsItems + updateItems );
	}

	/// <summary>
	/// Input is blocked and the game paused with the same value 100 that OnNewsPageClosed passes
	/// when it undoes both.
	/// </summary>
	void OnNewsButtonClicked() {
		Framework.ShowNewsPage( OnNewsPageClosed, string.Empty, string.Empty );

		GlobalGameObjects.InputMaster.BlockAllInputs( true );

		Config.PauseGame(true, 100);
	}

	void OnNewsPageClosed() {

		Config.PauseGame(false, 100);
		GlobalGameObjects.InputMaster.BlockAllInputs( false );

		// Remove badge
		mNewsBadgeUpdate(0);

	}

	/// <summary>
	/// Refreshes the news badge on resume, but only in the Menu state and after CreateButtonsRight
	/// has made the badge.
	/// </summary>
	void OnApplicationPause( bool paused ) {

		if( !paused && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mNewsBadgeUpdate != null )
			CheckNews();

	}

	/// <summary>
	/// Builds a badge sprite with a text child under parent and returns a closure that updates
	/// both. Counts 0-9 show as digits, 10 and above as "9+", and 0 hides the whole badge. The
	/// initial amount is applied before returning.
	/// </summary>
	System.Action<int> CreateBadge(Transform parent, Vector2 offset, int initialAmount)
	{
		// Badge
		GameObject badge = new GameObject("Badge");
		badge.layer = LayerMask.NameToLayer("UI");
		badge.transform.localScale = Vector3.one * 0.35f;
		// The world position is set before parenting; assigning transform.parent keeps the world
		// position, so offset is in world units from the parent.
		badge.transform.position = new Vector3(parent.position.x + offset.x, parent.position.y + offset.y, -0.025f);
		badge.transform.parent = parent;
		SpriteRenderer badgeSpriteRenderer = badge.AddComponent<SpriteRenderer>();
		badgeSpriteRenderer.sprite = badgeSprite;

		// Create badge text
		GameObject gameObjectBadgeText = new GameObject("BadgeText");
		// Creating the text with "9" gives mesh bounds to measure. The scale below makes the text
		// 45% of the badge height: a 0.2-unit badge and a 0.5-unit mesh give a scale of 0.18.
		CCText badgeText = Helper.CreateText(gameObjectBadgeText, badgeTextMaterial, "9");
		badgeText.gameObject.layer = LayerMask.NameToLayer("UI");
		badgeText.Font = badgeTextFont;
		badgeText.Offset = new Vector3(0.025f, 0, 0);
		badgeText.mesh.RecalculateBounds();
		badgeText.transform.localScale = Vector3.one * (badgeSpriteRenderer.bounds.size.y * 0.45f / badgeText.mesh.bounds.size.y);
		badgeText.transform.position = new Vector3(badge.transform.position.x, badge.transform.position.y, badge.transform.position.z - 0.025f);
		gameObjectBadgeText.transform.parent = badge.transform;

		System.Action<int> updateBadge = delegate(int amount) {
			badgeText.Text = amount < 10 ? amount.ToString() : "9+";

			if( amount == 0 )
				badge.SetActive(false);
			else
				badge.SetActive(true);
		};	

		updateBadge(initialAmount);

		return updateBadge;
	}

	/// <summary>
	/// Runs once save data is ready. Only one of three branches runs: the first-start analytics
	/// popup, environment-unlock popups, or the delayed logo sound. The cloud-storage popup check
	/// and the environment badge update run afterwards in every case.
	/// </summary>
	void StartGame()
	{	
		CreateButtonsRight();
		SpawnBackgroundObjects();

		// This is called after CreateButtonsRight so gamepad navigation can find the new
		// right-side buttons.
		mInputHandler.FindInputHandlers();

		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kMenu);
		if(Config.IsFirstStart && mSaveGameManagerAvailable && GoogleAnalyticsHandler.IsAnalyticsAvailable())
		{
			ShowAnalyticsPopup();
		}
		else if( GlobalGameObjects.PlayerStats.CheckEnvironmentUnlocks(OnPopupClosed, OnPopupClosed) )
		{
			// new environment unlocked
			GlobalGameObjects.InputMaster.BlockAllInputs(false);
		}
		else 
		{
			// The sound waits 0.6 s when a save manager was loading and 0.85 s when StartGame ran
			// directly from Start.
			float logoSoundDelay = mSaveGameManagerAvailable ? 0.6f : 0.85f;
			PlayLogoSound(logoSoundDelay);
		}

		if(mSaveGameManagerAvailable && !Config.CloudStoragePopupShown && GlobalGameObjects.CloudStorageManager.IsCloudStorageAvailable())
		{
			GlobalGameObjects.CloudStorageManager.ShowFirstCloudStoragePopup();
		}

		mEnvironmentBadgeUpdate( GlobalGameObjects.EnvironmentsManager.GetAmountOfNewUnlockedEnvironments() );
	}

	/// <summary>
	/// Spawns decorative objects under a new root object, inside bounds, each at the ground or
	/// cloud-layer height for its position, then creates and activates every one in list order.
	/// </summary>
	void SpawnBackgroundObjects()
	{
		GameObject backgroundObject = new GameObject("MainMenuBackground");
		backgroundObject.transform.position = Vector3.zero;

		// sheep
		for (int i = 0; i < menuSheepAmount; i++) 
		{
			// Sheep are spread uniformly over the whole rectangle.
			Vector3 position = new Vector3(
				bounds.minX + (bounds.maxX - bounds.minX) * Random.value,
				0, 
				bounds.minZ + (bounds.maxZ - bounds.minZ) * Random.value);

			position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);

			GameObject o = (GameObject)Instantiate(menuSheepPrefab, position, Quaternion.identity);
			o.transform.parent = backgroundObject.transform;

			mBackgroundObjects.Add(o.GetComponent<MainMenuSheep>());
		}

		// grass
		for (int i = 0; i < menuGrassAmount; i++) 
		{
			// Grass x uses a fraction from 0.33 to 0.99 of the width. For minX 0 and maxX 30 that
			// gives x from 9.9 to 29.7.
			Vector3 position = new Vector3(
				bounds.minX + (bounds.maxX - bounds.minX) * (0.33f + Random.value * 0.66f),
				0,
				bounds.minZ + (bounds.maxZ - bounds.minZ) * Random.value);

			position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);

			GameObject o = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kPropMenuGrass, 0, false, true, position);
			// Clears the save flag on the pooled object.
			o.GetComponent<SaveGameObjectPool>().save = false;
			o.transform.parent = backgroundObject.transform;

			mBackgroundObjects.Add(o.GetComponent<MainMenuGrass>());
		}

		// cloud
		for (int i = 0; i < menuCloudAmount; i++) 
		{
			float offsetBorder = 10;
			// The first 60% of clouds get 0-3 extra height and the rest get 3-6. With 5 clouds,
			// indices 0-2 are low and 3-4 are high.
			float minRandomHeight = i < menuCloudAmount * 0.6f ? 0 : 3;
			float maxRandomHeight = i < menuCloudAmount * 0.6f ? 3 : 6;
			
			// The range is widened by 10 (5 on each side) and split into thirds; i % 3 cycles
			// left, middle, right. For minX 0 and maxX 20: width 10, and step 1 gives x from 5 to
			// 15.
			float width = (bounds.maxX - bounds.minX + offsetBorder) / 3;		// easier to spawn them one from the left one from the middle and one from the right
			int step = i % 3;

			Vector3 position = new Vector3(
				bounds.minX - offsetBorder * 0.5f + step * width + width * Random.value, 
				0, 
				bounds.minZ + (bounds.maxZ - bounds.minZ) * Random.value);

			position.y = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(position.z) + Random.Range(minRandomHeight, maxRandomHeight);

			GameObject o = (GameObject)Instantiate(menuCloudPrefab, position, Quaternion.identity);
			o.transform.parent = backgroundObject.transform;

			mBackgroundObjects.Add(o.GetComponent<MainMenuCloud>());
		}

		for (int i = 0; i < mBackgroundObjects.Count; i++) 
		{ 
			mBackgroundObjects[i].CreatedBackgroundObject();
			mBackgroundObjects[i].ActivateBackgroundObject();
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// Update does nothing until Init has run. The sheep face animation and the spinner run
		// every frame; the fade below waits for loading and stops for good once mFaded is set.
		if (!mInitialized)
			return;

		// Animation
		mBlinkTimer -= RealTimesystem.RealDeltaTime;
		mSmileTimer -= RealTimesystem.RealDeltaTime;

		if (mBlinkTimer <= 0) {
			SheepAnimator.Play("main_blinking", 2);
			if (mBlinkCounter == 0) {
				mBlinkTimer = 1.25f;
				mBlinkCounter = Random.Range(5, 10);
			} else {
				mBlinkTimer = Random.Range(2.0f, 4.0f);
			}
			--mBlinkCounter;
		}
		if (mSmileTimer <= 0) {
			if (mSmiling) {
				mSmiling = false;
				SheepAnimator.Play("main_close_snout", 1);
				mSmileTimer = Random.Range(3.0f, 5.0f);
			} else {
				mSmiling = true;
				SheepAnimator.Play("main_open_snout", 1);
				mSmileTimer = Random.Range(5.0f, 8.0f);
			}
		}
// end animation stuff
		if (GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && mSpinner != null && mSpinner.activeSelf) 
		{
			// Turns the spinner 180 degrees per real second, clockwise about z.
			float speed = -180.0f * RealTimesystem.RealDeltaTime;
			mSpinner.transform.Rotate(Vector3.forward, speed);
		}

		bool finishedLoading = mSaveGameManagerAvailable ? GlobalGameObjects.SaveGameManager.FinishedLoading() : true;
		if (mFaded || !finishedLoading)
			return;

		// remaining = 0.75 - mFadeTimer, and alpha = remaining / 0.74 clamped. At a timer of 0 the
		// alpha is 1. At 0.385 it is (0.75-0.385)/0.74 ≈ 0.49. The else branch is reached once the
		// timer passes 0.75.
		if (mFadeTime + mOpaqueTime - mFadeTimer > 0)
		{
			mAlpha = Mathf.Clamp((mFadeTime + mOpaqueTime - mFadeTimer) / mFadeTime, 0, 1);
			OverlayTransparancy(new Color(0, 0, 0, mAlpha));

			if(!mColorized)
			{
				ColorizeGround();
				mColorized = true;
			}

			// A frame longer than 0.25 s does not advance the timer, so a single long frame cannot
			// skip the fade.
			if (RealTimesystem.RealDeltaTime < 0.25f)
			{
				mFadeTimer += RealTimesystem.RealDeltaTime;
			}

		}
		else
		{
			mAlpha = 0;
			OverlayTransparancy(new Color(0, 0, 0, mAlpha));
			mOverlay.SetActive(false);

			// When the analytics popup was shown it already unblocked input itself. Otherwise
			// input is released here and the logo shown, and the play button animates in only if
			// no first cloud-storage popup is pending.
			if( !Config.IsFirstStart   || 
				!mSaveGameManagerAvailable ||
				!GoogleAnalyticsHandler.IsAnalyticsAvailable() ) 
			{
				if( Config.CloudStoragePopupShown || !GlobalGameObjects.CloudStorageManager.IsCloudStorageAvailable() ) 
				{
					StartCoroutine(StartPlayButtonAnimation(true, 0.5f, 0.5f));
				}
				GlobalGameObjects.InputMaster.BlockAllInputs(false);
				Logo.SetActive(true);
			}

			// Set once. The play, settings and social callbacks require it.
			mFaded = true;
		}
	}

	void OnEnvironmentChanged(bool savegameReload)
	{
		ColorizeGround();
	}

	/// <summary>
	/// The spinner is created inactive; EnableSpinner turns it on.
	/// </summary>
	protected GameObject CreateSpinner() 
	{
		GameObject spinner = new GameObject("Spinner");
		spinner.layer = LayerMask.NameToLayer("UI");
		SpriteRenderer sr = spinner.AddComponent<SpriteRenderer>();
		sr.sprite = spinnerSprite;
		spinner.SetActive(false);
		return spinner;
	}


	/// <summary>
	/// While the spinner shows, the restore button's collider is disabled and its material
	/// desaturated, so it cannot be pressed again until EnableSpinner(false).
	/// </summary>
	public void EnableSpinner( bool enable ) 
	{
		if( GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && mSpinner != null ) 
		{
			mSpinner.SetActive( enable );
			mBtnRT.GetComponent<BoxCollider>().enabled = !enable;
			mBtnRT.GetComponent<SpriteRenderer>().material = enable ? mDesaturated : mSaturated;
		}
	}

	/// <summary>
	/// Waits delay in real time. Opening: activates the button, enables its collider, grows it, and
	/// unblocks all input after time seconds. Closing: shrinks the button and deactivates it only
	/// after the tween's time.
	/// </summary>
	IEnumerator StartPlayButtonAnimation(bool open, float time, float delay = 0)
	{
		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

		if (open) 
		{
			mPlayButton.SetActive(open);
			mPlayButton.GetComponent<BoxCollider>().enabled = true;

		    PlayButtonAnimation(open, time);

		    yield return StartCoroutine(Helper.WaitForRealSeconds(time));

			GlobalGameObjects.InputMaster.BlockAllInputs(false);
		} 
		else 
		{
			PlayButtonAnimation(open, time);

			yield return StartCoroutine(Helper.WaitForRealSeconds(time));

			mPlayButton.SetActive(open);
		}
	}

	/// <summary>
	/// Counts as an active tween for the full time. Any running tween is skipped, and the new one
	/// lasts time multiplied by the progress value read before the skip. Nothing new runs if the
	/// button is inactive.
	/// </summary>
	void PlayButtonAnimation(bool open, float time) 
	{
		mActiveTweenCount++;
		StartCoroutine(DecreaseTweenCount(time));

		float progress = playTween.GetProgress();
		playTween.Skip();

		if (playTween.isActiveAndEnabled) 
		{
		    if (open) 
		    {
		        playTween.RunInternally(new TweenValueScale(playTween.transform, playTween.transform.localScale, mButtonScale, progress * time, Tween.TweenType.kTweenElasticOut));
		    } 
		    else 
		    {
		        playTween.RunInternally(new TweenValueScale(playTween.transform, playTween.transform.localScale, Vector3.zero, progress * time, Tween.TweenType.kTweenLinear));
		    }
		}
	}

	/// <summary>
	/// Undoes one increment from an animation helper after its duration in real seconds.
	/// </summary>
	IEnumerator DecreaseTweenCount(float invoke) 
	{
	    yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
	    mActiveTweenCount--;
	}

	/// <summary>
	/// Clears mButtonPressed so the buttons respond again once OpenMainmenu finishes.
	/// </summary>
	public void OpenMainMenu()
	{
		GoogleAnalyticsHandler.LogView("MAIN_MENU_SCREEN");

		mButtonPressed = false;
		StartCoroutine(OpenMainmenu());

	}

	#region Ground Stuff
	/// <summary>
	/// Opening moves the ground parent from groundPosition to the origin; closing moves it the
	/// other way. The duration is not scaled by progress.
	/// </summary>
	void GroundAnimation(float time, bool open)
	{
		mActiveTweenCount++;
		StartCoroutine(DecreaseTweenCount(time));

		if(open)
		{
			StartCoroutine(groundTween.Run(new TweenValueMove(groundTween.transform, groundPosition, Vector3.zero, time, Tween.TweenType.kTweenSineInOut)));
		}
		else
		{
			StartCoroutine(groundTween.Run(new TweenValueMove(groundTween.transform, Vector3.zero, groundPosition, time, Tween.TweenType.kTweenSineInOut)));
		}


	}
	#endregion

	#region Social Stuff
	/// <summary>
	/// Slides the social group and the right column together. Closing moves them 0.65 left and
	/// right and deactivates them when the tween ends. Opening reactivates them first so the return
	/// is visible. Both durations scale by socialTween's progress.
	/// </summary>
	void SocialButtons(float time, bool open)
	{
		mActiveTweenCount++;
		StartCoroutine(DecreaseTweenCount(time));
		
		Vector3 posSocial = socialTween.transform.localPosition;
		Vector3 posRight = buttonsRightTween.transform.localPosition;
		float retweenProgress = socialTween.GetProgress();

		socialTween.Skip();
		buttonsRightTween.Skip();

		if(open)
		{
			socialTween.gameObject.SetActive(true);
			buttonsRightTween.gameObject.SetActive(true);

			socialTween.RunInternally(new TweenValueMove(socialTween.transform, posSocial, Vector3.zero, retweenProgress * time, Tween.TweenType.kTweenElasticOut));
			buttonsRightTween.RunInternally(new TweenValueMove(buttonsRightTween.transform, posRight, Vector3.zero, retweenProgress * time, Tween.TweenType.kTweenElasticOut));
		}
		else
		{
			socialTween.RunInternally(new TweenValueMove(socialTween.transform, posSocial, new Vector3(-0.65f, 0, 0), retweenProgress * time, Tween.TweenType.kTweenElasticIn),
			                          new TweenAction(() => { socialTween.gameObject.SetActive(false); }));

			buttonsRightTween.RunInternally(new TweenValueMove(buttonsRightTween.transform, posRight, new Vector3(0.65f , 0, 0), retweenProgress * time, Tween.TweenType.kTweenElasticIn),
			                                new TweenAction(() => { buttonsRightTween.gameObject.SetActive(false); }));
		}

	}
	#endregion

	#region Logo Stuff


	/// <summary>
	/// Any pending logo sound is cancelled first. Opening then plays the sound after one frame.
	/// Closing always starts from the origin, not the current position, and ends 1.25 units up.
	/// </summary>
	void LogoAnimation(float time, bool open)
	{
		mActiveTweenCount++;
		StartCoroutine(DecreaseTweenCount(time));
		
		Vector3 position = logoTween.transform.localPosition;
		float retweenProgress = logoTween.GetProgress();

		logoTween.Skip();

		if( mLogoSoundUpdate != null )
		{
			StopCoroutine(mLogoSoundUpdate);
			mLogoSoundUpdate = null;
		}

		if(open)
		{
			PlayLogoSound();
			logoTween.RunInternally(new TweenValueMove(logoTween.transform, position, Vector3.zero, retweenProgress * time, Tween.TweenType.kTweenSineIn));
		}
		else
		{
			logoTween.RunInternally(new TweenValueMove(logoTween.transform, Vector3.zero, new Vector3(0, 1.25f, 0), retweenProgress * time, Tween.TweenType.kTweenSineOut));
		}
	}

	/// <summary>
	/// The pending LogoSoundUpdate coroutine, kept so LogoAnimation and CloseMainmenu can stop it.
	/// It is null after the sound plays or is stopped.
	/// </summary>
	private System.Collections.IEnumerator mLogoSoundUpdate;

	private void PlayLogoSound(float delay = 0)
	{
		mLogoSoundUpdate = LogoSoundUpdate(delay);
		StartCoroutine(mLogoSoundUpdate);
	}

	/// <summary>
	/// The first yield skips a frame before the real-time delay starts.
	/// </summary>
	private IEnumerator LogoSoundUpdate(float delay)
	{
		yield return null;
		yield return StartCoroutine( Helper.WaitForRealSeconds( delay ));
		DarkTonic.MasterAudio.MasterAudio.PlaySound("LogoPopup");

		mLogoSoundUpdate = null;
	}


	#endregion

	/// <summary>
	/// Leaves the menu over about 2.2 s. Input is blocked, popup events unsubscribed and time
	/// restarted first. Then the play button and social buttons close, the logo leaves after 0.2 s,
	/// and the camera (1.75 s) and ground (1.5 s) move after 0.1 s more. State switches to Game
	/// only after the last wait. The waits use WaitForSeconds, which follows Time.timeScale.
	/// </summary>
	public IEnumerator CloseMainmenu()
	{
		GlobalGameObjects.InputMaster.BlockAllInputs(true);

		mInputHandler.enabled = false;
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		ActivateButtons(false);

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Transition);

		// groundPosition must be set before GroundAnimation uses it below.
		CalculateForegroundPosition();

		PopupQueue.OnPopupOpened -= PopupQueue_OnPopupOpened;
		PopupQueue.OnPopupClosed -= PopupQueue_OnPopupClosed;

		TimeScaleHandler.RequestStart();

		yield return new WaitForSeconds(0.15f);

		StartCoroutine(StartPlayButtonAnimation(false, 0.25f));

		SocialButtons(0.4f, false);

		yield return new WaitForSeconds(0.2f);

		mLogoAnimator.Play("main_logo_sunscale");
		LogoAnimation(0.5f, false);

		// A logo sound still waiting is cancelled, and any matching sounds already playing are
		// stopped.
		if( mLogoSoundUpdate != null )
		{
			StopCoroutine( mLogoSoundUpdate );
			mLogoSoundUpdate = null;
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("LogoPopup");
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("SheepPullTailDefault");	
			DarkTonic.MasterAudio.MasterAudio.StopAllOfSound("Popup");
		}

		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kGame);

		yield return new WaitForSeconds(0.1f);

		GlobalGameObjects.CameraController.MoveCamera(1.75f, false);
		
		GroundAnimation(1.5f, false);

		yield return new WaitForSeconds(1.75f);

		EnableSpinner(false);

		GlobalGameObjects.CameraController.HideAdBanner(false);

		for (int i = 0; i < mBackgroundObjects.Count; i++) 
		{
			mBackgroundObjects[i].DeactivateBackgroundObject();
		}

		// Cursor Handling
		List<GamePad> gamepads = GamePadController.GetActiveGamePads();
		foreach(GamePad gp in gamepads)
		{
			gp.GetCursorInputHandler().SetIsVisible(true, true);
		}

		// The HUD and input return only after the camera shot, right before the callback fires.
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		GlobalGameObjects.MessageSystem.Unpause();

		EnableHud();

		GlobalGameObjects.InputMaster.BlockAllInputs(false);

		// invoke callback after the camera shot ended
		if(onCamerashotEnded != null)
			onCamerashotEnded( false );
	}

	/// <summary>
	/// Returns to the menu over about 2.95 s. It reactivates background objects, moves the camera
	/// and ground back, brings the social buttons, logo and play button in, and only then
	/// re-subscribes popup events, restores input handlers, stops time and sets the Menu state.
	/// </summary>
	IEnumerator OpenMainmenu()
	{
		GlobalGameObjects.InputMaster.BlockAllInputs(true);
		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

		for (int i = 0; i < mBackgroundObjects.Count; i++) 
		{
			mBackgroundObjects[i].ActivateBackgroundObject();
		}

		ColorizeGround();
		// GetGamePosition, read by CalculateForegroundPosition, must be up to date first.
		GlobalGameObjects.CameraController.UpdateGamePosition();
		CalculateForegroundPosition();

		DisableHud();

		// update news
		CheckNews();

		GlobalGameObjects.MessageSystem.Pause();
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Transition);

		yield return new WaitForSeconds(0.15f);

		GlobalGameObjects.CameraController.HideAdBanner(true);
		GlobalGameObjects.CameraController.MoveCamera(1.75f, true);
		
		GroundAnimation(1.75f, true);

		GlobalGameObjects.AmbientMusicController.FadeMusic(AmbientMusicController.SoundState.kMenu);

		yield return new WaitForSeconds(1.5f);

		mEnvironmentBadgeUpdate( GlobalGameObjects.EnvironmentsManager.GetAmountOfNewUnlockedEnvironments() );

		SocialButtons(0.4f, true);

		yield return new WaitForSeconds(0.2f);

		Logo.SetActive(true);
		mLogoAnimator.Play("main_logo_approach");
		
		yield return new WaitForSeconds(0.1f);

		// A zero duration puts the logo straight at the origin, and the tween count drops right
		// away.
		LogoAnimation(0, true);

		yield return new WaitForSeconds(0.5f);

		StartCoroutine(StartPlayButtonAnimation(true, 0.5f));

		yield return new WaitForSeconds(0.5f);

		PopupQueue.OnPopupOpened += PopupQueue_OnPopupOpened;
		PopupQueue.OnPopupClosed += PopupQueue_OnPopupClosed;

		mInputHandler.enabled = true;
		mInputHandler.Activate();
		mPlayButton.GetComponent<ModularInputHandler>().BlockInput(false);

		TimeScaleHandler.RequestStop();

		ActivateButtons(true);

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Menu);

		GlobalGameObjects.InputMaster.BlockAllInputs(false);

		// invoke callback after the camera shot ended
		if(onCamerashotEnded != null)
			onCamerashotEnded( true );
	}


	/// <summary>
	/// Does nothing if a settings popup is already open.
	/// </summary>
	public void OpenSettingsMenu(bool isMainmenu = true, bool reopened = false)
	{
		// do not create the window if one of this specific type is already open!
		if(	PopupQueue.currentlyOpenPopupParameters != null 
			&&
			PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupSettingsParameters)
		{
			// Returning here also leaves mButtonPressed as it was.
			return;
		}

		PopupQueue.PopupSettingsParameters parameters = new PopupQueue.PopupSettingsParameters();
		parameters.Headline = Language.Get("T_SETTINGS_TITLE");
		parameters.Target = mPauseButton;
		parameters.ShouldPause = true;
		parameters.AddBackgroundPlane = true;
		parameters.isMainmenu = isMainmenu;

		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		parameters.XpBarVisibility = PopupQueue.Visibility.kHide;
		parameters.ShopVisibility = PopupQueue.Visibility.kHide;

		// only when it is not the mainmenu -> if it is the mainmenu the pausebutton will not be shown
		// is shown again at the EnableHud function
		if(!isMainmenu)
		{
			// In game the pause button is restored when settings close; from the menu, EnableHud
			// shows it when play starts.
			parameters.CallbackClose += () => { GlobalGameObjects.PauseButtonController.EnablePauseButton(); };
		}

		PopupQueue.CreatePopup<PopupSettings>( parameters);

		if(isMainmenu)
		{
			mButtonPressed = true;
		}
	}

	/// <summary>
	/// Lets the guarded menu callbacks respond again.
	/// </summary>
	public void CloseSettingsMenu()
	{
		mButtonPressed = false;
	}

	public InputHandler GetDefaultHandler()
	{
	    return mInputHandler;
	}
	
	public void ActivateButtons(bool active) 
	{
	    foreach (ModularInputHandler modular in mInputHandlers) 
		{
			modular.BlockInput(!active);
		}
	}

	void PopupQueue_OnPopupOpened(Popup popup)
	{
		HideButtons(true, popup);
	}

	void PopupQueue_OnPopupClosed(Popup popup)
	{
		HideButtons(false, popup);
	}

	/// <summary>
	/// Counts hide requests so stacked popups hide the buttons once. With two popups: the first
	/// open hides and the count becomes 1, the second makes it 2, the first close makes it 1 with
	/// no change, and the second close shows the buttons and hands input back. A close at 0 is
	/// ignored.
	/// </summary>
	public void HideButtons(bool hide, Popup popup = null)
	{
		if(hide)
		{
			if(requestHiding == 0)
				DoHideButtons(true);

			requestHiding ++;
		}
		else
		{
			if(requestHiding > 0)
			{
				requestHiding--;

				if(requestHiding == 0)
				{			
					DoHideButtons(false);

					if(popup != null)
						popup.GetComponent<PopupInputhandler>().GiveInputsToHandler(GetDefaultHandler());

					GlobalGameObjects.ResourceDisplay.HideAllResources();
				}
			}
		}
	}

	/// <summary>
	/// Showing: social buttons in over 0.2 s, play button over 0.4 s, logo reset and in over 0.2 s.
	/// Hiding uses faster or different times. Button input follows the visible state.
	/// </summary>
	public void DoHideButtons(bool hide)
	{
		SocialButtons(0.2f, !hide);

		if(!hide)
		{
			StartCoroutine(StartPlayButtonAnimation(true, 0.4f));
			mLogoAnimator.SetTrigger("Reset");
			LogoAnimation(0.2f, true);
		}
		else 
		{
			StartCoroutine(StartPlayButtonAnimation(false, 0.1f));
			Logo.SetActive(true);
			LogoAnimation(0.25f, false);
		}

		ActivateButtons(!hide);
	}

	/// <summary>
	/// Any state other than Menu, including Transition, counts as closed.
	/// </summary>
	public bool IsClosed()
	{
		if(GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu)
			return true;

		return false;
	}

	/// <summary>
	/// EnableHud reverses each of these, and also shows all resources.
	/// </summary>
	public void DisableHud()
	{
		GlobalGameObjects.FlockSizeDisplay.DisableFlocksizeDisplay();
		GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);
		GlobalGameObjects.PauseButtonController.DisablePauseButton();
		GlobalGameObjects.ScreenshotDisplay.DisableButton();
		GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(true);
	}

	public void EnableHud()
	{
		GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
		GlobalGameObjects.PauseButtonController.EnablePauseButton();
		GlobalGameObjects.ScreenshotDisplay.EnableButton();
		GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
		GlobalGameObjects.ResourceDisplay.ShowAllResources(false);
		GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
	}

	public int GetBackButtonPriority()
	{
	    return 0;
	}

	/// <summary>
	/// The gizmo box spans y 0 to 5 over bounds, centred at y 2.5.
	/// </summary>
	void OnDrawGizmosSelected() 
	{
		Vector3 mWorldMidPosition = new Vector3((bounds.minX + bounds.maxX) * 0.5f, 2.5f, (bounds.minZ + bounds.maxZ) * 0.5f);
		Vector3 mWorldScale = new Vector3(bounds.maxX - bounds.minX, 5, bounds.maxZ - bounds.minZ);
		Gizmos.DrawWireCube(mWorldMidPosition, mWorldScale);	
	}

	/// <summary>
	/// Only the current environment's deco objects are activated. The material comes from a
	/// matching entry with at least one object; if none matches, null is assigned. The ground
	/// colour tints the sprites, and a darkened copy sets the quad vertex colours.
	/// </summary>
	void ColorizeGround()
	{
		Color ground = GlobalGameObjects.EnvironmentsManager.GetCurrentEnvironmentData().menuGroundColor;

		Material foregroundMaterial = null;
		for (int i = 0; i < decoObjects.Length; i++) 
		{
			bool correctEnvironment = decoObjects[i].environment == GlobalGameObjects.EnvironmentsManager.CurrentEnvironment ? true : false;

			for (int j = 0; j < decoObjects[i].gameObjects.Length; j++)
			{
				decoObjects[i].gameObjects[j].SetActive(correctEnvironment);

				if(correctEnvironment)
					foregroundMaterial = decoObjects[i].material;
			}
		}

		foreach(SpriteRenderer s in GroundSprites)
		{
			s.color = ground;
			s.sharedMaterial = foregroundMaterial;
		}

		Color quadColor = new Color(ground.r * mQuadColorMultiplier, ground.g * mQuadColorMultiplier, ground.b * mQuadColorMultiplier);
    	// Four entries, matching a four-vertex quad; Unity requires one colour per mesh vertex.
    	Color[] quadColors = new Color[]{quadColor, quadColor, quadColor, quadColor};

    	foreach( GameObject q in GroundQuads)
    	{
    		q.GetComponent<Renderer>().sharedMaterial = foregroundMaterial;
    		q.GetComponent<MeshFilter>().mesh.colors = quadColors;
    	}
	}

	void ColorizeButtonBar()
	{
		// Accessing .material gives the renderer its own material instance; the bar is white at
		// 30% opacity.
		mButtonBackground.GetComponent<Renderer>().material.color = new Color(1,1,1,0.3f);
	}

	/// <summary>
	/// Caches the renderer on first use and reactivates the overlay on every call, so Update must
	/// deactivate it after its last call.
	/// </summary>
	public void OverlayTransparancy(Color color)
	{
		if(!mOverlayRenderer)
			mOverlayRenderer = mOverlay.GetComponent<Renderer>();

		if(!mOverlay.activeSelf)
			mOverlay.SetActive(true);

		mOverlayRenderer.material.color = color;
	}

	/// <summary>
	/// Maps the camera's game position to a ground offset. x and y are each normalised between two
	/// reference camera positions, and Mathf.Lerp clamps to the ends. Camera x 7.5 gives (7.5+3)/21
	/// = 0.5, so offset x -12.5. Camera y 4.065 gives 0.5, so offset y 0.175.
	/// </summary>
	private void CalculateForegroundPosition()
	{
		Vector3 campos = GlobalGameObjects.CameraController.GetGamePosition();

		// Referenz Campositionen
		Vector3 maxCam = new Vector3(-3.0f, 5.23f, -12.43f);
		Vector3 minCam = new Vector3(18.0f, 2.9f, -7.55f);

		// Referenz Foreground-Y-Positions
		Vector2 xForegoroud = new Vector2(-10.0f, -15.0f);
		Vector2 yForegoroud = new Vector2(-0.25f, 0.6f);

		// spieclcamposition zu referenz
		float x = (campos.x - maxCam.x) / (minCam.x - maxCam.x);
		float y = (campos.y - maxCam.y) / (minCam.y - maxCam.y);

		groundPosition = new Vector3(Mathf.Lerp(xForegoroud.x, xForegoroud.y, x), Mathf.Lerp(yForegoroud.x, yForegoroud.y, y), 0);
	}

	/// <summary>
	/// Lays out the menu from screen corners. The ground root goes to the lower-left corner. The
	/// bar spans 1.25 times the view height, with its bottom at its parent's origin. The logo sits
	/// at the top edge lowered by half its sun sprite. The play button sits 55% of the way from the
	/// bottom edge up to the logo.
	/// </summary>
	private void PositionMenuElements()
	{
		Vector3 ScreenRightLower = ScreenHelper.GetScreenLowerLeftCorner(true);
		ScreenRightLower.z = 3f;

		Logo.transform.localScale = mScale * 0.9f;
		Sheep.transform.localScale = mScale;
		Ground.transform.localScale = mScale;

		Ground.transform.parent.parent.transform.position = ScreenHelper.GetScreenLowerLeftCorner(!Config.IsTvLayout());

		// Right ButtonBar
		mButtonBackground.transform.localScale = new Vector3(mButtonBackground.transform.localScale.x, GlobalGameObjects.UICamera.orthographicSize * 1.25f * 2, 1);
		mButtonBackground.transform.localPosition = new Vector3(mButtonBackground.transform.localPosition.x, mButtonBackground.GetComponent<Renderer>().bounds.size.y * 0.5f, mButtonBackground.transform.localPosition.z);
		mButtonBackground.transform.parent.parent.transform.position = ScreenRightLower;

		// LOGO
		float yOffset = GlobalGameObjects.UICamera.transform.position.y + (GlobalGameObjects.UICamera.transform.position.y - ScreenRightLower.y);
		// camY + (camY - bottomY) is the top edge of the view; half the scaled sun height is then
		// taken off.
		yOffset -= Logo.transform.FindChild("sun_1_transform/sun_1_sprite").GetComponent<SpriteRenderer>().sprite.bounds.size.y * 0.5f * mScale.y;

		Logo.transform.parent.position = new Vector3(GlobalGameObjects.UICamera.transform.position.x + mButtonBackground.GetComponent<Renderer>().bounds.size.x * 0.25f, yOffset, Logo.transform.position.z);

		// With a bottom of -5 and the logo at 3: -5 + 8*0.55 = -0.6.
		float minYPosition = ScreenRightLower.y +  (Logo.transform.position.y - ScreenRightLower.y) * 0.55f;
		mPlayButton.transform.position = new Vector3(Logo.transform.position.x - 0.2f * mScale.x * mPlayButton.transform.GetComponent<SpriteRenderer>().sprite.bounds.size.x, minYPosition, mPlayButton.transform.position.z);
	}

	/// <summary>
	/// Input is unblocked so the popup can be used; the two callbacks store the choice in
	/// Config.AllowGoogleAnalytics.
	/// </summary>
	private void ShowAnalyticsPopup()
	{
		PopupQueue.CreatePopup<PopupGoogleAnalytics>(new PopupQueue.PopupGoogleAnalyticsParameters() 
		{
			Title = Language.Get("T_GOOGLE_ANALYTICS_TITLE"),
			Text = Language.Get("T_GOOGLE_ANALYTICS_TEXT"),
			CallbackConfirm = OnGoogleAnalyticsAccepted,
			CallbackCancel = OnGoogleAnalyticsRejected,
			AddBackgroundPlane = true,
			ShopVisibility = PopupQueue.Visibility.kHide
		});

		GlobalGameObjects.InputMaster.BlockAllInputs(false);
	}

	/// <summary>
	/// Used for the environment-unlock popups from StartGame.
	/// </summary>
	private void OnPopupClosed()
	{
		// block inputs if there is no more open popup
		// the state handlers buttonhandler will do this otherwise
		if(PopupQueue.GetNextPopupParameters() == null)
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
	}

	private void OnGoogleAnalyticsAccepted()
	{
		Config.AllowGoogleAnalytics = true;
	}

	private void OnGoogleAnalyticsRejected()
	{
		Config.AllowGoogleAnalytics = false;
	}

	// ----------------
	// Button-Callbacks
	// ---------------
	void OnPlayButtonPressed()
	{
		// Ignored during menu animations, while a menu popup is up, or before the fade ends. The
		// collider is disabled so a second press cannot start CloseMainmenu twice.
		if(mActiveTweenCount > 0)
			return;

		if(mButtonPressed) 
			return;
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded && PopupQueue.GetCurrentPopup() == null) 
		{
			mPlayButton.GetComponent<BoxCollider>().enabled = false;
			StartCoroutine(CloseMainmenu());

			mInputHandler.ReleaseInputs();
			
			GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		}

	}

	/// <summary>
	/// The social callbacks open an external page, only in the Menu state after the fade.
	/// </summary>
	void OnFacebookButtonPressed()
	{
		if(mActiveTweenCount > 0)
			return;
		
		if(mButtonPressed) 
			return;

		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) 
		{
			Framework.OpenURL("https://www.facebook.com/CloudsAndSheep?ref_type=bookmark");
		}
	}
	
	void OnYoutubeButtonPressed()
	{
		if(mActiveTweenCount > 0)
			return;
		
		if(mButtonPressed) 
			return;

		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) 
		{
			Framework.OpenURL("https://www.youtube.com/user/ExampleStudio");
		}
	}
	
	void OnTwitterButtonPressed()
	{
		if(mActiveTweenCount > 0)
			return;
		
		if(mButtonPressed) 
			return;

		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) 
		{
			Framework.OpenURL("https://twitter.com/example_studio");
		}
	}
	
	void OnInstagramButtonPressed()
	{
		if(mActiveTweenCount > 0)
			return;
		
		if(mButtonPressed) 
			return;

		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) 
		{
			Framework.OpenURL("https://instagram.com/examplestudio/");
		}
	}
	
	void OnGooglePlusButtonPressed()
	{
		if(mActiveTweenCount > 0)
			return;
		
		if(mButtonPressed) 
			return;

		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) 
		{
			Framework.OpenURL("https://plus.google.com/000000000000000000000/posts");
		}
	}

	#region IAP callbacks
	/// <summary>
	/// Hides the restore button once restoring is no longer available.
	/// </summary>
	public void OnPurchaseSuccess()
	{
		if( ! GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() && mBtnRT != null )
			mBtnRT.SetActive( false );
	}
	
	public void OnPurchaseFailure()
	{
		/* Nothing to do */
	}
	public void OnItemInformationUpdated()
	{
		/* Nothing to do */
	}
	#endregion

	// restore transactions callback
	void OnRestoreTransactionsPressed()
	{
		// Availability is checked again because the button may still be visible when restoring is
		// no longer possible.
		if( GlobalGameObjects.InAppPurchaseManager.IsRestoreTransactionAvailable() ) 
		{
			GlobalGameObjects.InAppPurchaseManager.RestoreTransactions();
		}
	}

	/// <summary>
	/// The badge is refreshed right after the selection popup opens.
	/// </summary>
	void OnEnvironmentsButtonClicked()
	{
		GlobalGameObjects.EnvironmentsManager.ShowEnvironmentSelectionPopup();
		mEnvironmentBadgeUpdate( GlobalGameObjects.EnvironmentsManager.GetAmountOfNewUnlockedEnvironments() );
	}

	/// <summary>
	/// Opens settings only in the Menu state after the fade; mButtonPressed then blocks further
	/// presses until CloseSettingsMenu.
	/// </summary>
	void OnSettingsButtonPressed()
	{
		if(mActiveTweenCount > 0)
			return;

		if(mButtonPressed) 
			return;
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && mFaded) 
		{
			OpenSettingsMenu();
			mButtonPressed = true;
		}

	}

	/// <summary>
	/// Opens a quit confirmation. Confirming quits the application; cancelling clears
	/// mButtonPressed. Until then, further back presses are ignored.
	/// </summary>
	public void OnBackButtonPressed()
	{
		if(mActiveTweenCount > 0)
			return;

		if(mButtonPressed) 
			return;

		PopupQueue.CreatePopup<PopupYesNoText>(new PopupQueue.PopupYesNoTextParameters()
		{
			CallbackConfirm = () => { Application.Quit(); },
			CallbackCancel = () => { mButtonPressed = false; },
			Title = Language.Get("T_LEAVE_GAME_POPUP_TITLE"),
			Text = Language.Get("T_LEAVE_GAME_POPUP_CONTENT"),
			XpBarVisibility = PopupQueue.Visibility.kHide,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true
		});

		mButtonPressed = true;

		GoogleAnalyticsHandler.LogView("QUIT_GAME_POPUP");
	}

}
