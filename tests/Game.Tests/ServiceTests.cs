using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using galrerel;
using UnityEngine;
using Xunit;

/// <summary>
/// Cloud save, store purchases, daily reward and notifications, in the whole game
/// started from the first scene (Boot) against the Java side's stand-ins.
/// </summary>
public class ServiceTests : GameTest
{
	private static readonly string SNAPSHOT = (string)typeof(global::CloudStorageManager).GetField("SNAPSHOT_NAME", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	public ServiceTests()
	{
		// The settings are read once per process from the data folder; each test has its own.
		ResetConfig();
		AndroidSide.BillingManager.CompletePurchases = false;
		typeof(Config).GetField("sHasAds", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		// a new process: no handlers of an earlier test's scene on the settings' events
		foreach (string e in new[] { "OnAdsEnabled", "OnAdsDisabled", "OnLayoutChanged" })
			typeof(Config).GetField(e, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public override void Dispose()
	{
		AndroidSide.BillingManager.CompletePurchases = false;
		base.Dispose();
	}

	// ---- cloud consent ----

	[Fact]
	public void FirstStartAsksForCloudSavesAndOkRecordsTheChoice()
	{
		Boot.Start();
		Assert.True(Boot.RunUntil(() => Popup<PopupGoogleAnalytics>() != null, 30f));
		Tap("ButtonNo");
		Assert.True(Boot.RunUntil(() => Popup<PopupCloudStorage>() != null, 10f));
		Tap("Toggle");
		Assert.False(Config.AllowCloudStorage);
		Tap("Toggle");
		Assert.True(Config.AllowCloudStorage);
		Assert.False(Config.CloudStoragePopupShown);
		Tap("ok");
		StandIn.Run(3f);
		Assert.True(Config.CloudStoragePopupShown);
		Assert.True(Popup<PopupCloudStorage>() == null);
		// consent given: the sync opened the cloud save (a first start uploads nothing yet)
		Assert.True(File.Exists(CloudFile(".meta")));
		AssertNoExceptions();
	}

	// ---- cloud sync ----

	[Fact]
	public void SyncUploadsTheSaveWithItsHeaderAndTheSavedGamesPopupShowsBothBoxes()
	{
		ReturningPlayer();
		Boot.Start();
		Assert.True(Boot.RunUntil(() => CloudHeader() != null, 30f));
		string[] header = CloudHeader();
		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		int sheep = GlobalGameObjects.FlockManager.GetSheepCount();
		Assert.Equal(7, header.Length);
		Assert.Equal("2", header[0]);
		Assert.InRange(new DateTime(long.Parse(header[1])), DateTime.Now.AddMinutes(-5), DateTime.Now);
		Assert.Equal(sheep.ToString(), header[3]);
		Assert.Equal(gems.ToString(), header[4]);
		Assert.Equal(galrerel.Framework.GetUniqueInstallationID(), header[6]);

		GlobalGameObjects.CloudStorageManager.OpenPopup(true);   // the settings' "saved games"
		Assert.True(Boot.RunUntil(() => Texts("GemText").Length == 2 && Texts("GemText").All(t => t != string.Empty), 10f));
		Assert.Equal(new[] { gems.ToString(), gems.ToString() }, Texts("GemText"));
		Assert.Equal(new[] { sheep.ToString(), sheep.ToString() }, Texts("SheepText"));
		AssertNoExceptions();
	}

	// ---- download ----

	[Fact]
	public void DownloadReplacesTheLocalSaveAndReloadsTheGame()
	{
		ReturningPlayer();
		Boot.Start();
		Assert.True(Boot.RunUntil(() => CloudHeader() != null, 30f));
		int cloudGems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, 25, false);
		GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kTriggeredByUser, true);
		DownloadFromTheCloud();
		Assert.Equal(cloudGems, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
		AssertNoExceptions();
	}

	[Fact]
	public void RemovingAdsAfterTheCloudReloadStillThanksThePlayer()
	{
		ReturningPlayer();
		Boot.Start();
		Assert.True(Boot.RunUntil(() => CloudHeader() != null, 30f));
		DownloadFromTheCloud();
		GlobalGameObjects.InAppPurchaseManager.items = RemoveAdsProduct();
		AndroidSide.BillingManager.CompletePurchases = true;   // this test pays
		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);
		Assert.True(Boot.RunUntil(() => Texts().Contains(Language.Get("T_INAPP_THANKS")), 10f));
		Assert.False(Config.HasAds);
		AssertNoExceptions();
	}

	// ---- conflict ----

	[Fact]
	public void SnapshotOfAnotherInstallationRaisesTheConflictAndLocalWins()
	{
		ReturningPlayer();
		AndroidSide.CloudStorageManager.StoreFromOtherDevice(SNAPSHOT, Snapshot("2#" + DateTime.Now.AddDays(-1).Ticks + "#3600#7#99#OtherPhone#other-installation"));
		Boot.Start();
		Assert.True(Boot.RunUntil(() => Popup<PopupCloudStorageExtended>() != null, 10f));
		Assert.Equal(CloudStorageManager.ConflictType.Local, Popup<PopupCloudStorageExtended>().GetConflictType());
		Assert.Equal(new[] { "99" }, Texts("GemText").Where(t => t == "99").ToArray());
		int loadingScenes = 0;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "LoadingScene") loadingScenes++; };

		StandIn.Run(1f);
		Boot.Tap(Boot.ScreenPoint(BoxButton(Language.Get("T_CLOUD_UPLOAD"))));
		Assert.True(Boot.RunUntil(() => CloudHeader() != null && CloudHeader()[6] == galrerel.Framework.GetUniqueInstallationID(), 10f));
		Assert.Equal(GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem].ToString(), CloudHeader()[4]);
		Assert.Equal(0, loadingScenes);   // the local game stays
		AssertNoExceptions();
	}

	// ---- snapshot format and conflict rule ----

	[Fact]
	public void ACloudSaveWithAShortHeaderIsNeitherShownNorDownloaded()
	{
		ReturningPlayer();
		AndroidSide.CloudStorageManager.StoreFromOtherDevice(SNAPSHOT, Snapshot("2#" + DateTime.Now.Ticks + "#3600#7#99"));
		Boot.Start();
		StandIn.Run(2f);
		int loadingScenes = 0;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "LoadingScene") loadingScenes++; };
		GlobalGameObjects.CloudStorageManager.OpenPopup(true);
		StandIn.Run(3f);
		Assert.Equal(new[] { GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem].ToString(), string.Empty }, Texts("GemText"));
		Assert.Equal(CloudStorageManager.ConflictType.None, Popup<PopupCloudStorageExtended>().GetConflictType());
		Boot.Tap(Boot.ScreenPoint(BoxButton(Language.Get("T_CLOUD_DOWNLOAD"))));
		StandIn.Run(5f);
		Assert.Equal(0, loadingScenes);
		// the header is read by index: a short one throws, so nothing of the snapshot is taken
		Assert.All(Log.Where(l => l.Key == LogType.Exception), l => Assert.Contains("IndexOutOfRangeException", l.Value));
	}

	[Fact]
	public void ACloudSaveOfThisOrOfAnUnknownInstallationIsOverwrittenWithoutConflict()
	{
		foreach (string installation in new[] { null, string.Empty })
		{
			Directory.Delete(DataDir, true);   // a new device each time
			Directory.CreateDirectory(DataDir);
			ResetConfig();
			ReturningPlayer();
			string id = installation ?? galrerel.Framework.GetUniqueInstallationID();
			AndroidSide.CloudStorageManager.StoreFromOtherDevice(SNAPSHOT, Snapshot("2#" + DateTime.Now.AddDays(-1).Ticks + "#3600#7#99#OtherPhone#" + id));
			Boot.Start();
			Assert.True(Boot.RunUntil(() => CloudHeader() != null && CloudHeader()[4] != "99", 10f));
			Assert.Null(Popup<PopupCloudStorageExtended>());
			Assert.Equal(galrerel.Framework.GetUniqueInstallationID(), CloudHeader()[6]);
			AssertNoExceptions();
			StandIn.Reset();
			Log.Clear();   // what the old scene's objects log as they go
		}
	}

	// ---- store ----

	[Fact]
	public void StoreAnswersUnpaidSoRemovingAdsAndRestoringGiveNothing()
	{
		Boot.Start();
		GlobalGameObjects.InAppPurchaseManager.items = RemoveAdsProduct();
		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		Tap("RestoreTransactionsButton");   // the main menu's button: nothing was bought, nothing comes back
		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);   // the gem shop's remove-ads button
		StandIn.Run(2f);
		Assert.True(Config.HasAds);
		Assert.Equal(gems, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
		Assert.Contains(Language.Get("T_INAPP_FAILED"), Texts());
		Assert.DoesNotContain(Language.Get("T_INAPP_PURCHASES_FINISHED"), Texts());
		AssertNoExceptions();
	}

	[Fact]
	public void PaidRemoveAdsTurnsAdsOffAndHidesRestoreAndAnUnknownProductFails()
	{
		Boot.Start();
		GlobalGameObjects.InAppPurchaseManager.items = RemoveAdsProduct();
		Assert.NotNull(Find("RestoreTransactionsButton"));
		AndroidSide.BillingManager.CompletePurchases = true;   // this test pays
		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);
		Assert.True(Boot.RunUntil(() => Texts().Contains(Language.Get("T_INAPP_THANKS")), 10f), string.Join(",", Texts()));
		Assert.False(Config.HasAds);
		Assert.Null(Find("RestoreTransactionsButton"));

		GlobalGameObjects.InAppPurchaseManager.items = new InAppPurchaseData[0];   // a product the game does not know
		GlobalGameObjects.InAppPurchaseManager.RequestPurchase(InAppPurchaseData.Identifier.kRemoveAds);
		Assert.True(Boot.RunUntil(() => Texts().Contains(Language.Get("T_INAPP_FAILED")), 10f));
		AssertNoExceptions();
	}

	// ---- daily reward ----

	[Fact]
	public void DailyRewardGivesItsGemsOnConsecutiveDaysAndCountsTheStreak()
	{
		ReturningPlayer();
		Boot.Start();
		DailyRewardManager daily = GlobalGameObjects.DailyRewardManager;
		int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
		Boot.TapToGame();   // Play opens today's reward, its button takes it
		StandIn.Run(3f);
		Assert.Equal(1, daily.consecutiveDays);
		Assert.Equal(gems + daily.gemsPerDay[0], GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);

		daily.lastRewardTime = DateTime.Now.AddDays(-1);   // as saved: the last reward was taken yesterday
		StandIn.Pause(true);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.Pause(false);   // back the next day
		Assert.True(Boot.RunUntil(() => Popup<PopupDailyReward>() != null, 10f));
		Tap("ButtonYes");
		StandIn.Run(3f);
		Assert.Equal(2, daily.consecutiveDays);
		Assert.Equal(gems + daily.gemsPerDay[0] + daily.gemsPerDay[1], GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
		AssertNoExceptions();
	}

	// ---- notifications ----

	[Fact]
	public void BackgroundSchedulesTheDailyRewardNotificationAndComingBackClearsIt()
	{
		Boot.Start();
		StandIn.Pause(true);
		StandIn.Step(StandIn.DefaultFrame);
		Assert.NotEmpty(AndroidSide.Framework.ScheduledNotifications);
		Assert.All(AndroidSide.Framework.ScheduledNotifications, n => Assert.StartsWith(Language.Get("T_DAILY_REWARD") + " | ", n));
		StandIn.Pause(false);
		StandIn.Step(StandIn.DefaultFrame);
		Assert.Empty(AndroidSide.Framework.ScheduledNotifications);
		AssertNoExceptions();
	}

	// ---- helpers ----

	/// <summary>
	/// The settings are kept in statics, read once per process: they are read again from this
	/// test's data folder, as a new device, with the cloud choices of a new device.
	/// </summary>
	private static void ResetConfig()
	{
		FieldInfo loaded = typeof(Config).GetField("sLoaded", BindingFlags.NonPublic | BindingFlags.Static);
		loaded.SetValue(null, false);
		Config.AllowCloudStorage = false;
		Config.CloudStoragePopupShown = false;
		File.Delete(Application.persistentDataPath + SaveGameManager.GetCompleteFileName("Config"));
		loaded.SetValue(null, false);
	}

	/// <summary>A player who started the game before on this device and agreed to cloud saves.</summary>
	private static void ReturningPlayer()
	{
		Config.AllowCloudStorage = true;
		Config.CloudStoragePopupShown = true;
		typeof(Config).GetField("sLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	private static T Popup<T>() where T : Popup
	{
		return PopupQueue.GetCurrentPopup() as T;
	}

	private static void Tap(string name)
	{
		GameObject button = StandIn.AllGameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy && g.GetComponent<Collider>() != null);
		Assert.NotNull(button);
		StandIn.Run(1f);   // a popup takes taps once it has faded in
		Boot.Tap(Boot.ScreenPoint(button));
		StandIn.Run(0.5f);
	}

	/// <summary>The saved-games popup's download button, then the game reloads with the cloud save.</summary>
	private static void DownloadFromTheCloud()
	{
		int loadingScenes = 0;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "LoadingScene") loadingScenes++; };
		GlobalGameObjects.CloudStorageManager.OpenPopup(true);   // the settings' "saved games"
		Assert.True(Boot.RunUntil(() => BoxButton(Language.Get("T_CLOUD_DOWNLOAD")) != null && Texts("GemText").All(t => t != string.Empty), 10f));
		StandIn.Run(1f);
		Boot.Tap(Boot.ScreenPoint(BoxButton(Language.Get("T_CLOUD_DOWNLOAD"))));
		Assert.True(Boot.RunUntil(() => loadingScenes == 1 && Boot.State == StateHandler.State.Menu && GlobalGameObjects.SaveGameManager.FinishedLoading(), 60f));
	}

	private static InAppPurchaseData[] RemoveAdsProduct()
	{
		return new[] { new InAppPurchaseData { identifier = InAppPurchaseData.Identifier.kRemoveAds, productId = "remove_ads" } };
	}

	private static GameObject Find(string name)
	{
		return StandIn.AllGameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	/// <summary>All texts on the screen.</summary>
	private static string[] Texts()
	{
		return StandIn.AllGameObjects.Where(g => g.activeInHierarchy && g.GetComponent<CCText>() != null).Select(g => g.GetComponent<CCText>().Text).ToArray();
	}

	private static string[] Texts(string name)
	{
		return StandIn.AllGameObjects.Where(g => g.name == name && g.activeInHierarchy && g.GetComponent<CCText>() != null)
			.Select(g => g.GetComponent<CCText>().Text).ToArray();
	}

	/// <summary>The button of a snapshot box in the cloud popup, found by its label.</summary>
	private static GameObject BoxButton(string label)
	{
		return StandIn.AllGameObjects.FirstOrDefault(g => g.name == "Button" && g.activeInHierarchy && g.GetComponent<ButtonInputHandler>() != null
			&& g.GetComponentsInChildren<CCText>().Any(t => t.Text == label));
	}

	private string CloudFile(string extension)
	{
		return Path.Combine(DataDir, "AndroidSide", "cloud", SNAPSHOT + extension);
	}

	/// <summary>The header fields of the snapshot in the cloud, or null while it has none.</summary>
	private string[] CloudHeader()
	{
		if (!File.Exists(CloudFile(".snapshot"))) return null;
		byte[] data = File.ReadAllBytes(CloudFile(".snapshot"));
		if (data.Length <= 4) return null;
		return Encoding.UTF8.GetString(data, 4, BitConverter.ToInt32(data, 0)).Split('#');
	}

	/// <summary>Snapshot data as the game writes it: header length, header, then a packed save (here filler).</summary>
	private static byte[] Snapshot(string header)
	{
		byte[] text = Encoding.UTF8.GetBytes(header);
		return BitConverter.GetBytes(text.Length).Concat(text).Concat(new byte[16]).ToArray();
	}

	private void AssertNoExceptions()
	{
		Assert.Empty(Log.Where(l => l.Key == LogType.Exception || l.Key == LogType.Error).Select(l => l.Value));
	}
}
