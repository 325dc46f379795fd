using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The game's settings and the device-wide values the scripts share.
///
/// The player's choices (cloud saves, analytics and notification consent, volumes, the removed
/// ads, the enabled shop) are kept in "cns2_Config.xml" beside the save games in
/// Application.persistentDataPath. That file belongs to this device: the cloud snapshot leaves
/// it out. It is read on the first access to any setting and written whenever a setting changes
/// and when the app is paused or quit. IsFirstStart is true for the whole session in which no
/// such file existed yet.
///
/// The component (reached as GlobalGameObjects.Config) carries the backend tuning values
/// (configData) and notices the application quitting.
/// </summary>
public class Config : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Longest press, in seconds, that still counts as a tap.
	/// </summary>
	public const float TapDuration = 0.3f;

	/// <summary>
	/// Seconds a press must be held in place to count as a long press.
	/// </summary>
	public const float LongPressDuration = 0.5f;

	/// <summary>
	/// Deflection from which an analog trigger or axis counts as pressed.
	/// </summary>
	public const float AxisPressedRatio = 0.5f;

	private const string CONFIG_FILE_NAME = "Config";
	private const string ROOT_NODE = "settings";
	private const string CONFIG_NODE = "Config";

	// Height of an ad banner in density independent pixels; phones up to 400 dp high get the
	// short banner, tablets above 720 dp the tall one.
	private const float BANNER_HEIGHT_SHORT_DP = 32f;
	private const float BANNER_HEIGHT_DP = 50f;
	private const float BANNER_HEIGHT_TALL_DP = 90f;
	private const float DEFAULT_DPI = 160f;

	// Distance of HUD elements from the screen edges; on a TV the overscan border is added.
	private const float EDGE_PADDING_DP = 10f;
	private const float TV_OVERSCAN_RATIO = 0.05f;

	#endregion

	#region Component

	/// <summary>
	/// Backend tuning values (ad and dialog intervals, weights) handed to the framework managers
	/// after loading.
	/// </summary>
	public ConfigData configData = new ConfigData();

	/// <summary>
	/// Set when the application quits, so components destroyed during shutdown can skip work that
	/// needs a running scene.
	/// </summary>
	public static bool applicationHasQuit = false;

	void Awake()
	{
		EnsureLoaded();
		ApplyVolumes();
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			Save();
		}
	}

	void OnApplicationQuit()
	{
		applicationHasQuit = true;
		Save();
	}

	#endregion

	#region Persisted settings

	private static bool sLoaded = false;
	private static bool sIsFirstStart = false;

	private static bool sAllowCloudStorage = false;
	private static bool sCloudStoragePopupShown = false;
	private static bool sAllowGoogleAnalytics = false;
	private static bool sAllowNotifications = true;
	private static bool sHasAds = true;
	private static bool sShowShop = false;
	private static float sMusicVolume = 1f;
	private static float sSoundVolume = 1f;
	private static long sLastUniqueId = 0;

	/// <summary>
	/// True during the session in which the game runs for the first time on this device.
	/// </summary>
	public static bool IsFirstStart
	{
		get { EnsureLoaded(); return sIsFirstStart; }
	}

	/// <summary>
	/// The player's consent to cloud saves; off until the player agrees in the cloud popup.
	/// </summary>
	public static bool AllowCloudStorage
	{
		get { EnsureLoaded(); return sAllowCloudStorage; }
		set { EnsureLoaded(); if (sAllowCloudStorage != value) { sAllowCloudStorage = value; Save(); } }
	}

	/// <summary>
	/// Whether the first cloud save popup was confirmed.
	/// </summary>
	public static bool CloudStoragePopupShown
	{
		get { EnsureLoaded(); return sCloudStoragePopupShown; }
		set { EnsureLoaded(); if (sCloudStoragePopupShown != value) { sCloudStoragePopupShown = value; Save(); } }
	}

	/// <summary>
	/// The player's consent to analytics, asked on the first start. Nothing is sent before the
	/// player agrees.
	/// </summary>
	public static bool AllowGoogleAnalytics
	{
		get { EnsureLoaded(); return sAllowGoogleAnalytics; }
		set { EnsureLoaded(); if (sAllowGoogleAnalytics != value) { sAllowGoogleAnalytics = value; Save(); } }
	}

	/// <summary>
	/// Whether local notifications (daily reward, quests) are scheduled when the app goes to the
	/// background.
	/// </summary>
	public static bool AllowNotifications
	{
		get { EnsureLoaded(); return sAllowNotifications; }
		set { EnsureLoaded(); if (sAllowNotifications != value) { sAllowNotifications = value; Save(); } }
	}

	/// <summary>
	/// Set once the tutorial has brought the shop on screen.
	/// </summary>
	public static bool ShowShop
	{
		get { EnsureLoaded(); return sShowShop; }
		set { EnsureLoaded(); if (sShowShop != value) { sShowShop = value; Save(); } }
	}

	/// <summary>
	/// Music volume from 0 to 1; applied to the music playlists at once.
	/// </summary>
	public static float musicVolume
	{
		get { EnsureLoaded(); return sMusicVolume; }
		set
		{
			EnsureLoaded();
			float volume = Mathf.Clamp01(value);
			if (!Mathf.Approximately(sMusicVolume, volume))
			{
				sMusicVolume = volume;
				Save();
			}
			ApplyVolumes();
		}
	}

	/// <summary>
	/// Sound effect volume from 0 to 1; applied to all sound groups at once.
	/// </summary>
	public static float soundVolume
	{
		get { EnsureLoaded(); return sSoundVolume; }
		set
		{
			EnsureLoaded();
			float volume = Mathf.Clamp01(value);
			if (!Mathf.Approximately(sSoundVolume, volume))
			{
				sSoundVolume = volume;
				Save();
			}
			ApplyVolumes();
		}
	}

	/// <summary>
	/// A new id on every read, for save objects created at run time. The ids grow with the clock
	/// and never repeat, also across sessions, because the last one handed out is kept.
	/// </summary>
	public static long uniqueId
	{
		get
		{
			EnsureLoaded();
			long candidate = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
			sLastUniqueId = Math.Max(sLastUniqueId + 1, candidate);
			return sLastUniqueId;
		}
	}

	private static void ApplyVolumes()
	{
		MasterAudio.PlaylistMasterVolume = sMusicVolume;
		MasterAudio.MasterVolumeLevel = sSoundVolume;
	}

	private static string GetConfigFilePath()
	{
		return Application.persistentDataPath + SaveGameManager.GetCompleteFileName(CONFIG_FILE_NAME);
	}

	private static void EnsureLoaded()
	{
		if (sLoaded)
		{
			return;
		}
		sLoaded = true;

		string path = GetConfigFilePath();
		if (!File.Exists(path))
		{
			sIsFirstStart = true;
			return;
		}

		sIsFirstStart = false;
		try
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			using (XmlReader reader = XmlReader.Create(path))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name != ROOT_NODE && reader.Name != CONFIG_NODE)
					{
						string name = reader.Name;
						values[name] = reader.ReadElementContentAsString();
					}
				}
			}

			ReadValue(values, "AllowCloudStorage", ref sAllowCloudStorage);
			ReadValue(values, "CloudStoragePopupShown", ref sCloudStoragePopupShown);
			ReadValue(values, "AllowGoogleAnalytics", ref sAllowGoogleAnalytics);
			ReadValue(values, "AllowNotifications", ref sAllowNotifications);
			ReadValue(values, "HasAds", ref sHasAds);
			ReadValue(values, "ShowShop", ref sShowShop);
			ReadValue(values, "MusicVolume", ref sMusicVolume);
			ReadValue(values, "SoundVolume", ref sSoundVolume);
			ReadValue(values, "LastUniqueId", ref sLastUniqueId);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Config: could not read " + path + "\n" + e.Message);
		}
	}

	private static void ReadValue<T>(Dictionary<string, string> values, string name, ref T target)
	{
		string text;
		if (values.TryGetValue(name, out text) && !string.IsNullOrEmpty(text))
		{
			try
			{
				target = (T)SaveGameValueSerializer.FromSaveGameValue(text, typeof(T));
			}
			catch (Exception e)
			{
				Debug.LogWarning("Config: bad value for " + name + ": " + text + "\n" + e.Message);
			}
		}
	}

	/// <summary>
	/// Writes all settings; through a temporary file, so a crash never leaves half a file.
	/// </summary>
	private static void Save()
	{
		EnsureLoaded();

		XMLBuilder xb = new XMLBuilder();
		using (new XMLBuilderNode(xb, ROOT_NODE))
		{
			using (new XMLBuilderNode(xb, CONFIG_NODE))
			{
				XMLBuilderValue.Write(xb, "AllowCloudStorage", sAllowCloudStorage.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "CloudStoragePopupShown", sCloudStoragePopupShown.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "AllowGoogleAnalytics", sAllowGoogleAnalytics.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "AllowNotifications", sAllowNotifications.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "HasAds", sHasAds.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "ShowShop", sShowShop.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "MusicVolume", sMusicVolume.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "SoundVolume", sSoundVolume.ToSaveGameValue());
				XMLBuilderValue.Write(xb, "LastUniqueId", sLastUniqueId.ToSaveGameValue());
			}
		}

		string path = GetConfigFilePath();
		try
		{
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
			{
				Directory.CreateDirectory(directory);
			}
			string tempPath = path.Replace(".xml", "_tmp.xml");
			File.WriteAllText(tempPath, xb.stringBuilder.ToString());
			File.Delete(path);
			File.Move(tempPath, path);
		}
		catch (Exception e)
		{
			Debug.LogError("Config: could not write " + path + "\n" + e.Message);
		}
	}

	#endregion

	#region Ads

	public static event Action OnAdsEnabled;
	public static event Action OnAdsDisabled;

	// Set by the cheat toggle for this session only; the purchase state stays as bought.
	private static bool sAdsToggledByCheat = false;
	private static bool sCheatHasAds = true;

	/// <summary>
	/// True while ads are shown, i.e. until the remove-ads purchase succeeded.
	/// </summary>
	public static bool HasAds
	{
		get
		{
			EnsureLoaded();
			return sAdsToggledByCheat ? sCheatHasAds : sHasAds;
		}
	}

	/// <summary>
	/// Called when the remove-ads purchase went through: the ads go away for good.
	/// </summary>
	public static void OnRemoveAdsSucceeded()
	{
		EnsureLoaded();
		bool hadAds = HasAds;
		sHasAds = false;
		sAdsToggledByCheat = false;
		Save();

		if (hadAds && OnAdsDisabled != null)
		{
			OnAdsDisabled();
		}
	}

	/// <summary>
	/// Cheat: shows or hides the ads for this session, to check both layouts. The purchase state
	/// is not changed.
	/// </summary>
	public static void ToggleAds()
	{
		bool hasAds = !HasAds;
		sAdsToggledByCheat = true;
		sCheatHasAds = hasAds;

		if (hasAds)
		{
			if (OnAdsEnabled != null)
			{
				OnAdsEnabled();
			}
		}
		else if (OnAdsDisabled != null)
		{
			OnAdsDisabled();
		}
	}

	/// <summary>
	/// True while the ad banner is on screen: ads are enabled and the game is being played (the
	/// banner is hidden in the main menu and during the camera moves to and from it).
	/// </summary>
	public static bool GetAdVisibility()
	{
		if (!HasAds)
		{
			return false;
		}

		StateHandler stateHandler = GlobalGameObjects.StateHandler;
		if (stateHandler == null)
		{
			return false;
		}

		StateHandler.State state = stateHandler.GetState();
		return state == StateHandler.State.Game || state == StateHandler.State.Pause || state == StateHandler.State.EnvironmentChange;
	}

	/// <summary>
	/// Height of the ad banner at the top of the screen, in pixels. With ignoreVisibility the
	/// banner's height is returned whenever ads are enabled, for layouts that keep its space free
	/// even while it is hidden; otherwise it is 0 while the banner is not shown.
	/// </summary>
	public static float GetAdHeight(bool ignoreVisibility = false)
	{
		if (!HasAds || (!ignoreVisibility && !GetAdVisibility()))
		{
			return 0f;
		}

		float dpi = Screen.dpi > 0f ? Screen.dpi : DEFAULT_DPI;
		float pixelsPerDp = dpi / DEFAULT_DPI;
		float screenHeightDp = Screen.height / pixelsPerDp;

		float bannerDp = BANNER_HEIGHT_DP;
		if (screenHeightDp <= 400f)
		{
			bannerDp = BANNER_HEIGHT_SHORT_DP;
		}
		else if (screenHeightDp > 720f)
		{
			bannerDp = BANNER_HEIGHT_TALL_DP;
		}

		return Mathf.Min(bannerDp * pixelsPerDp, Screen.height);
	}

	/// <summary>
	/// Share of the screen height below the ad banner, from 0 to 1 (1 without a banner).
	/// </summary>
	public static float GetAvailableScreenHeight(bool ignoreVisibility = false)
	{
		if (Screen.height <= 0)
		{
			return 1f;
		}
		return (Screen.height - GetAdHeight(ignoreVisibility)) / (float)Screen.height;
	}

	#endregion

	#region Layout

	public static event Action OnLayoutChanged;

	private static bool sTvLayout = false;

	/// <summary>
	/// The TV layout shows a wider view and keeps HUD elements away from the overscan border.
	/// </summary>
	public static bool IsTvLayout()
	{
		return sTvLayout;
	}

	public static void UseTvLayout(bool useTvLayout)
	{
		if (sTvLayout == useTvLayout)
		{
			return;
		}

		sTvLayout = useTvLayout;
		if (OnLayoutChanged != null)
		{
			OnLayoutChanged();
		}
	}

	/// <summary>
	/// Distance from the screen edges for HUD elements, in world units at depth z seen through
	/// the UI camera: a fixed number of density independent pixels, plus the overscan border in
	/// the TV layout.
	/// </summary>
	public static float GetPaddingForZPosition(float z)
	{
		float dpi = Screen.dpi > 0f ? Screen.dpi : DEFAULT_DPI;
		float paddingPixels = EDGE_PADDING_DP * dpi / DEFAULT_DPI;
		if (sTvLayout)
		{
			paddingPixels += Screen.height * TV_OVERSCAN_RATIO;
		}

		Camera uiCamera = GlobalGameObjects.UICamera;
		if (uiCamera == null || Screen.height <= 0)
		{
			return 0f;
		}

		float depth = z - uiCamera.transform.position.z;
		Vector3 origin = uiCamera.ScreenToWorldPoint(new Vector3(0f, 0f, depth));
		Vector3 offset = uiCamera.ScreenToWorldPoint(new Vector3(paddingPixels, 0f, depth));
		return Mathf.Abs(offset.x - origin.x);
	}

	#endregion

	#region Pause and cheats

	// Owners that currently hold the game paused through PauseGame.
	private static HashSet<int> sPauseOwners = new HashSet<int>();

	/// <summary>
	/// Stops (pause true) or restarts game time on behalf of an owner id, e.g. while the news page
	/// covers the game. Each owner pauses at most once, and only its own pause is undone.
	/// </summary>
	public static void PauseGame(bool pause, int owner)
	{
		if (pause)
		{
			if (sPauseOwners.Add(owner))
			{
				TimeScaleHandler.RequestStop();
			}
		}
		else if (sPauseOwners.Remove(owner))
		{
			TimeScaleHandler.RequestStart();
		}
	}

	private static bool sCheatsEnabled = false;

	public static bool CheatsEnabled()
	{
		return sCheatsEnabled;
	}

	public static void EnableCheats(bool enable)
	{
		sCheatsEnabled = enable;
	}

	#endregion
}
