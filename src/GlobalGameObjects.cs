using UnityEngine;

/// <summary>
/// Static registry of the scene's managers and cameras. Each property finds its component in the
/// loaded scenes on first use and keeps it; a kept component that has been destroyed (a scene
/// was unloaded or reloaded) is looked up again on the next access. A property is null while
/// its component does not exist, e.g. SaveGameManager when the Pasture scene runs on its own.
///
/// ResetAllGameObjects forgets every kept reference and clears the static registries that belong
/// to a scene (open popups, resource bar elements, request listeners, stopped game time), so
/// nothing of a previous scene survives a reload.
/// </summary>
public static class GlobalGameObjects
{
	/// <summary>
	/// Tag of the camera that renders the HUD and the popups.
	/// </summary>
	public const string UI_CAMERA_TAG = "UI_Camera";

	#region Cameras

	private static Camera mUICamera;

	/// <summary>
	/// The camera tagged "UI_Camera".
	/// </summary>
	public static Camera UICamera
	{
		get
		{
			if (mUICamera == null)
			{
				GameObject cameraObject = GameObject.FindWithTag(UI_CAMERA_TAG);
				mUICamera = (cameraObject != null) ? cameraObject.GetComponent<Camera>() : null;
			}
			return mUICamera;
		}
	}

	#endregion

	#region Managers with their own instance

	/// <summary>
	/// The shop catalogue; created from its prefab on first use (ShopItemHolder.GetInstance).
	/// </summary>
	public static ShopItemHolder ShopItemHolder
	{
		get { return ShopItemHolder.GetInstance(); }
	}

	/// <summary>
	/// The backend framework's interstitial manager.
	/// </summary>
	public static galrerel.InterstitialManager InterstitialManager
	{
		get { return galrerel.InterstitialManager.Instance; }
	}

	private static PopupManager mPopupManager;

	/// <summary>
	/// Counter of open popups. It holds no scene data, so one is made when the scene has none.
	/// </summary>
	public static PopupManager PopupManager
	{
		get
		{
			if (mPopupManager == null)
			{
				mPopupManager = Object.FindObjectOfType<PopupManager>();
				if (mPopupManager == null)
				{
					mPopupManager = new GameObject("PopupManager").AddComponent<PopupManager>();
				}
			}
			return mPopupManager;
		}
	}

	#endregion

	#region Scene managers

	private static AchievementManager mAchievementManager;
	private static AmbientMusicController mAmbientMusicController;
	private static CameraController mCameraController;
	private static ChallengeController mChallengeController;
	private static Cheats mCheats;
	private static CheckmarkController mCheckmarkController;
	private static Cloud.CloudDensityController mCloudDensityController;
	private static Cloud.CloudMaster mCloudMaster;
	private static Cloud.CloudSpriteProvider mCloudSpriteProvider;
	private static CloudStorageManager mCloudStorageManager;
	private static Config mConfig;
	private static ConsumablesSpawnManager mConsumablesSpawnManager;
	private static DailyRewardManager mDailyRewardManager;
	private static DayController mDayController;
	private static DecayManager mDecayManager;
	private static DialogSystem mDialogSystem;
	private static DiscountManager mDiscountManager;
	private static EasterEggManager mEasterEggManager;
	private static EnvironmentsManager mEnvironmentsManager;
	private static ExperienceDisplay mExperienceDisplay;
	private static FlockManager mFlockManager;
	private static FlockSizeDisplay mFlockSizeDisplay;
	private static GamePadHints mGamePadHints;
	private static InAppPurchaseManager mInAppPurchaseManager;
	private static InputMaster mInputMaster;
	private static LeaderboardManager mLeaderboardManager;
	private static LightningController mLightningController;
	private static MainMenuController mMainMenuController;
	private static MessageSystem mMessageSystem;
	private static NotificationController mNotificationController;
	private static ObjectHighlightHandler mObjectHighlightHandler;
	private static PastureLimitter mPastureLimitter;
	private static PauseButtonController mPauseButtonController;
	private static PauseHandler mPauseHandler;
	private static PlayerStats mPlayerStats;
	private static PopupProvider mPopupProvider;
	private static PrefabPreloader mPrefabPreloader;
	private static ResourceDisplay mResourceDisplay;
	private static ResourceManager mResourceManager;
	private static SaveGameManager mSaveGameManager;
	private static ScreenshotDisplay mScreenshotDisplay;
	private static ScreenshotManager mScreenshotManager;
	private static SheepSpawner mSheepSpawner;
	private static ShopHud mShopHud;
	private static StateHandler mStateHandler;
	private static StatisticsManager mStatisticsManager;
	private static TombstoneManager mTombstoneManager;
	private static WoolSpriteProvider mWoolSpriteProvider;
	private static WorldConstraints mWorldConstraints;
	private static WorldGenerator mWorldGenerator;

	public static AchievementManager AchievementManager
	{
		get { return Find(ref mAchievementManager); }
	}

	public static AmbientMusicController AmbientMusicController
	{
		get { return Find(ref mAmbientMusicController); }
	}

	/// <summary>
	/// The controller of the game camera.
	/// </summary>
	public static CameraController CameraController
	{
		get { return Find(ref mCameraController); }
	}

	public static ChallengeController ChallengeController
	{
		get { return Find(ref mChallengeController); }
	}

	public static Cheats Cheats
	{
		get { return Find(ref mCheats); }
	}

	public static CheckmarkController CheckmarkController
	{
		get { return Find(ref mCheckmarkController); }
	}

	public static Cloud.CloudDensityController CloudDensityController
	{
		get { return Find(ref mCloudDensityController); }
	}

	public static Cloud.CloudMaster CloudMaster
	{
		get { return Find(ref mCloudMaster); }
	}

	public static Cloud.CloudSpriteProvider CloudSpriteProvider
	{
		get { return Find(ref mCloudSpriteProvider); }
	}

	public static CloudStorageManager CloudStorageManager
	{
		get { return Find(ref mCloudStorageManager); }
	}

	/// <summary>
	/// The settings component; ObjectPool loads nothing while it is missing.
	/// </summary>
	public static Config Config
	{
		get { return Find(ref mConfig); }
	}

	public static ConsumablesSpawnManager ConsumablesSpawnManager
	{
		get { return Find(ref mConsumablesSpawnManager); }
	}

	public static DailyRewardManager DailyRewardManager
	{
		get { return Find(ref mDailyRewardManager); }
	}

	public static DayController DayController
	{
		get { return Find(ref mDayController); }
	}

	public static DecayManager DecayManager
	{
		get { return Find(ref mDecayManager); }
	}

	public static DialogSystem DialogSystem
	{
		get { return Find(ref mDialogSystem); }
	}

	public static DiscountManager DiscountManager
	{
		get { return Find(ref mDiscountManager); }
	}

	public static EasterEggManager EasterEggManager
	{
		get { return Find(ref mEasterEggManager); }
	}

	public static EnvironmentsManager EnvironmentsManager
	{
		get { return Find(ref mEnvironmentsManager); }
	}

	public static ExperienceDisplay ExperienceDisplay
	{
		get { return Find(ref mExperienceDisplay); }
	}

	public static FlockManager FlockManager
	{
		get { return Find(ref mFlockManager); }
	}

	public static FlockSizeDisplay FlockSizeDisplay
	{
		get { return Find(ref mFlockSizeDisplay); }
	}

	public static GamePadHints GamePadHints
	{
		get { return Find(ref mGamePadHints); }
	}

	public static InAppPurchaseManager InAppPurchaseManager
	{
		get { return Find(ref mInAppPurchaseManager); }
	}

	public static InputMaster InputMaster
	{
		get { return Find(ref mInputMaster); }
	}

	public static LeaderboardManager LeaderboardManager
	{
		get { return Find(ref mLeaderboardManager); }
	}

	public static LightningController LightningController
	{
		get { return Find(ref mLightningController); }
	}

	public static MainMenuController MainMenuController
	{
		get { return Find(ref mMainMenuController); }
	}

	public static MessageSystem MessageSystem
	{
		get { return Find(ref mMessageSystem); }
	}

	public static NotificationController NotificationController
	{
		get { return Find(ref mNotificationController); }
	}

	public static ObjectHighlightHandler ObjectHighlightHandler
	{
		get { return Find(ref mObjectHighlightHandler); }
	}

	public static PastureLimitter PastureLimitter
	{
		get { return Find(ref mPastureLimitter); }
	}

	public static PauseButtonController PauseButtonController
	{
		get { return Find(ref mPauseButtonController); }
	}

	public static PauseHandler PauseHandler
	{
		get { return Find(ref mPauseHandler); }
	}

	public static PlayerStats PlayerStats
	{
		get { return Find(ref mPlayerStats); }
	}

	public static PopupProvider PopupProvider
	{
		get { return Find(ref mPopupProvider); }
	}

	public static PrefabPreloader PrefabPreloader
	{
		get { return Find(ref mPrefabPreloader); }
	}

	public static ResourceDisplay ResourceDisplay
	{
		get { return Find(ref mResourceDisplay); }
	}

	public static ResourceManager ResourceManager
	{
		get { return Find(ref mResourceManager); }
	}

	/// <summary>
	/// Lives in the loading scene; null when the Pasture scene runs on its own.
	/// </summary>
	public static SaveGameManager SaveGameManager
	{
		get { return Find(ref mSaveGameManager); }
	}

	public static ScreenshotDisplay ScreenshotDisplay
	{
		get { return Find(ref mScreenshotDisplay); }
	}

	public static ScreenshotManager ScreenshotManager
	{
		get { return Find(ref mScreenshotManager); }
	}

	public static SheepSpawner SheepSpawner
	{
		get { return Find(ref mSheepSpawner); }
	}

	public static ShopHud ShopHud
	{
		get { return Find(ref mShopHud); }
	}

	public static StateHandler StateHandler
	{
		get { return Find(ref mStateHandler); }
	}

	public static StatisticsManager StatisticsManager
	{
		get { return Find(ref mStatisticsManager); }
	}

	public static TombstoneManager TombstoneManager
	{
		get { return Find(ref mTombstoneManager); }
	}

	public static WoolSpriteProvider WoolSpriteProvider
	{
		get { return Find(ref mWoolSpriteProvider); }
	}

	/// <summary>
	/// May be null, e.g. in the loading scene.
	/// </summary>
	public static WorldConstraints WorldConstraints
	{
		get { return Find(ref mWorldConstraints); }
	}

	public static WorldGenerator WorldGenerator
	{
		get { return Find(ref mWorldGenerator); }
	}

	#endregion

	/// <summary>
	/// Forgets all kept components and clears the scene-bound static state. Called before a scene
	/// (re)load, so that values of a previous scene are not used again.
	/// </summary>
	public static void ResetAllGameObjects()
	{
		mUICamera = null;
		mPopupManager = null;

		mAchievementManager = null;
		mAmbientMusicController = null;
		mCameraController = null;
		mChallengeController = null;
		mCheats = null;
		mCheckmarkController = null;
		mCloudDensityController = null;
		mCloudMaster = null;
		mCloudSpriteProvider = null;
		mCloudStorageManager = null;
		mConfig = null;
		mConsumablesSpawnManager = null;
		mDailyRewardManager = null;
		mDayController = null;
		mDecayManager = null;
		mDialogSystem = null;
		mDiscountManager = null;
		mEasterEggManager = null;
		mEnvironmentsManager = null;
		mExperienceDisplay = null;
		mFlockManager = null;
		mFlockSizeDisplay = null;
		mGamePadHints = null;
		mInAppPurchaseManager = null;
		mInputMaster = null;
		mLeaderboardManager = null;
		mLightningController = null;
		mMainMenuController = null;
		mMessageSystem = null;
		mNotificationController = null;
		mObjectHighlightHandler = null;
		mPastureLimitter = null;
		mPauseButtonController = null;
		mPauseHandler = null;
		mPlayerStats = null;
		mPopupProvider = null;
		mPrefabPreloader = null;
		mResourceDisplay = null;
		mResourceManager = null;
		mSaveGameManager = null;
		mScreenshotDisplay = null;
		mScreenshotManager = null;
		mSheepSpawner = null;
		mShopHud = null;
		mStateHandler = null;
		mStatisticsManager = null;
		mTombstoneManager = null;
		mWoolSpriteProvider = null;
		mWorldConstraints = null;
		mWorldGenerator = null;


		TimeScaleHandler.Reset();
		PopupQueue.Reset();
		ResourceBarManager.Reset();
		RequestManager.Reset();
	}

	private static T Find<T>(ref T cache) where T : Object
	{
		if (cache == null)
		{
			cache = Object.FindObjectOfType<T>();
		}
		return cache;
	}
}
