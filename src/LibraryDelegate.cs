/*
 * Boots the game's service backend once per run from a persistent component. Awake starts the
 * plugin registry and analytics, then runs a pre-load phase (localization, bitmaps, ads,
 * purchases, notification permission and, by default, social gaming). A post-load phase (dialogs,
 * interstitials, virtual currencies, cloud storage) follows, and waits for a SaveGameManager to
 * finish loading when one is found. Each setup step registers one of the delegate fields with its
 * manager before calling that manager's Init, and the post-load steps read their values from the
 * loaded config.
 */
using UnityEngine;
using galrerel;

public class LibraryDelegate : MonoBehaviour {
    /// <summary>
    /// One delegate instance per service, created with the component and handed to the matching
    /// manager in the Setup methods below.
    /// </summary>
    AdDelegate           mAdDelegate           = new AdDelegate();
    InterstitialDelegate mInterstitialDelegate = new InterstitialDelegate();
    InAppPurchaseDelegate        mIapDelegate             = new InAppPurchaseDelegate();
    SocialGamingDelegate         mSocialGamingDelegate    = new SocialGamingDelegate();
    CloudStorageDelegate         mCloudStorageDelegate    = new CloudStorageDelegate();
    VirtualCurrencyDelegate      mVirtualCurrencyDelegate = new VirtualCurrencyDelegate();

    /// <summary>
    /// Chooses which phase sets up social gaming; nothing shown changes it, so setup happens in the
    /// pre-load phase and the post-load check skips it.
    /// </summary>
    private bool preLoadSocialGaming = true;

    // Use this for initialization
    static bool initialized = false;
    /// <summary>
    /// The static flag outlives scene loads, so only the first instance initializes and is kept
    /// with DontDestroyOnLoad; any later copy, such as one in a reloaded scene, destroys its own
    /// GameObject.
    /// </summary>
    void Awake () {
        if (initialized == false) {
            initialized = true;

            DontDestroyOnLoad(gameObject);

            // Disable auto lock function from device
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Runs before analytics and before every manager Init in the two phases below.
            PluginRegistry.Startup();
            PluginRegistry.DumpRegistry();

            // Init analytics plugin
            AnalyticsManager.Instance.Init();

            InitBackendPreLoad();

            // after SaveGame has been loaded setup the rest of the backend
            SaveGameManager saveGameManager = FindObjectOfType<SaveGameManager>();
            // FindObjectOfType only sees an active SaveGameManager already in a loaded scene;
            // without one, post-load setup runs immediately, otherwise it runs from the handler
            // each time OnFinishedLoading is raised.
            if (saveGameManager != null) {
                saveGameManager.OnFinishedLoading += InitBackendPostLoad;
            } else {
                InitBackendPostLoad();
            }
        } else {
            Destroy(gameObject);
        }
    }

    private void InitBackendPreLoad () {
        // Initialize language module
        Language.Load("Localization", null);
        BitmapManager.Load();

        SetupAds();
        SetupInAppPurchases();
        Framework.RequestNotificationPermission();

        if (preLoadSocialGaming) {
            SetupSocialGaming();
        }
    }

    private void InitBackendPostLoad() {
        SetupDialogs();
        SetupInterstitials();
        SetupVirtualCurrencies();

        if (!preLoadSocialGaming) {
            SetupSocialGaming();
        }

        SetupCloudStorage();
    }

    private void SetupDialogs () {
      // The four rate-me timeouts are converted to strings and stored under the RateMeDialog
      // section before DialogManager.Init is called.
      DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.0", GlobalGameObjects.Config.configData.rateMeTimeout0.ToString());
      DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.1", GlobalGameObjects.Config.configData.rateMeTimeout1.ToString());
      DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.2", GlobalGameObjects.Config.configData.rateMeTimeout2.ToString());
      DialogManager.Instance.SetBackendData("RateMeDialog", "rateme.timeout.3", GlobalGameObjects.Config.configData.rateMeTimeout3.ToString());

      DialogManager.Instance.Init();
    }

    private void SetupAds () {
        AdManager.Instance.AddDelegate(mAdDelegate, null);
        AdManager.Instance.Init();
    }

    private void SetupInterstitials () {
        // Three interstitial weights from config are passed as strings under VideoInterstitials,
        // then the delegate is added and the manager initialized.
        InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdColonyInterstitials",   GlobalGameObjects.Config.configData.interstitialWeightAdColony.ToString());
        InterstitialManager.Instance.SetBackendData("VideoInterstitials", "AdmobInterstitials",      GlobalGameObjects.Config.configData.interstitialWeightAdMob.ToString());
        InterstitialManager.Instance.SetBackendData("VideoInterstitials", "ChartboostInterstitials", GlobalGameObjects.Config.configData.interstitialWeightChartboost.ToString());
        InterstitialManager.Instance.AddDelegate(mInterstitialDelegate, null);
        InterstitialManager.Instance.Init();
    }

    private void SetupVirtualCurrencies() {
        // Offerwall weights are stored as strings the same way, ahead of the delegate and Init.
        VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SponsorPayOfferwall.weight", GlobalGameObjects.Config.configData.offerWallWeightSponsorPay.ToString());
        VirtualCurrencyManager.Instance.SetBackendData("VirtualCurrencyManager", "SuperSonicOfferwall.weight", GlobalGameObjects.Config.configData.offerWallWeightSuperSonic.ToString());
        VirtualCurrencyManager.Instance.AddDelegate(mVirtualCurrencyDelegate, null);
        VirtualCurrencyManager.Instance.Init();
    }

    private void SetupInAppPurchases () {
        BillingManager.Instance.AddDelegate(mIapDelegate, null);
        BillingManager.Instance.Init();
    }

    private void SetupSocialGaming () {
        SocialGamingManager.Instance.AddDelegate(mSocialGamingDelegate, null);
        SocialGamingManager.Instance.Init();
    }

    private void SetupCloudStorage () {
        galrerel.CloudStorageManager.Instance.AddDelegate(mCloudStorageDelegate, null);
        galrerel.CloudStorageManager.Instance.Init();
    }
}
