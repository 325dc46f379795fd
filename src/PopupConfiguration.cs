/*
 * Holds the sprites, materials, fonts, headline keys, headline sizes and config objects that
 * popups read, all assigned through the Unity inspector on one scene component. Every public
 * static accessor goes through the private instance property, which finds the component in the
 * scene on first use and caches it, so callers need no reference of their own. Start measures each
 * settings-style headline with a temporary text object, lowers headlineScale to the smallest scale
 * it sees, then destroys that object. Code that reads HeadlineScale before this component's Start
 * has run gets the serialized value, not the reduced one.
 */
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// This script class serves as a data handler for global popup objects.
/// </summary>
public class PopupConfiguration : MonoBehaviour
{

    /// <summary>
    /// A reference type despite its name. It bundles a key passed to galrerel.Language.Get, the
    /// width and height the headline may fill, and the icon shown beside it. The setters are
    /// private and only the constructor assigns them, so an entry cannot change after it is
    /// created. Start creates one entry per measured headline.
    /// </summary>
    public class HeadlineStruct
    {
        /// <summary>
        /// Stores the arguments as given, with no checks. A null icon is accepted here and fails
        /// only later, when Start reads icon.bounds.
        /// </summary>
        public HeadlineStruct(string _title, Vector2 _size, Sprite _icon)
        {
            title = _title;
            size = _size;
            icon = _icon;
        }

        public string title { get; private set; }
        public Vector2 size { get; private set; }
        public Sprite icon { get; private set; }
    }
    /// <summary>
    /// Cache for the scene component. It starts null and is filled by the instance getter on first
    /// access, then reused by every accessor.
    /// </summary>
    private static PopupConfiguration _instance = null;

    /// <summary>
    /// This is the only method that accesses all global popup data objects.
    /// </summary>
    private static PopupConfiguration instance
    {
        get
        {
            // Unity overloads == on UnityEngine.Object, so a destroyed component also compares
            // equal to null. That triggers a fresh search instead of returning the dead reference.
            if (_instance == null)
            {
                // FindObjectOfType searches the loaded scenes for an active instance. If none
                // exists the cache stays null, the search repeats on every later call, and the
                // calling accessor throws NullReferenceException when it reads its field. If
                // several exist, which one is returned is not defined.
                _instance = FindObjectOfType<PopupConfiguration>();
            }

            return _instance;
        }
    }

    // INTERFACE ////////////////////////////////////////////////////////////

    [Header("Popup Headlines")]
    [SerializeField]
    private float headlineScale = 0.19f;	
    /// <summary>
    /// Headline strings are lookup keys, not display text. Start passes each one to
    /// galrerel.Language.Get and measures the translated result.
    /// </summary>
    [SerializeField]
    private string  settingsHeadline  = "T_SETTINGS_TITLE";
    /// <summary>
    /// x is the width a headline, icon included, may take before Start shrinks it. y sets the icon
    /// size, because y plus ratio becomes the icon's longer side, and it also sets the fit height.
    /// </summary>
    [SerializeField]
    private Vector2 settingsHeadlineSize  = new Vector2(1.6875f, 0.15f);
    [SerializeField]
    private string  notificationsHeadline = "T_NOTIFICATION_TITLE";
    [SerializeField]
    private Vector2 notificationsHeadlineSize = new Vector2(1.5f, 0.15f);
    /// <summary>
    /// Start uses this one key for two entries, paired once with cloudStorageHeadlineSize and once
    /// with cloudStorageExtendedHeadlineSize.
    /// </summary>
    [SerializeField]
    private string  cloudStorageHeadline  = "T_CLOUD_SETTINGS_HEADLINE";
    [SerializeField]
    private Vector2 cloudStorageHeadlineSize = new Vector2(1.5f, 0.15f);
    /// <summary>
    /// Only the width differs from the standard cloud storage size, so the extended popup gives the
    /// same title more room before the fit in Start is triggered.
    /// </summary>
    [SerializeField]
    private Vector2 cloudStorageExtendedHeadlineSize = new Vector2(1.875f, 0.15f);
    [SerializeField]
    private string  statisticsHeadline    = "T_STATISTICS_TITLE";
    [SerializeField]
    private Vector2 statisticsHeadlineSize    = new Vector2(1.95f, 0.15f);
    [SerializeField]
    private string  infoHeadline          = "T_INFO_TITLE";
    [SerializeField]
    private Vector2 infoHeadlineSize          = new Vector2(1.95f, 0.15f);
   

    /// <summary>
    /// Fields in this group have no initializer. When the inspector leaves them empty they hold 0,
    /// null, or a Color with all channels 0.
    /// </summary>
    [Header("General")]
    [SerializeField]
    private float stretchBoxBorderSize;
    
    [SerializeField]
    private Sprite popupBackgroundSprite;
    [SerializeField]
    private Sprite popupBackgroundOverlaySprite;
    [SerializeField]
    private Color popupBackgroundOverlayColor;
    [SerializeField]
    private Material popupBackgroundMaterial;

    [SerializeField]
    private Sprite buttonAccept;
    [SerializeField]
    private Sprite buttonIconCancel;
    [SerializeField]
    private Sprite buttonDustBin;
    
    /// <summary>
    /// Returned unchanged by HeadlineHeightPercentage. Nothing here limits it to a range or checks
    /// that it is a fraction.
    /// </summary>
    [SerializeField]
    private float headlineHeightPercentage;
    [SerializeField]
    private float headlineWidthPercentage;

    /// <summary>
    /// The array reference itself is handed out by HighlightFrames, so element changes made by a
    /// caller alter this component's array for every later caller.
    /// </summary>
    [SerializeField]
    private Sprite[] highlightFrames;

    [SerializeField]
    private Material saturationMaterial;

    [SerializeField]
    private Sprite lockIcon;

    [SerializeField]
    private Material lockedTextMaterial;

    [SerializeField]
    private Material textShadowSmall;

    /// <summary>
    /// Two CCFont references exposed unchanged through NumberFontBig and NumberFontSmall.
    /// </summary>
    [SerializeField]
    private CCFont numberFontBig;
    [SerializeField]
    private CCFont numberFontSmall;
    //////////////////////////////////////////////////////////////////////////

    public static PopupMissingResources.PopupMissingResourcesConfig PopupMissingResourcesConfig()
    {
        // Like every accessor in this class, this resolves instance first. Calling it with no
        // PopupConfiguration in the scene throws rather than returning null. The field it reads is
        // declared further down; where a field is declared in the class does not affect access.
        return instance.popupMissingResourcesConfig;
    }

    public static float StretchBoxBorderSize()
    {
        // Returns the raw serialized value. Without an inspector value it is 0, because the field
        // has no initializer.
        return instance.stretchBoxBorderSize;
    }

    [Header("New Quest Important Message")]
    [SerializeField]
    private NewQuestImportantMessage.Data newQuestImportantData;

    public static NewQuestImportantMessage.Data NewQuestImportantMessageData()
    {
        // Returns the inspector-assigned data object as stored. No copy is made here and nothing
        // is validated.
        return instance.newQuestImportantData;
    }

    [Header("Missing Resources Popup")]
    [SerializeField]
    private PopupMissingResources.PopupMissingResourcesConfig popupMissingResourcesConfig;

    
    public static Sprite PopupBackgroundSprite()
    {
        return instance.popupBackgroundSprite;
    }

    public static Sprite PopupBackgroundOverlaySprite()
    {
        return instance.popupBackgroundOverlaySprite;
    }

    /// <summary>
    /// Color is a struct, so the caller gets a copy. Changing it does not alter the stored overlay
    /// color.
    /// </summary>
    public static Color PopupBackgroundOverlayColor()
    {
        return instance.popupBackgroundOverlayColor;
    }

    public static Material PopupBackgroundMaterial()
    {
        return instance.popupBackgroundMaterial;
    }
    
    
    public static Sprite ButtonAccept()
    {
        return instance.buttonAccept;
    }

    public static Sprite ButtonIconCancel()
    {
        return instance.buttonIconCancel;
    }

	/// <summary>
	/// The backing fields for this and the following button sprites are declared under the Settings
	/// Popup header further down.
	/// </summary>
	public static Sprite ButtonHome()
	{
		return instance.buttonHome;
	}
   
	public static Sprite ButtonInfo()
	{
		return instance.buttonInfo;
	}

	public static Sprite ButtonHelp()
	{
		return instance.buttonHelp;
	}

	public static Sprite ButtonStats()
	{
		return instance.buttonStats;
	}

	public static Sprite ButtonNotifications()
	{
		return instance.buttonNotifications;
	}

	public static Sprite ButtonAppleLeaderboard()
	{
		return instance.buttonAppleLeaderboard;
	}

	public static Sprite ButtonAppleAchievements()
	{
		return instance.buttonAppleAchievements;
	}

	public static Sprite ButtonGoogleLeaderboard()
	{
		return instance.buttonGoogleLeaderboard;
	}
	public static Sprite ButtonGoogleAchievements()
	{
		return instance.buttonGoogleAchievements;
	}

	public static Sprite ButtonGoogleQuests()
	{
		return instance.buttonGoogleQuests;
	}

	public static Sprite ButtonGoogleSavedGames()
	{
		return instance.buttonGoogleSavedGames;
	}
   
    /// <summary>
    /// The same sprite is paired with the settings headline in Start. Replacing it with a sprite of
    /// different proportions changes the icon width used there and can lower headlineScale.
    /// </summary>
    public static Sprite IconSettingsGear()
    {
        return instance.iconSettingsGear;
    }
	/// <summary>
	/// On and Off map to iconNotificationsOn and iconNotificationsOff. notificationsIcon, returned
	/// by NotificationsIcon, is a separate sprite.
	/// </summary>
	public static Sprite NotificationsOn()
	{
		return instance.iconNotificationsOn;
	}
	public static Sprite NotificationsOff()
	{
		return instance.iconNotificationsOff;
	}
	public static Sprite IconGooglePlayServices()
	{
		return instance.iconGooglePlayServices;
	}
    
    public static Sprite CloseStretchBox()
    {
        return instance.closeStretchBox;
    }
    
    public static Sprite CloseButton()
    {
        return instance.closeButton;
    }
    
    public static Sprite CloseButtonOrange()
    {
        return instance.closeButtonOrange;
    }
    
    public static Sprite SettingsBackgroundBack()
    {
        return instance.settingsBackgroundBack;
    }
    
    public static Sprite SettingsBackgroundFront()
    {
        return instance.settingsBackgroundFront;
    }
    
    public static Sprite SettingsSliderBackground()
    {
        return instance.settingsSliderBackground;
    }

    /// <summary>
    /// Raw inspector value with no clamping. It is used the same way as HeadlineWidthPercentage
    /// below.
    /// </summary>
    public static float HeadlineHeightPercentage()
    {
        return instance.headlineHeightPercentage;
    }

    public static float HeadlineWidthPercentage()
    {
        return instance.headlineWidthPercentage;
    }   
    
    public static Sprite SettingsProgressbarBackground()
    {
        return instance.settingsProgressbarBackground;
    }
    
    public static  Sprite SettingsProgressbarForeground()
    {
        return instance.settingsProgressbarForeground;
    }
    
    public static Sprite SettingsProgressbarMusicIcon()
    {
        return instance.settingsProgressbarMusicIcon;
    }
    
    public static Sprite SettingsProgressbarSoundIcon()
    {
        return instance.settingsProgressbarSoundIcon;
    }

	/// <summary>
	/// This sprite also sits beside the notifications headline measured in Start, so its bounds
	/// affect the shared headline scale.
	/// </summary>
	public static Sprite NotificationsIcon()
	{
		return instance.notificationsIcon;
	}
    
    public static Sprite SettingsProgressbarThumb()
    {
        return instance.settingsProgressbarThumb;
    }
    
    public static Material SettingsProgressbarMaterial()
    {
        return instance.settingsProgressbarMaterial;
    }
    
    public static Material SettingsProgressbarThumbMaterial()
    {
        return instance.settingsProgressbarThumbMaterial;
    }

    /// <summary>
    /// Paired with the statistics headline in Start; its proportions feed the icon width used in
    /// that fit test.
    /// </summary>
    public static Sprite StatisticsIcon()
    {
        return instance.statisticsIcon;
    }
    
    public static Sprite StatisticsScollbarFront()
    {
        return instance.statisticsScrollbarFront;
    }
    
    public static Sprite StatisticsScrollbarBack()
    {
        return instance.statisticsScrollbarBack;
    }
    
    public static Sprite CloseButtonPurple()
    {
        return instance.closeButtonPurple;
    }

    public static Material StatisticsTextLight()
    {
        return instance.statisticsTextLight;
    }
    
    public static Material StatisticsTextDark()
    {
        return instance.statisticsTextDark;
    }

    public static Material StatisticsNumbersLight()
    {
        return instance.statisticsNumberLight;
    }

    public static Material StatisticsNumbersDark()
    {
        return instance.statisticsNumberDark;
    }

    public static CCFont StatisticsNumbersFontLight()
    {
        return instance.pageCounterFont;
    }

    public static CCFont StatisticsNumbersFontDark()
    {
        return instance.pageCounterFont;
    }

    public static Material InfoText()
	{
		return instance.infoText;
	}

	/// <summary>
	/// Paired with the info headline in Start, so a different sprite shape can change
	/// headlineScale.
	/// </summary>
	public static Sprite InfoIcon()
	{
		return instance.infoIcon;
	}

	public static Sprite CloseButtonYellow()
	{
		return instance.closeButtonYellow;
	}
    
    /// <summary>
    /// Backing fields for IconFlocksize and ProgressbarStretchbox, declared next to their
    /// accessors.
    /// </summary>
    [Header("Increase Pasutre Popup")]
    [SerializeField]
    private Sprite iconFlocksize;
    [SerializeField]
    private Sprite progressbarStretchbox;

    public static Sprite IconFlocksize()
    {
        return instance.iconFlocksize;
    }
    
    public static Sprite ProgressbarStretchbox()
    {
        return instance.progressbarStretchbox;
    }

    /// <summary>
    /// Returns the serialized array itself, not a copy.
    /// </summary>
    public static Sprite[] HighlightFrames()
    {
        return instance.highlightFrames;
    }

    /// <summary>
    /// Two sprites returned unchanged by SpeechbubbleStretchbox and SpeechbubbleArrow.
    /// </summary>
    [Header("Speechbubble Popup")]
    [SerializeField]
    private Sprite speechbubbleStretchbox;
    [SerializeField]
    private Sprite speechbubbleArrow;

    public static Sprite SpeechbubbleStretchbox()
    {
        return instance.speechbubbleStretchbox;
    }

    public static Sprite SpeechbubbleArrow()
    {
        return instance.speechbubbleArrow;
    }

    /// <summary>
    /// Backing fields for the tutorial board accessors. Some of their accessors, such as
    /// ButtonBoardConfirm and TutorialAnimationMaterial, appear later in the class.
    /// </summary>
    [Header("Tutorial Board Popup")]
	[SerializeField]
	private Sprite tutorialBoard;
	[SerializeField]
	private Material unlitColorMaterial;
	[SerializeField]
	private Sprite boardDescriptionBackground;
	[SerializeField]
	private Sprite buttonBoardConfirm;
    [SerializeField]
    private Sprite buttonShadowRight;

    [SerializeField]
    private GameObject tutorialAnimationPrefab;
	[SerializeField]
	private Material tutorialAnimationMaterial;
	[SerializeField]
	private Material tutorialAnimationTextMaterial;
	
	public static Sprite TutorialBoard()
	{
		return instance.tutorialBoard;
	}
	
	public static Material UnlitColorMaterial()
	{
		return instance.unlitColorMaterial;
	}
	
	public static Sprite BoardDescriptionBackground()
	{
		return instance.boardDescriptionBackground;
	}

    /// <summary>
    /// Fields returned by the board arrow, page counter and page counter font accessors below.
    /// </summary>
    [Header("Help Board Popup")]
	[SerializeField]
    private Sprite buttonArrowLeft;
    [SerializeField]
    private Sprite buttonArrowRight;
    [SerializeField]
    private Sprite pageCounter;
    [SerializeField]
    private Material pageCounterMaterial;
    [SerializeField]
    private CCFont pageCounterFont;

    public static Sprite BoardArrowLeft()
    {
        return instance.buttonArrowLeft;
    }

    public static Sprite BoardArrowRight()
    {
        return instance.buttonArrowRight;
    }

    public static Sprite PageCounter()
    {
        return instance.pageCounter;
    }

    public static Material PageCounterMaterial()
    {
        return instance.pageCounterMaterial;
    }

    public static CCFont PageCounterFont()
    {
        return instance.pageCounterFont;
    }

    public static Sprite ButtonBoardConfirm()
	{
		return instance.buttonBoardConfirm;
	}

    public static Sprite ButtonShadowRight()
    {
        return instance.buttonShadowRight;
    }
    
    /// <summary>
    /// Returns the prefab reference as assigned; nothing in this class instantiates it.
    /// </summary>
    public static GameObject TutorialAnimationPrefab()
	{
		return instance.tutorialAnimationPrefab;
	}
    /// <summary>
    /// Sprites and an overlay Color for the challenge accessors. The Color is returned by value.
    /// </summary>
    [Header("Challenge Popup")]
    [SerializeField]
    private Sprite challengeBackground;
    [SerializeField]
    private Sprite challengeDescriptionBackground;
    [SerializeField]
    private Sprite challengeDescriptionBackgroundOverlay;
    [SerializeField]
    private Color challengeDescriptionBackgroundOverlayColor;

    public static Sprite ChallengeBackground()
    {
        return instance.challengeBackground;
    }

    public static Sprite ChallengeDescriptionBackground()
    {
        return instance.challengeDescriptionBackground;
    }
	
    public static Sprite ChallengeDescriptionBackgroundOverlay()
    {
        return instance.challengeDescriptionBackgroundOverlay;
    }
	
    public static Color ChallengeDescriptionBackgroundOverlayColor()
    {
        return instance.challengeDescriptionBackgroundOverlayColor;
    }

    public static Sprite ButtonDustBin()
    {
        return instance.buttonDustBin;
    }

    [SerializeField]
    private Sprite challengeRewardBackground;

    public static Sprite ChallengeRewardBackground()
    {
        return instance.challengeRewardBackground;
    }

    /// <summary>
    /// Backing fields for the four reward accessors below.
    /// </summary>
    [Header("Reward Popups")]
    [SerializeField]
    private Sprite rewardBackground;
    [SerializeField]
    private Sprite rewardGlow;
    [SerializeField]
    private Material rewardTextMaterial;
    [SerializeField]
    private Material rewardTitleMaterial;

    public static Sprite RewardBackground()
    {
        return instance.rewardBackground;
    }

    public static Sprite RewardGlow()
    {
        return instance.rewardGlow;
    }

    public static Material RewardTextMaterial()
    {
        return instance.rewardTextMaterial;
    }

    public static Material RewardTitleMaterial()
    {
        return instance.rewardTitleMaterial;
    }  

    /// <summary>
    /// On maps to notificationTextToggled and Off to notificationTextUntoggled. Both fields are
    /// declared under the Notifications Popup header.
    /// </summary>
    public static Material TextToggledOn()
    {
        return instance.notificationTextToggled;
    }

    public static Material TextToggledOff()
    {
        return instance.notificationTextUntoggled;
    }

    public static Material NotificationTextDescription()
    {
        return instance.notificationTextDescription;
    }

    [SerializeField]
    private Sprite transparentBubble;

    public static Sprite TransparentBubble()
    {
        return instance.transparentBubble;
    }

    /// <summary>
    /// Backing fields for the environment accessors that follow.
    /// </summary>
    [Header("Environment Popup")]
    [SerializeField]
    private Sprite environmentBackground;
    [SerializeField]
    private Material environmentTitleMaterial;
    [SerializeField]
    private Sprite environmentStretchboxFront;
    [SerializeField]
    private Sprite environmentStretchboxBack;
    [SerializeField]
    private Sprite environmentStretchboxActive;
    [SerializeField]
    private Material environmentIconTitleMaterial;

    public static Sprite EnvironmentBackground()
    {
        return instance.environmentBackground;
    }

    public static Material EnvironmentTitleMaterial()
    {
        return instance.environmentTitleMaterial;
    }

    public static Material EnvironmentIconTitleMaterial()
    {
        return instance.environmentIconTitleMaterial;
    }

    public static Sprite EnvironmentStretchboxFront()
    {
        return instance.environmentStretchboxFront;
    }

    public static Sprite EnvironmentStretchboxBack()
    {
        return instance.environmentStretchboxBack;
    }

    public static Sprite EnvironmentStretchboxActive()
    {
        return instance.environmentStretchboxActive;
    }
	
    public static Material SaturationMaterial()
    {
        return instance.saturationMaterial;
    }

    public static Material LockedTextMaterial()
    {
        return instance.lockedTextMaterial;
    }

    public static Sprite LockIcon()
    {
        return instance.lockIcon;
    }

    /// <summary>
    /// Filled only in Start, where it is rebuilt from the serialized keys, sizes and icons. The
    /// measuring loop reads nothing else.
    /// </summary>
    private List<HeadlineStruct> mHeadlines;

    /// <summary>
    /// Fields for accessors defined earlier in the class. iconSettingsGear is also the settings
    /// headline icon that Start measures.
    /// </summary>
    [Header("Settings Popup")]
	[SerializeField]
	private Sprite iconSettingsGear;
	[SerializeField]
	private Sprite iconGooglePlayServices;

	[SerializeField]
	private Sprite buttonHome;
	[SerializeField]
	private Sprite buttonInfo;
	[SerializeField]
	private Sprite buttonHelp;
	[SerializeField]
	private Sprite buttonStats;
	[SerializeField]
	private Sprite buttonNotifications;

	[SerializeField]
	private Sprite buttonAppleLeaderboard;
	[SerializeField]
	private Sprite buttonAppleAchievements;

	[SerializeField]
	private Sprite buttonGoogleLeaderboard;
	[SerializeField]
	private Sprite buttonGoogleAchievements;
	[SerializeField]
	private Sprite buttonGoogleQuests;
	[SerializeField]
	private Sprite buttonGoogleSavedGames;
	
    [SerializeField]
    private Sprite closeStretchBox;
    [SerializeField]
    private Sprite closeButton;
    
    [SerializeField]
    private Sprite settingsBackgroundBack;
    [SerializeField]
    private Sprite settingsBackgroundFront;
    [SerializeField]
    private Sprite settingsSliderBackground;
    [SerializeField]
    private Sprite settingsProgressbarBackground;
    [SerializeField]
    private Sprite settingsProgressbarForeground;
    [SerializeField]
    private Sprite settingsProgressbarMusicIcon;
    [SerializeField]
    private Sprite settingsProgressbarSoundIcon;
	
    [SerializeField]
    private Sprite settingsProgressbarThumb;
    
    [SerializeField]
    private Material settingsProgressbarThumbMaterial;
    [SerializeField]
    private Material settingsProgressbarMaterial;

    /// <summary>
    /// Returned by CloudSaveBackgroundBack and CloudSaveBackgroundFront.
    /// </summary>
    [Header("CloudSave Popup")]
    [SerializeField]
    private Sprite cloudSaveBackgroundBack;
    [SerializeField]
    private Sprite cloudSaveBackgroundFront;
	
    /// <summary>
    /// Backing fields for the notifications accessors. notificationsIcon is also read by Start for
    /// headline measuring.
    /// </summary>
    [Header("Notifications Popup")]
    [SerializeField]
    private Sprite closeButtonOrange;
	[SerializeField]
	private Sprite iconNotificationsOn;
	[SerializeField]
	private Sprite iconNotificationsOff;
	[SerializeField]
	private Sprite notificationsIcon;

	[SerializeField]
	private Material notificationTextToggled;
	[SerializeField]
	private Material notificationTextUntoggled;
	[SerializeField]
	private Material notificationTextDescription;
	
	/// <summary>
	/// Backing fields for the statistics accessors. statisticsIcon is also read by Start for
	/// headline measuring.
	/// </summary>
	[Header("Statistics Popup")]
    [SerializeField]
    private Sprite closeButtonPurple;
    
    [SerializeField]
    private Sprite statisticsIcon;

    [SerializeField]
    private Sprite statisticsScrollbarBack;
    [SerializeField]
    private Sprite statisticsScrollbarFront;

    [SerializeField]
    private Material statisticsTextLight;
    [SerializeField]
    private Material statisticsTextDark;
    [SerializeField]
    private Material statisticsNumberLight;
    [SerializeField]
    private Material statisticsNumberDark;

    [SerializeField]
    private CCFont statisticsNumberFontLight;
    [SerializeField]
    private CCFont statisticsNumberFontDark;

	/// <summary>
	/// infoIcon is also paired with the info headline in Start.
	/// </summary>
	[Header("Info Popup")]
	[SerializeField]
	private Material infoText;

	[SerializeField]
	private Sprite closeButtonYellow;

	[SerializeField]
	private Sprite infoIcon;

    /// <summary>
    /// Serialized parameter object for the unlocked environment popup, returned as stored.
    /// </summary>
    [Header("Unlocked Environment Popup")]
    [SerializeField]
    private PopupUnlockedEnvironment.PopupUnlockedEnvironmentParams popupUnlockedEnvironmentParams;

    public static PopupUnlockedEnvironment.PopupUnlockedEnvironmentParams UnlockedEnvironmentParams()
    {
        return instance.popupUnlockedEnvironmentParams;
    }

    /// <summary>
    /// Backing fields for the eight screenshot accessors below.
    /// </summary>
    [Header("Screenshot Popup")]
    [SerializeField]
    private Sprite screenshotPopupBackground;
    [SerializeField]
    private Sprite screenshotPopupFrame;
    [SerializeField]
    private Sprite screenshotPopupGlow;
    [SerializeField]
    private Material screenshotMaterial;
    [SerializeField]
    private Sprite screenshotZoomButton;
    [SerializeField]
    private Sprite screenshotSaveLocalButton;
    [SerializeField]
    private Sprite screenshotSaveSuccessfulButton;
    [SerializeField]
    private Sprite screenshotShareButton;

    public static Sprite ScreenshotPopupBackground()
    {
        return instance.screenshotPopupBackground;
    }

    public static Sprite ScreenshotPopupFrame()
    {
        return instance.screenshotPopupFrame;
    }

    public static Sprite ScreenshotPopupGlow()
    {
        return instance.screenshotPopupGlow;
    }

    public static Material ScreenshotMaterial()
    {
        return instance.screenshotMaterial;
    }

    public static Sprite ScreenshotZoomButton()
    {
        return instance.screenshotZoomButton;
    }

    public static Sprite ScreenshotSaveLocalButton()
    {
        return instance.screenshotSaveLocalButton;
    }

    public static Sprite ScreenshotSaveSuccessfulButton()
    {
        return instance.screenshotSaveSuccessfulButton;
    }

    public static Sprite ScreenshotShareButton()
    {
        return instance.screenshotShareButton;
    }

    /// <summary>
    /// Backing fields for the daily reward and double reward accessors near the end of the class.
    /// </summary>
    [Header("Daily Reward Popup")]
    [SerializeField]
    private Material dailyRewardOutlineMaterialInner;
    [SerializeField]
    private Material dailyRewardOutlineMaterialOuter;
    [SerializeField]
    private Material dailyRewardHighlightedMaterial;
    [SerializeField]
    private Material dailyRewardLaterMaterial;
	[SerializeField]
	private Sprite doubleRewardIcon;
	[SerializeField]
	private Sprite doubleRewardButton;
	[SerializeField]
	private Sprite doubleRewardSpinner;
    [SerializeField]
    private Sprite rewardGem;
    [SerializeField]
    private Sprite checkmark;

    /// <summary>
    /// Fields returned by the privacy policy accessors near the end of the class.
    /// </summary>
    [Header("Google Analytics Popup")]
    [SerializeField]
    private Material privacyPolicyTextMaterial;
    [SerializeField]
    private Sprite privacyPolicyButtonBack;
    [SerializeField]
    private Sprite privacyPolicyButtonFront;

    [Header("Press To Continue Popup")]
    [SerializeField]
    private Material pressToContinueTextMaterial;

    /// <summary>
    /// Config objects returned as stored by SocialRequestConfig and GoogleGiftConfig.
    /// </summary>
    [Header("Social Request Popup")]
    [SerializeField]
    private PopupSocialRequest.PopupSocialRequestConfig socialRequestConfig;


    [Header("Google Gifts Overview")]
    [SerializeField]
    private PopupGoogleGiftOverview.GifOverviewConfig googleGiftConfig;

    //Gem Shop Popup Extension
    [Header("Gem Shop Extension")]
    [SerializeField]
    private Sprite removeAdsButton;
    [SerializeField]
    private Sprite removedAdsButton;
    [SerializeField]
    private Sprite restoreTransactionsButton;
    [SerializeField]
    private Material shopExtensionMaterial;
    [SerializeField]
    private Sprite shopPriceTag;
    [SerializeField]
    private Sprite shopPriceTagBackground;
    [SerializeField]
    private Material shopPriceTagMaterial;
    [SerializeField]
    private Material shopPriceMaterial;
    [SerializeField]
    private Material shopPriceNumberMaterial;


    /// <summary>
    /// cloudStorageIcon here is used by Start for both cloud storage headline entries.
    /// </summary>
    [Header("CloudStorage Popup")]
    [SerializeField]
    private Sprite closeButtonGreen;

    [SerializeField]
    private Sprite iconCloudStorageOn;
    [SerializeField]
    private Sprite iconCloudStorageOff;
    [SerializeField]
    private Sprite cloudStorageIcon;
    [SerializeField]
    private Material cloudStorageButtonMaterial;
    [SerializeField]
    private Material cloudStorageButtonTextMaterial;
    [SerializeField]
    private Material cloudStorageNotificationMaterial;

    /// <summary>
    /// Icons and materials for the extended cloud storage accessors inside the CloudStorage Popup
    /// region.
    /// </summary>
    [Header("CloudStorage Resolve Popup")]
    [SerializeField]
    private Sprite cloudStorageDateIcon;
    [SerializeField]
    private Sprite cloudStorageTimeIcon;
    [SerializeField]
    private Sprite cloudStorageSheepIcon;
    [SerializeField]
    private Sprite cloudStorageGemIcon;
    [SerializeField]
    private Sprite cloudStorageDeviceIcon;
    [SerializeField]
    private Sprite cloudStorageSpinner;
    [SerializeField]
    private Material cloudStorageToggleMaterial;
    [SerializeField]
    private Material cloudStorageMaterial;

    /// <summary>
    /// Returned unchanged by CloudStorageExtendedConfig.
    /// </summary>
    [SerializeField]
    private PopupCloudStorageExtended.PopupCloudStorageExtendedConfig cloudStorageExtendedConifg;


    public static PopupSocialRequest.PopupSocialRequestConfig SocialRequestConfig()
    {
        return instance.socialRequestConfig;
    }

    public static PopupGoogleGiftOverview.GifOverviewConfig GoogleGiftConfig()
    {
        return instance.googleGiftConfig;
    }

    /// <summary>
    /// Returns the config object as stored. The field name is used exactly as it is declared.
    /// </summary>
    public static PopupCloudStorageExtended.PopupCloudStorageExtendedConfig CloudStorageExtendedConfig()
    {
        return instance.cloudStorageExtendedConifg;
    }

#region CloudStorage Popup

    public static Sprite CloseButtonGreen()
    {
        return instance.closeButtonGreen;
    }

    public static Sprite CloudStorageOn()
    {
        return instance.iconCloudStorageOn;
    }
    public static Sprite CloudStorageOff()
    {
        return instance.iconCloudStorageOff;
    }

    /// <summary>
    /// Serves both the standard and the extended cloud storage headline in Start, so it affects two
    /// of the six measurements.
    /// </summary>
    public static Sprite CloudStorageIcon()
    {
        return instance.cloudStorageIcon;
    }

    public static Material CloudStorageButtonMaterial()
    {
        return instance.cloudStorageButtonMaterial;
    }
    public static Material CloudStorageButtonTextMaterial()
    {
        return instance.cloudStorageButtonTextMaterial;
    }
    public static Material CloudStorageNotificationMaterial()
    {
        return instance.cloudStorageNotificationMaterial;
    }


    //MORE EXTENDEND CLOUD STORAGE OVERVIEW:
    public static Sprite CloudStorageDateIcon()
    {
        return instance.cloudStorageDateIcon;
    }
    public static Sprite CloudStorageTimeIcon()
    {
        return instance.cloudStorageTimeIcon;
    }
    public static Sprite CloudStorageSheepIcon()
    {
        return instance.cloudStorageSheepIcon;
    }
    public static Sprite CloudStorageGemIcon()
    {
        return instance.cloudStorageGemIcon;
    }
    public static Sprite CloudStorageDeviceIcon()
    {
        return instance.cloudStorageDeviceIcon;
    }
    public static Sprite CloudStorageSpinner()
    {
        return instance.cloudStorageSpinner;
    }
    public static Material CloudStorageToggleMaterial()
    {
        return instance.cloudStorageToggleMaterial;
    }
    public static Material CloudStorageMaterial()
    {
        return instance.cloudStorageMaterial;
    }
    #endregion

    public static Sprite CloudSaveBackgroundBack()
    {
        return instance.cloudSaveBackgroundBack;
    }
    public static Sprite CloudSaveBackgroundFront()
    {
        return instance.cloudSaveBackgroundFront;
    }


#region GemShopExtension

    public static Sprite RemoveAdsButton()
    {
        return instance.removeAdsButton;
    }

    public static Sprite RemovedAdsButton()
    {
        return instance.removedAdsButton;
    }

    public static Sprite RestoreTransactionsButton()
    {
        return instance.restoreTransactionsButton;
    }

    public static Material ShopExtensionMaterial()
    {
        return instance.shopExtensionMaterial;
    }

    public static Sprite ShopPriceTag()
    {
        return instance.shopPriceTag;
    }

    public static Sprite ShopPriceTagBackground()
    {
        return instance.shopPriceTagBackground;
    }


    public static Material ShopPriceTagMaterial()
    {
        return instance.shopPriceTagMaterial;
    }

    public static Material ShopPriceMaterial()
    {
        return instance.shopPriceMaterial;
    }

    public static Material ShopPriceNumberMaterial()
    {
        return instance.shopPriceNumberMaterial;
    }

    /// <summary>
    /// A CCFont reference returned as assigned, with no fallback when it is empty.
    /// </summary>
    public static CCFont NumberFontBig()
    {
        return instance.numberFontBig;
    }

    public static CCFont NumberFontSmall()
	{
		return instance.numberFontSmall;
	}


#endregion

    
    public static Material DailyRewardOutlineMaterialInner()
    {
        return instance.dailyRewardOutlineMaterialInner;
    }

    public static Material DailyRewardOutlineMaterialOuter()
    {
        return instance.dailyRewardOutlineMaterialOuter;
    }

    public static Material DailyRewardHighlightedMaterial()
    {
        return instance.dailyRewardHighlightedMaterial;
    }

    public static Material DailyRewardLaterMaterial()
    {
        return instance.dailyRewardLaterMaterial;
    }

	public static Sprite DailyRewardDoubleIcon()
	{
		return instance.doubleRewardIcon;
	}

	public static Sprite DailyRewardDoubleButton()
	{
		return instance.doubleRewardButton;
	}

	public static Sprite DailyRewardDoubleSpinner()
	{
		return instance.doubleRewardSpinner;
	}

    public static Sprite RewardGem()
    {
        return instance.rewardGem;
    }

    public static Sprite Checkmark()
    {
        return instance.checkmark;
    }

    public static Material TextShadowSmall()
    {
        return instance.textShadowSmall;
    }

    public static Material PrivacyPolicyTextMaterial()
    {
        return instance.privacyPolicyTextMaterial;
    }

    public static Sprite PrivacyPolicyButtonBack()
    {
        return instance.privacyPolicyButtonBack;
    }

    public static Sprite PrivacyPolicyButtonFront()
    {
        return instance.privacyPolicyButtonFront;
    }

    public static Material PressToContinueTextMaterial()
    {
        return instance.pressToContinueTextMaterial;
    }

    public static Material TutorialAnimationMaterial()
    {
        return instance.tutorialAnimationMaterial;
    }

    public static Material TutorialAnimationTextMaterial()
    {
        return instance.tutorialAnimationTextMaterial;
    }

    /// <summary>
    /// The headline size accessors return the serialized Vector2 by value. Start reads these sizes
    /// but never changes them; it changes only headlineScale.
    /// </summary>
    public static Vector2 SettingsHeadlineSize()
    {
        return instance.settingsHeadlineSize;
    }

    public static Vector2 NotificationsHeadlineSize()
    {
        return instance.notificationsHeadlineSize;
    }

    public static Vector2 CloudStorageHeadlineSize()
    {
        return instance.cloudStorageHeadlineSize;
    }

    public static Vector2 CloudStorageExtendedHeadlineSize()
    {
        return instance.cloudStorageExtendedHeadlineSize;
    }

    public static Vector2 StatisticsHeadlineSize()
    {
        return instance.statisticsHeadlineSize;
    }

    public static Vector2 InfoHeadlineSize()
    {
        return instance.infoHeadlineSize;
    }

    /// <summary>
    /// The value returned depends on timing. Before Start runs it is the serialized value;
    /// afterwards it is the smallest of that value and every measured headline scale.
    /// </summary>
    public static float HeadlineScale()
    {
        return instance.headlineScale;
    }

    /// <summary>
    /// Unity calls Start once, before this component's first Update, and only if the component is
    /// enabled. Each headline entry is rendered on one scratch text object, measured, shrunk to fit
    /// if needed, and the smallest resulting scale is kept in headlineScale. Because Mathf.Min can
    /// only lower the value, headlineScale never ends above its starting serialized value.
    /// </summary>
    private void Start()
    {
        // ratio is added to a headline's height to give the icon's longer side, and a quarter of
        // it pads the fit height. For example, height 0.15 gives an icon side of 0.25 and a fit
        // height of 0.175.
        float ratio = 0.1f;
        // Extra horizontal slack in the overflow test below, added to the text width and the icon
        // width before they are compared with the headline width.
        float border = 0.05f;
        // A new list on every call, holding six entries in the order added. The loop measures them
        // in that order.
        mHeadlines = new List<HeadlineStruct>();
        mHeadlines.Add(new HeadlineStruct(settingsHeadline, settingsHeadlineSize, iconSettingsGear));
        mHeadlines.Add(new HeadlineStruct(notificationsHeadline, notificationsHeadlineSize, notificationsIcon));
        mHeadlines.Add(new HeadlineStruct(cloudStorageHeadline, cloudStorageHeadlineSize, cloudStorageIcon));
        // Reuses the cloud storage key and icon with the extended width, so the same title is
        // measured once for each popup width it appears in.
        mHeadlines.Add(new HeadlineStruct(cloudStorageHeadline, cloudStorageExtendedHeadlineSize, cloudStorageIcon));
        mHeadlines.Add(new HeadlineStruct(infoHeadline, infoHeadlineSize, infoIcon));
        mHeadlines.Add(new HeadlineStruct(statisticsHeadline, statisticsHeadlineSize, statisticsIcon));
        // One scratch object parented to this component, so the localScale set below is relative
        // to it. It is reused for every headline and destroyed after the loop.
        GameObject obj = new GameObject("Title");
        obj.transform.parent = this.transform;
        // A single CCText component serves all six measurements. Its state carries over between
        // passes unless it is reset.
        CCText ccText = obj.AddComponent<CCText>();
        for (int i = 0; i < mHeadlines.Count; i++)
        {
            // Reset to a wide box on each pass because the previous pass narrowed Width to fit its
            // own title. Without this, the next title would be laid out in the old width.
            ccText.Width = 20.0f;
            ccText.WordWrap = false;
            string title = mHeadlines[i].title;
            Vector2 size = mHeadlines[i].size;
            Sprite icon = mHeadlines[i].icon;
            // Scales the icon so its longer side equals size.y + ratio while keeping its
            // proportions. Example: bounds 2 by 1 with size.y 0.15 gives a factor of 0.25 / 2 =
            // 0.125 and iconSize (0.25, 0.125). A null icon throws here.
            Vector2 iconSize = icon.bounds.size * ((size.y + ratio) / Mathf.Max(icon.bounds.size.x, icon.bounds.size.y));
            // The translated text is measured, not the key, so the result depends on the language
            // active when Start runs.
            ccText.Text = galrerel.Language.Get(title);
            // The material and the font both come from the same PopupProvider material, so the
            // measured glyphs match that material's font.
            ccText.GetComponent<Renderer>().material = GlobalGameObjects.PopupProvider.materialChallengeTitle;
            ccText.Font = BitmapManager.GetFont(GlobalGameObjects.PopupProvider.materialChallengeTitle);
            ccText.LineHeight = 1.0f;
            // Bounds are refreshed after the text and font change, so mesh.bounds below describes
            // this title and not the previous one.
            ccText.mesh.RecalculateBounds();
            // The box becomes the text's mesh width plus 0.25 mesh units.
            ccText.Width = (ccText.mesh.bounds.size.x + 0.25f);
            // Starting scale 0.22, the same value passed as the last argument to
            // Popup.FitTextBoxInSpace.
            ccText.gameObject.transform.localScale = Vector3.one * 0.22f;
            // Compares the text width in parent space plus icon width plus border against the
            // headline width. For settings (width 1.6875) with a 0.25-wide icon, a mesh 5 wide
            // gives 1.1 + 0.25 + 0.05 = 1.4, so no fit is needed. A mesh 7 wide gives 1.84, which
            // triggers a fit with width 1.6875 - 0.3125 = 1.375 and height 0.175.
            if (ccText.mesh.bounds.size.x * ccText.gameObject.transform.localScale.x + iconSize.x + border > size.x)
                Popup.FitTextBoxInSpace(ccText, size.x - 1.25f * iconSize.x, size.y + 0.25f * ratio, 0.22f);
            // Keeps the smallest scale seen. A pass with no fit leaves the text at 0.22, so the
            // default 0.19 stays unchanged, while a serialized value above 0.22 is lowered to 0.22
            // on the first pass.
            headlineScale = Mathf.Min(headlineScale, ccText.transform.localScale.x);
		}

        // Unity defers Destroy until the end of the frame. Only headlineScale and mHeadlines
        // remain after this method.
        Destroy(obj);
    }
}
