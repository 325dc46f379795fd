/*
 * Keeps the game's save files in one cloud snapshot and settles differences between that snapshot
 * and the local save. Synchronize asks the cloud module for the snapshot list. OnReceivedSnapshots
 * opens the snapshot named SNAPSHOT_NAME or creates it, and OnSnapshotOpened builds a fresh local
 * snapshot, compares installation IDs and then uploads, reports success on first start, or shows a
 * conflict popup. Failure callbacks feed RetrySynchronize, which waits five real seconds per
 * attempt for up to MAX_SYNC_TRIES attempts. Snapshot bytes are a 4-byte length, a '#'-separated
 * description and the encrypted, compressed file bundle from CompressSavegame; DownloadSavegame
 * reverses this through UncompressSavegame and reloads the game, while a fading icon and text
 * driven by Update show sync progress.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using galrerel;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

/// <summary>
/// Besides the cloud callbacks, the class is a save-game authorizer: AllowSaveGame refuses saves
/// while a downloaded savegame is being reloaded. mIsOpeningSnapshot, mPendingSync and mOpenPopup
/// together decide what each open result leads to.
/// </summary>
public class CloudStorageManager : MonoBehaviour, ISaveGameAuthorizer, ISavegameSerializeable
{
    /// <summary>
    /// Written as the first '#'-separated field of every description built in CreateLocalSnapshot.
    /// </summary>
    private const int SNAPSHOT_VERSION = 2; // Update this value if cloud snapshot data is updated!
    /// <summary>
    /// RetrySynchronize starts at most this many delayed retries before it reports failure and
    /// stops the sync.
    /// </summary>
    private const int MAX_SYNC_TRIES = 5;
    private const int BLOCK_DESCRIPTION_BYTES = 4;
    private const int BLOCK_COUNT_BYTES = 4;
    /// <summary>
    /// Width of a BitConverter Int32 length prefix. All four block constants are 4, and the pack
    /// and unpack code mixes them with literal 4s, so changing one of them alone would break the
    /// byte layout.
    /// </summary>
    private const int BLOCK_SIZE_BYTES = 4;
    private const int BLOCK_NAME_BYTES = 4;
    /// <summary>
    /// OnReceivedSnapshots opens only a snapshot whose identifier equals this exact string, and
    /// CreateSnapshot uses it as the new snapshot's name.
    /// </summary>
    private const string SNAPSHOT_NAME = "cloudsandsheep2.sav";

    /// <summary>
    /// Built by CreateLocalSnapshot from the current game state; it holds the full bytes that an
    /// upload sends.
    /// </summary>
    private SnapshotDataLocal mLocalSnapshotData;
    /// <summary>
    /// Set whenever a snapshot is opened or reports a conflict. It is cleared to null after an
    /// upload or a conflict resolution, so both need a new open before they can run again.
    /// </summary>
    private SnapshotDataRemote mRemoteSnapshotData;

    /// <summary>
    /// Remote means the platform reported two diverging cloud versions (ConflictData); Local means
    /// local and cloud installation IDs differ; None means the plain cloud popup with no conflict.
    /// </summary>
    public enum ConflictType
    {
        Remote, Local, None
    }

    /// <summary>
    /// Indexes into the '#'-split description, so this order must match the order in which
    /// CreateLocalSnapshot joins the fields.
    /// </summary>
    public enum SavegameInfo
    {
        Version,
        Date,
        PlayTime,
        Sheep,
        Gems,
        DeviceName,
        InstallationID
    }

    #region public LocalSaveGameValues

    /// <summary>
    /// DateTime ticks of the last sync; CheckForAutosync starts a new sync once 24 hours have
    /// passed since this value.
    /// </summary>
    [LocalSaveGameValue]
    public long lastAutoSyncTime { get; set; }
    [LocalSaveGameValue]
    public long uniqueID { get; set; }

    #endregion

	/// <summary>
	/// One half of IsCloudStorageAvailable; Start sets it from the active player, and the login
	/// callbacks update it.
	/// </summary>
	private bool mLogin;
	/// <summary>
	/// While set, an opened snapshot refreshes or shows the plain popup instead of being treated as
	/// a sync.
	/// </summary>
	private bool mOpenPopup = false;
	/// <summary>
	/// Makes OnCloudStoragePopupClosed reopen the settings menu after a plain popup closes.
	/// </summary>
	private bool mReopenSettingsPopup = false;
	/// <summary>
	/// Set when a conflict popup replaced an open plain popup, so that closing the conflict popup
	/// brings the plain one back.
	/// </summary>
	private bool mReopenPopup = false;
	/// <summary>
	/// True from the first Synchronize call until StopSync; failure callbacks retry only while it
	/// is set.
	/// </summary>
	private bool mPendingSync = false;
	private int mSyncTries = 0;
	/// <summary>
	/// Stops a second Remote conflict popup from opening while one is pending; RequestSnapshots and
	/// conflict resolution clear it.
	/// </summary>
	private bool mHasUnresolvedConflict = false;
	/// <summary>
	/// Holds the waiting retry coroutine, or null when none is waiting; it keeps retries from
	/// stacking and lets StopSync cancel them.
	/// </summary>
	private IEnumerator mRetrySyncCoroutine;
	/// <summary>
	/// When set, the next snapshot list is deleted instead of opened.
	/// </summary>
	private bool mDeleteAll = false;
	/// <summary>
	/// Created in Start, so observers can be added only after Start has run.
	/// </summary>
	private List<ICloudStorageObserver> mObserver;
	/// <summary>
	/// True while an open or create request is outstanding. The open callbacks ignore results while
	/// it is false, for example after a pause or after the popup closed.
	/// </summary>
	private bool mIsOpeningSnapshot = false;
	// Cloud storage notification vars
	private GameObject cloudStorageDisplay;
	private SpriteRenderer cloudStorageRenderer;
	private CCText cloudStorageText;
	/// <summary>
	/// For final states, the seconds of visibility left; while Pending, the phase of the pulse.
	/// </summary>
	private float fadeTimer;
	/// <summary>
	/// Tells Update to apply currentState on its next frame.
	/// </summary>
	private bool stateChange;
	/// <summary>
	/// While set, the Pending notice fades in from zero before it starts pulsing.
	/// </summary>
	private bool firstVisualization;
	/// <summary>
	/// Set when Pending is shown; ChangeNotification ignores the other states unless it is set.
	/// </summary>
	private bool visualizeSync;
	private NotificationState currentState;

    #region Notification

    enum NotificationState
	{
		None,
		Pending,
		Failed,
		Succeeded,
		Interrupted
	}

	/// <summary>
	/// Only records the state, and Update draws it on the next frame. States other than Pending are
	/// dropped unless visualizeSync is set, which UpdateNotification does when it shows Pending, so
	/// success or failure appears only after a displayed pending notice. The display objects are
	/// created lazily under the UI camera and start transparent.
	/// </summary>
	void ChangeNotification(NotificationState state)
	{
		if (state == NotificationState.Pending || visualizeSync)
		{
			stateChange = true;
			currentState = state;

			if (cloudStorageDisplay == null)
			{
				cloudStorageDisplay = new GameObject("CloudStorageDisplay");
				cloudStorageDisplay.transform.parent = GlobalGameObjects.UICamera.transform;
				cloudStorageDisplay.transform.localPosition = new Vector3(0f, -0.975f, -0.5f);
				cloudStorageDisplay.layer = LayerMask.NameToLayer("UI");
			}

			if (cloudStorageText == null)
			{
				var obj = new GameObject("CloudStorageText");
				cloudStorageText = obj.AddComponent<CCText>();
				cloudStorageText.transform.parent = cloudStorageDisplay.transform;
				cloudStorageDisplay.transform.localScale = Vector3.one * 0.1f;
				cloudStorageText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
				cloudStorageText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
				cloudStorageText.Alignment = CCText.AlignmentMode.Left;
				cloudStorageText.GetComponent<Renderer>().material = PopupConfiguration.CloudStorageNotificationMaterial();
				cloudStorageText.Font = BitmapManager.GetFont(PopupConfiguration.CloudStorageNotificationMaterial());
				cloudStorageText.Color = new Color(1f, 1f, 1f, 0f);
				cloudStorageText.LineHeight = 1f;
				cloudStorageText.Width = 20f;
				cloudStorageText.WordWrap = false;
				cloudStorageText.gameObject.layer = LayerMask.NameToLayer("UI");
			}

			if (cloudStorageRenderer == null)
			{
				var obj = new GameObject("CloudStorageIcon");
				obj.transform.parent = cloudStorageDisplay.transform;
				cloudStorageRenderer = obj.AddComponent<SpriteRenderer>();
				cloudStorageRenderer.sprite = PopupConfiguration.CloudStorageIcon();
				cloudStorageRenderer.color = new Color(1f, 1f, 1f, 0f);
				cloudStorageRenderer.transform.localScale = Vector3.one * 1.5f;
				cloudStorageRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
			}
		}
	}

	/// <summary>
	/// Pending sets visualizeSync, and every final state clears it, so after one final state
	/// further ones are ignored until the next Pending.
	/// </summary>
	void UpdateNotification(NotificationState state)
	{
		switch (state)
		{
			case NotificationState.Pending:
				firstVisualization = true;
				visualizeSync = true;
				cloudStorageText.Text = galrerel.Language.Get("T_CLOUD_CHECK");
				break;
			case NotificationState.Succeeded:
				visualizeSync = false;
				cloudStorageText.Text = galrerel.Language.Get("T_CLOUD_SUCCESS_SYNC");
				break;
			case NotificationState.Failed:
				visualizeSync = false;
				cloudStorageText.Text = galrerel.Language.Get("T_CLOUD_ERROR_SYNC");
				break;
			case NotificationState.Interrupted:
				visualizeSync = false;
				cloudStorageText.Text = galrerel.Language.Get("T_CLOUD_CHECK");
				break;
		}
		
		// Visible width in world units is the orthographic height times the aspect ratio, less 1;
		// for example size 5 on a 16:9 screen gives 5*2*16/9-1 ≈ 16.78.
		float szenewidth = GlobalGameObjects.UICamera.orthographicSize * 2f * Screen.width / Screen.height - 1f;
		Popup.FitTextBoxInSpace(cloudStorageText, szenewidth, cloudStorageRenderer.sprite.bounds.size.y, 1);
		
		// The bounds must be recomputed after FitTextBoxInSpace so that the width read below
		// matches the new text.
		cloudStorageText.mesh.RecalculateBounds();
		
		// FitTextBoxInSpace may change the text's scale, so the icon and the spacing are derived
		// from that scale; the spacing is divided by it and so grows as the text shrinks.
		float scale = cloudStorageText.transform.localScale.x;
		cloudStorageRenderer.transform.localScale = Vector3.one * 1.5f * scale;
		float textWidth = cloudStorageText.mesh.bounds.size.x * scale;
		float iconWidth = cloudStorageRenderer.sprite.bounds.size.x * scale;
		float spacing = 0.2f / scale;
		
		// Centres the icon and the text as one row: the text starts half its width left of centre,
		// shifted right by half an icon plus spacing, and the icon sits just left of it, raised by
		// 0.75 of its height.
		cloudStorageText.transform.localPosition = new Vector3(-0.5f * textWidth + 0.5f * iconWidth + spacing, 0f, 0f);
		cloudStorageRenderer.transform.localPosition = new Vector3(-0.5f * textWidth - spacing, 0.75f * cloudStorageRenderer.sprite.bounds.size.y * scale, 0f);
	}

	/// <summary>
	/// The frame a state changes is drawn at alpha 0. Final states keep alpha at 1 while fadeTimer
	/// is above 1 and then fade out; when the timer reaches 0 the state becomes None and the
	/// display stops updating.
	/// </summary>
	public void Update()
	{
		if (cloudStorageDisplay != null && cloudStorageText != null && currentState != NotificationState.None)
		{
			float colorAlpha = 0f;
			
			if (stateChange)
			{
				UpdateNotification(currentState);
				if (currentState != NotificationState.Interrupted)
				{
					// Pending starts its phase at 0, and Succeeded or Failed stay for 3 seconds:
					// fully visible for 2, then fading over the last one.
					fadeTimer = currentState == NotificationState.Pending ? 0f : 3f;
				}
				else
				{
					// Interrupted fades out from the icon's current alpha, so an interrupted pulse
					// does not jump to full opacity first.
					fadeTimer = cloudStorageRenderer.color.a;
				}
				stateChange = false;
			}
			else if (currentState != NotificationState.Pending)
			{
				fadeTimer -= RealTimesystem.RealDeltaTime;
				colorAlpha = Mathf.Clamp01(fadeTimer);
				if (fadeTimer <= 0f)
				{
					currentState = NotificationState.None;
				}
			}
			else
			{
				// The first fade-in follows sin from 0 and ends near phase 1.37 (alpha 0.98),
				// about 0.69 real seconds at 2 phase per second. After that, alpha pulses between
				// 0.5 and 1, once every π/2 ≈ 1.57 seconds, and the handover is smooth because
				// |sin| gives the same value there.
				colorAlpha = firstVisualization ? 
					Mathf.Sin(fadeTimer) : 
					0.5f + Mathf.Abs(Mathf.Sin(fadeTimer)) * 0.5f;
				fadeTimer += RealTimesystem.RealDeltaTime * 2f;
				if (colorAlpha >= 0.98f && firstVisualization)
				{
					firstVisualization = false;
				}
			}
			
			Color newColor = new Color(1f, 1f, 1f, colorAlpha);
			cloudStorageText.Color = newColor;
			cloudStorageRenderer.color = newColor;
		}
	}

    #endregion

    /// <summary>
    /// Duplicates are ignored, so each observer gets one call per event.
    /// </summary>
    public void AddObserver(ICloudStorageObserver observer)
	{
		if (!mObserver.Contains(observer))
		{
			mObserver.Add(observer);
		}
	}

	public void RemoveObserver(ICloudStorageObserver observer)
	{
		if (mObserver.Contains(observer))
		{
			mObserver.Remove(observer);
		}
	}

	/// <summary>
	/// The autosync check waits for the save manager's OnFinishedLoading event; without a save
	/// manager it runs at once.
	/// </summary>
	private void Start()
	{
		mObserver = new List<ICloudStorageObserver>();
		// Login state comes from whether "DefaultModule" has an active player.
		mLogin = (miberen.AbstractManager<galrerel.SocialGamingManager, miberen.SocialGamingConnector, galrerel.SocialGamingManager.Delegate>.Instance.GetActivePlayer("DefaultModule") != null);
		if (GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.AddAuthorizer(this);
		}
		if (GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += CheckForAutosync;
		}
		else
		{
			CheckForAutosync();
		}
	}

	public void OnLogin()
	{
		mLogin = true;
	}

	public void OnLoginFailed()
	{
		mLogin = false;
	}

	public void OnLogout()
	{
		mLogin = false;
	}

    /// <summary>
    /// In delete mode, every listed snapshot is deleted without waiting for results, and the flag
    /// is cleared. Otherwise the last snapshot named SNAPSHOT_NAME is opened (the loop keeps the
    /// last match); if there is none, or the list is empty, a new one is created.
    /// </summary>
    public void OnReceivedSnapshots(List<CloudStorageSnapshot> snapshots)
    {
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		if (mDeleteAll)
		{
			for (int i = 0; i < snapshots.Count; i++)
			{
				miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.DeleteSnapshot(snapshots[i], null);
			}
			mDeleteAll = false;
			return;
		}
		if (snapshots.Count > 0)
		{
			CloudStorageSnapshot cloudStorageSnapshot = null;
			for (int i = 0; i < snapshots.Count; i++)
			{
				if (snapshots[i].SnapshotIdentifier == SNAPSHOT_NAME)
				{
					cloudStorageSnapshot = snapshots[i];
				}
			}
			if (cloudStorageSnapshot != null)
			{
				OpenSnapshot(cloudStorageSnapshot);
				return;
			}
		}
		CreateSnapshot();
	}

	/// <summary>
	/// Listing failed: observers hear of the failure, delete mode is dropped, and a pending sync is
	/// retried.
	/// </summary>
	public void OnFailedToReceiveSnapshots()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		for (int i = 0; i < mObserver.Count; i++)
		{
			mObserver[i].OnCloudStorageFailure();
		}
		mDeleteAll = false;
		if (mPendingSync)
		{
			RetrySynchronize();
		}
	}

    /// <summary>
    /// Reads the 4-byte description length, then splits the UTF-8 description on '#'. For example
    /// "2#100#3600#42#15#Phone#id1" gives timestamp 100, 3600 seconds, 42 sheep and 15 gems.
    /// Numbers that fail to parse stay 0; null data, or data of 4 bytes or fewer, gives all zero
    /// and empty values.
    /// </summary>
    private SnapshotData GetSnapshotData(byte[] data)
    {
        long lastSyncTime = 0;
        long secondsPlayed = 0;
        int sheep = 0;
        int gems = 0;
        string deviceName = string.Empty;
		string installationID = string.Empty;
        
        if (data != null && data.Length > 4)
        {
			byte[] blockSize = new byte[BLOCK_SIZE_BYTES] ;
			Buffer.BlockCopy(data, 0, blockSize, 0, BLOCK_SIZE_BYTES);
			int descriptionSize = BitConverter.ToInt32(blockSize, 0);
			
			byte[] description = new byte[descriptionSize];
			Buffer.BlockCopy(data, BLOCK_SIZE_BYTES, description, 0, descriptionSize);
			
			string descriptionString = Encoding.UTF8.GetString(description);
	        string[] splitDescription = descriptionString.Split('#');

            long.TryParse(splitDescription[(int)SavegameInfo.Date], out lastSyncTime);
            long.TryParse(splitDescription[(int)SavegameInfo.PlayTime], out secondsPlayed);
            int.TryParse(splitDescription[(int)SavegameInfo.Sheep], out sheep);
            int.TryParse(splitDescription[(int)SavegameInfo.Gems], out gems);
            deviceName = splitDescription[(int)SavegameInfo.DeviceName];
			installationID = splitDescription[(int)SavegameInfo.InstallationID];
        }

        return new SnapshotData(lastSyncTime, secondsPlayed, sheep, gems, deviceName, installationID);
    }

    /// <summary>
    /// Keeps the snapshot handle next to the parsed values, so a later save or conflict resolution
    /// can use it.
    /// </summary>
    private SnapshotDataRemote GetRemoteSnapshotData(CloudStorageSnapshot snapshot)
    {
        SnapshotData local = GetSnapshotData(snapshot.Data);
        return new SnapshotDataRemote(local.timestamp, local.secondsPlayed, local.sheep, local.gems, local.deviceName, local.installationID, snapshot);
    }

	/// <summary>
	/// Stores the opened remote data. During a sync it records the sync time, builds a fresh local
	/// snapshot (which also saves the game), and asks the user when installation IDs differ.
	/// Otherwise, on first start it only shows success without uploading, and in all other cases it
	/// uploads. Outside a sync, a popup request shows or refreshes the plain popup, and any other
	/// open cloud popup is closed.
	/// </summary>
	public void OnSnapshotOpened(CloudStorageSnapshot snapshot, bool isNewSnapshot)
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		if (!mIsOpeningSnapshot)
		{
			return;
		}
		mIsOpeningSnapshot = false;
		mRemoteSnapshotData = GetRemoteSnapshotData(snapshot);
		for (int i = 0; i < mObserver.Count; i++)
		{
			mObserver[i].OnCloudStorageSuccess();
		}
		if (mPendingSync)
		{
			// The sync time is recorded before the upload result arrives, so an upload that fails
			// still delays the next autosync by 24 hours.
			lastAutoSyncTime = DateTime.Now.Ticks;
			CreateLocalSnapshot();
			if (HasConflict(snapshot))
			{
				ShowPopup(ConflictType.Local);
			}
			else
			{
                if (Config.IsFirstStart)
                {
                    ChangeNotification(NotificationState.Succeeded);
                }
                else
                {   
                    UploadLocalSnapshotToCloud();
                }
                mOpenPopup = false;
			}
		}
		else if (mOpenPopup)
		{
			ShowPopup(ConflictType.None);
		}
		else if (PopupQueue.GetCurrentPopup() != null && PopupQueue.GetCurrentPopup() is PopupCloudStorageExtended)
		{
			PopupQueue.GetCurrentPopup().ClosePopup();
		}
	}

	/// <summary>
	/// Drops the outstanding open, reports failure to observers and retries a pending sync.
	/// </summary>
	public void OnFailedToOpenSnapshot(string identifier)
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		if (!mIsOpeningSnapshot)
		{
			return;
		}
		mIsOpeningSnapshot = false;
		for (int i = 0; i < mObserver.Count; i++)
		{
			mObserver[i].OnCloudStorageFailure();
		}
		if (mPendingSync)
		{
			RetrySynchronize();
		}
	}

	/// <summary>
	/// Acted on only during a sync or while a cloud popup is open, and only once until the conflict
	/// is resolved or a new list is requested. The remote data is kept so that
	/// ResolveCloudConflictWithA or ResolveCloudConflictWithB can read its ConflictData.
	/// </summary>
	public void OnSnapshotOpenConflict(CloudStorageSnapshot snapshot)
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		if (!mIsOpeningSnapshot)
		{
			return;
		}
		mIsOpeningSnapshot = false;
		if (mPendingSync || (PopupQueue.GetCurrentPopup() as PopupCloudStorageExtended) != null)
		{
			GoogleAnalyticsHandler.LogEvent("CLOUD_STORAGE_CONFLICT", "cloud conflict", 0);
			if (!mHasUnresolvedConflict)
			{
				mHasUnresolvedConflict = true;
				mRemoteSnapshotData = GetRemoteSnapshotData(snapshot);
				ShowPopup(ConflictType.Remote);
				for (int i = 0; i < mObserver.Count; i++)
				{
					mObserver[i].OnCloudStorageSuccess();
				}
			}
		}
	}

	/// <summary>
	/// After a save, the sync ends with a timestamp and the snapshot is opened again.
	/// mRemoteSnapshotData was set to null by the upload, and the reopen sets it to a fresh handle.
	/// </summary>
	public void OnSnapshotSaved(CloudStorageSnapshot snapshot)
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
        ChangeNotification(NotificationState.Succeeded);
		StopSync(true);
		OpenSnapshot(snapshot);
		for (int i = 0; i < mObserver.Count; i++)
		{
			mObserver[i].OnCloudStorageSuccess();
		}
	}

	public void OnFailedToSaveSnapshot(string identifier)
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		for (int i = 0; i < mObserver.Count; i++)
		{
			mObserver[i].OnCloudStorageFailure();
		}
		if (mPendingSync)
		{
			RetrySynchronize();
		}
	}

	public void OnSnapshotDeleted(CloudStorageSnapshot snapshot)
	{
	}

	public void OnFailedToDeleteSnapshot(string identifier)
	{
	}

	public void OnSnapshotSelected(CloudStorageSnapshot snapshot)
	{
	}

	public void OnUIClosed()
	{
	}

	/// <summary>
	/// True only for the "googleplay" module while logged in; every public cloud action checks this
	/// together with Config.AllowCloudStorage.
	/// </summary>
	public bool IsCloudStorageAvailable()
	{
		return miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.GetModuleType("DefaultModule") == "googleplay" && mLogin;
	}

	public void RequestSnapshots()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		// A new list request starts clean, so a later conflict may open its popup again.
		mHasUnresolvedConflict = false;
		miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.LoadSnapshots(true, "DefaultModule");
	}

	private void CreateSnapshot()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		mIsOpeningSnapshot = true;
		miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.CreateSnapshot(SNAPSHOT_NAME, null);
	}

	private void OpenSnapshot(CloudStorageSnapshot snapshot)
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		mIsOpeningSnapshot = true;
		miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.OpenSnapshot(snapshot, (string)null);
	}

    /// <summary>
    /// Copies the local values and bytes into the remote snapshot and saves it. It needs
    /// mRemoteSnapshotData and mLocalSnapshotData both set, so an open and a CreateLocalSnapshot
    /// must come first.
    /// </summary>
    private void UploadLocalSnapshotToCloud()
    {
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
        // Update remote snapshot data
        mRemoteSnapshotData.Update(mLocalSnapshotData.timestamp, mLocalSnapshotData.secondsPlayed, mLocalSnapshotData.sheep, mLocalSnapshotData.gems, mLocalSnapshotData.deviceName, mLocalSnapshotData.installationID, mLocalSnapshotData.data);
        // Save it :)
        miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.SaveSnapshot(mRemoteSnapshotData.snapshot, null);

        mRemoteSnapshotData = null;
    }

	/// <summary>
	/// Deletion happens in OnReceivedSnapshots once the requested list arrives.
	/// </summary>
	public void DeleteSnapshots()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		mDeleteAll = true;
		this.RequestSnapshots();
	}

	/// <summary>
	/// Every call requests the list, retries included, but only the first call of a sync shows
	/// Pending and resets the try count. So retry calls keep counting: tries 1 through 5 come from
	/// RetrySynchronize, not from here.
	/// </summary>
	public void Synchronize()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		this.RequestSnapshots();
		if (!mPendingSync)
		{
			ChangeNotification(NotificationState.Pending);
			mPendingSync = true;
			mSyncTries = 0;
		}
	}

	/// <summary>
	/// While a retry is waiting, further failures are ignored. With fewer than MAX_SYNC_TRIES
	/// tries, another delayed retry starts. At 5 tries the sync fails without updating
	/// lastAutoSyncTime, so the next resume or load checks again.
	/// </summary>
	private void RetrySynchronize()
	{
		if (mPendingSync)
		{
			if (mSyncTries < MAX_SYNC_TRIES && mRetrySyncCoroutine == null)
			{
				mSyncTries++;
				mRetrySyncCoroutine = this.RetrySynchronizeCoroutine();
				base.StartCoroutine(mRetrySyncCoroutine);
			}
			else if (mSyncTries >= MAX_SYNC_TRIES && mRetrySyncCoroutine == null)
			{
				ChangeNotification(NotificationState.Failed);
				StopSync(false);
			}
		}
	}

	/// <summary>
	/// The field is cleared only after Synchronize returns, so a failure reported during that call
	/// does not start a second retry.
	/// </summary>
	private IEnumerator RetrySynchronizeCoroutine()
	{
		yield return base.StartCoroutine(Helper.WaitForRealSeconds(5f));
		this.Synchronize();
		mRetrySyncCoroutine = null;
	}
	
	/// <summary>
	/// Read by AllowSaveGame; false only while ReloadSavegame runs.
	/// </summary>
	bool mAllowSave = true;
	
	/// <summary>
	/// Fades to white over 1.5 real seconds. It then hides the banner, resets and pools game
	/// objects, unloads bundles and loads LoadingScene, so the game restarts from the files
	/// UncompressSavegame wrote.
	/// </summary>
	private IEnumerator ReloadSavegame()
	{
		mAllowSave = false;
		float fadeDuration = 1.5f;
		GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToColor(Color.white, fadeDuration, 250, true, true);
		yield return base.StartCoroutine(Helper.WaitForRealSeconds(fadeDuration));
		GlobalGameObjects.CameraController.HideAdBanner(true);
		GlobalGameObjects.ResetAllGameObjects();
		ObjectPool.GetInstance().PoolAllObjects<SaveGameObjectPool>();
		AssetBundleManager.instance.UnloadBundles();
		SceneManager.LoadScene("LoadingScene");
		mAllowSave = true;
		yield break;
	}

	/// <summary>
	/// Opening the popup manually ends a pending sync, recording the sync time, and turns its
	/// notice into Interrupted; the popup shows a fresh local snapshot next to the last remote
	/// data.
	/// </summary>
	public void OpenPopup(bool fromSettingsPopup)
	{
		ChangeNotification(NotificationState.Interrupted);
		mOpenPopup = true;
		StopSync(true);
		if (fromSettingsPopup)
		{
			mReopenSettingsPopup = true;
		}
		ShowPopup(ConflictType.None);
	}

	public bool IsOpeningPopup()
	{
		return mOpenPopup;
	}

	/// <summary>
	/// Clearing mIsOpeningSnapshot makes any late open result be ignored. A conflict popup that
	/// replaced a plain one brings the plain one back; a plain popup opened from settings returns
	/// to the settings menu.
	/// </summary>
	public void OnCloudStoragePopupClosed(PopupCloudStorageExtended popup)
	{
		mIsOpeningSnapshot = false;
		if (popup.GetConflictType() != ConflictType.None && mPendingSync)
		{
			ChangeNotification(NotificationState.Interrupted);
		}
		if (popup.GetConflictType() != ConflictType.None && mReopenPopup)
		{
			mReopenPopup = false;
			OpenPopup(false);
			return;
		}
		if (popup.GetConflictType() == ConflictType.None && !mReopenPopup && mReopenSettingsPopup)
		{
			mReopenSettingsPopup = false;
			mOpenPopup = false;
			GlobalGameObjects.MainMenuController.OpenSettingsMenu(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu, true);
		}
	}

	/// <summary>
	/// True only when both sides carry non-empty installation IDs and they differ. Missing data
	/// counts as no conflict, so a snapshot whose description lacks an ID is overwritten without
	/// asking.
	/// </summary>
	private bool HasConflict(CloudStorageSnapshot snapshot)
	{
		if (mLocalSnapshotData == null || string.IsNullOrEmpty(mLocalSnapshotData.installationID))
		{
			return false;
		}
		if (mRemoteSnapshotData == null || string.IsNullOrEmpty(mRemoteSnapshotData.installationID))
		{
			return false;
		}
		return mLocalSnapshotData.installationID != mRemoteSnapshotData.installationID;
	}

	/// <summary>
	/// Remote shows the two cloud versions from ConflictData; the other types build a fresh local
	/// snapshot, which saves the game. A plain popup over a plain popup only updates its boxes;
	/// otherwise the open popup is replaced, and a conflict that replaces one sets mReopenPopup so
	/// the plain popup returns.
	/// </summary>
	private void ShowPopup(ConflictType conflictType)
	{
		PopupQueue.PopupCloudStorageExtendedParameters popupCloudStorageExtendedParameters = new PopupQueue.PopupCloudStorageExtendedParameters();
		popupCloudStorageExtendedParameters.Target = GlobalGameObjects.PauseButtonController.gameObject;
		popupCloudStorageExtendedParameters.ShouldPause = true;
		popupCloudStorageExtendedParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		popupCloudStorageExtendedParameters.XpBarVisibility = PopupQueue.Visibility.kHide;
		popupCloudStorageExtendedParameters.ShopVisibility = PopupQueue.Visibility.kHide;
		popupCloudStorageExtendedParameters.AddBackgroundPlane = true;
		popupCloudStorageExtendedParameters.conflictType = conflictType;
		popupCloudStorageExtendedParameters.CallbackClose = new Action<PopupCloudStorageExtended>(OnCloudStoragePopupClosed);
		if (conflictType == ConflictType.Remote)
		{
			popupCloudStorageExtendedParameters.local = GetSnapshotData(mRemoteSnapshotData.snapshot.ConflictData.LocalData);
			popupCloudStorageExtendedParameters.remote = GetSnapshotData(mRemoteSnapshotData.snapshot.ConflictData.RemoteData);
		}
		else
		{
			this.CreateLocalSnapshot();
			popupCloudStorageExtendedParameters.local = this.mLocalSnapshotData;
			popupCloudStorageExtendedParameters.remote = this.mRemoteSnapshotData;
		}
		PopupCloudStorageExtended popupCloudStorageExtended = PopupQueue.GetCurrentPopup() as PopupCloudStorageExtended;
		if (popupCloudStorageExtended != null)
		{
			if (conflictType == ConflictType.None && popupCloudStorageExtended.GetConflictType() == ConflictType.None)
			{
				popupCloudStorageExtended.UpdateSnapshotBox(popupCloudStorageExtendedParameters);
				return;
			}
			popupCloudStorageExtended.RemovePopup();
			if (conflictType == ConflictType.None)
			{
				popupCloudStorageExtendedParameters.hasUnresolvedConflict = mHasUnresolvedConflict;
			}
			else
			{
				mReopenPopup = true;
			}
			PopupQueue.CreatePopup<PopupCloudStorageExtended>(popupCloudStorageExtendedParameters);
			return;
		}
		else
		{
			mHasUnresolvedConflict = false;
			PopupQueue.CreatePopup<PopupCloudStorageExtended>(popupCloudStorageExtendedParameters);
            return;
		}
	}
	#region popup interface implementation

	/// <summary>
	/// A takes the LocalData side of the platform conflict, and B takes the RemoteData side.
	/// </summary>
	public void ResolveCloudConflictWithA()
	{
		this.ResolveCloudConfilct(mRemoteSnapshotData.snapshot.ConflictData.LocalData);
	}

	public void ResolveCloudConflictWithB()
	{
		this.ResolveCloudConfilct(mRemoteSnapshotData.snapshot.ConflictData.RemoteData);
	}

	/// <summary>
	/// Writes the chosen bytes into the conflicted snapshot and asks the module to resolve it; the
	/// remote reference is then dropped, so a new open is needed before any upload.
	/// </summary>
	private void ResolveCloudConfilct(byte[] conflictData)
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		mRemoteSnapshotData.snapshot.Data = conflictData;
		miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.ResolveSnapshotConflict(mRemoteSnapshotData.snapshot, null);
		mRemoteSnapshotData = null;
		mHasUnresolvedConflict = false;
	}

	/// <summary>
	/// Keeps the local save: uploads it, ends the sync and leaves popup mode.
	/// </summary>
	public void ResolveLocalConflictWithLocal()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		UploadLocalSnapshotToCloud();
		StopSync(true);
		mOpenPopup = false;
	}

	/// <summary>
	/// Keeps the cloud save: DownloadSavegame replaces the local files and reloads the game.
	/// </summary>
	public void ResolveLocalConflictWithCloud()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		ChangeNotification(NotificationState.Succeeded);
		StopSync(true);
		mOpenPopup = false;
		DownloadSavegame();
	}

	/// <summary>
	/// mOpenPopup is set so that the reopen started by OnSnapshotSaved refreshes the open popup
	/// with the uploaded data.
	/// </summary>
	public void UploadSavegame()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		UploadLocalSnapshotToCloud();
		StopSync(true);
		mOpenPopup = true;
	}

	/// <summary>
	/// Ends the sync and cancels a waiting retry; only successful or user-driven ends pass true and
	/// move the autosync clock.
	/// </summary>
	private void StopSync(bool updateLastSyncTime)
	{
		mPendingSync = false;
		if (mRetrySyncCoroutine != null)
		{
			base.StopCoroutine(mRetrySyncCoroutine);
			mRetrySyncCoroutine = null;
		}
		if (updateLastSyncTime)
		{
			lastAutoSyncTime = DateTime.Now.Ticks;
		}
	}

	/// <summary>
	/// Data under 4 bytes, or a missing snapshot, reports failure to observers. Otherwise the
	/// header is skipped: for 1000 bytes with descriptionSize 40, the 956 bytes from offset 44 go
	/// to UncompressSavegame.
	/// </summary>
	public void DownloadSavegame()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable())
        {
            return;
        }
		if (mRemoteSnapshotData == null || mRemoteSnapshotData.snapshot == null || mRemoteSnapshotData.snapshot.Data == null || mRemoteSnapshotData.snapshot.Data.Length < 4)
		{
			for (int i = 0; i < mObserver.Count; i++)
			{
				mObserver[i].OnCloudStorageFailure();
			}
			return;
		}

		StopSync(true);
		//first write the local savegame as back up
		GlobalGameObjects.SaveGameManager.SaveLocalSavegame(SaveGameManager.SaveEventType.kTriggeredByUser, true);
		
		byte[] blockSize = new byte[BLOCK_SIZE_BYTES];
		Buffer.BlockCopy(mRemoteSnapshotData.snapshot.Data, 0, blockSize, 0, BLOCK_SIZE_BYTES);
		int descriptionSize = BitConverter.ToInt32(blockSize, 0);
		
		byte[] compressedData = new byte[mRemoteSnapshotData.snapshot.Data.Length - BLOCK_SIZE_BYTES - descriptionSize];
		Buffer.BlockCopy(mRemoteSnapshotData.snapshot.Data, BLOCK_SIZE_BYTES + descriptionSize, compressedData, 0, compressedData.Length);
		//restore the savegame files from the cloud data
		this.UncompressSavegame(compressedData);
		//then reload the game freshly with the new values
		base.StartCoroutine(this.ReloadSavegame());
	}

    #endregion

    /// <summary>
    /// The layout is a 4-byte description length, the description, then the bundle. For example, a
    /// 30-byte description and a 500-byte bundle give 534 bytes: length at 0–3, description at
    /// 4–33, bundle at 34–533. The timestamp is in DateTime ticks.
    /// </summary>
    private void CreateLocalSnapshot()
    {
        // Save the game first to be sure that all data is up to date
        GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kAutoSave, true);
        
		long timestamp = DateTime.Now.Ticks;
        long secondsPlayed = (long)Mathf.RoundToInt(GlobalGameObjects.PlayerStats.TimePlayed);
        int sheep = GlobalGameObjects.FlockManager.GetSheepCount();
        int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];
        string deviceName = galrerel.Framework.GetDeviceName();
		string installationID = galrerel.Framework.GetUniqueInstallationID();
		string description = SNAPSHOT_VERSION.ToString() + "#" + System.Convert.ToString(timestamp) + "#" + System.Convert.ToString(secondsPlayed) + "#" + System.Convert.ToString(sheep) + "#" + System.Convert.ToString(gems) + "#" + deviceName + "#" + installationID;
		byte[] compressedSavegame = this.CompressSavegame();

		byte[] descriptionData = Encoding.UTF8.GetBytes(description);
        
		//we want to store a descriptive header right next to the encrypted savegame
		byte[] descriptionSize = BitConverter.GetBytes(descriptionData.Length);
		byte[] fullData = new byte[BLOCK_SIZE_BYTES + descriptionData.Length + compressedSavegame.Length];
		
		Buffer.BlockCopy(descriptionSize, 0, fullData, 0, BLOCK_SIZE_BYTES);
		Buffer.BlockCopy(descriptionData, 0, fullData, BLOCK_SIZE_BYTES, descriptionData.Length);
		Buffer.BlockCopy(compressedSavegame, 0, fullData, BLOCK_SIZE_BYTES + descriptionData.Length, compressedSavegame.Length);
		
        //store it in a simple struct
        mLocalSnapshotData = new SnapshotDataLocal(timestamp, secondsPlayed, sheep, gems, deviceName, installationID, fullData);
    }

    /// <summary>
    /// Compress the current savegame to a single byte array.
    /// </summary>
    /// <returns>Savegame as byte array</returns>
    public byte[] CompressSavegame()
	{
		// Uses the folder from GetFilePath(true) if it holds the Manager file; otherwise it packs
		// the folder from GetFilePath(false).
		string path = SaveGameManager.GetFilePath(true);

		// Search for savegame files.
		string[] files = Directory.GetFiles(path, "*.xml", SearchOption.AllDirectories);

		// If nothing is found, search in default folder.
		bool found = false;
		for (int i = 0; i < files.Length && !found; i++)
		{
			if (files[i].EndsWith(SaveGameManager.GetCompleteFileName("Manager")))
			{
				found = true;
			}
		}
		if (!found)
		{
			path = SaveGameManager.GetFilePath(false);
			files = Directory.GetFiles(path, "*.xml", SearchOption.AllDirectories);
		}

		
		byte[] blockCount = new byte[BLOCK_COUNT_BYTES];
		byte[] blocks = new byte[0];
		int blockNum = 0;
		for (int i = 0; i < files.Length; i++)
		{
			// Cloud save file should not be stored into cloned savefile.
			if (files[i].Contains("CloudSave.xml"))
			{
				// CloudSave.xml is deleted from disk, not just left out.
				File.Delete(files[i]);
				continue;
			}

			// Config.xml and cns2_Local.xml should not be stored at all.
			if (files[i].Contains("Config.xml") || files[i].Contains("cns2_Local.xml"))
			{
				continue;
			}
			// Counts only packed files, so the size table matches the blocks.
			blockNum++;
			// Get the raw content of each file.
			byte[] content = ReadToByteArray(files[i]);
			
			// Decrypt the raw data.
			byte[] encryptedData = CryptBytes(content, SaveGameManager.GetDecryptionKey());
			
			// Extract filename from files.
			string name = files[i].Substring(path.Length);

			byte[] nameData = Encoding.UTF8.GetBytes(name);
			byte[] blockSize = BitConverter.GetBytes(nameData.Length);
			
			byte[] newBlocks = new byte[blocks.Length + BLOCK_NAME_BYTES + nameData.Length + encryptedData.Length];

			Buffer.BlockCopy(blocks, 0, newBlocks, 0, blocks.Length);
			Buffer.BlockCopy(blockSize, 0, newBlocks, blocks.Length, BLOCK_COUNT_BYTES);
			Buffer.BlockCopy(nameData, 0, newBlocks, blocks.Length + BLOCK_COUNT_BYTES, nameData.Length);
			Buffer.BlockCopy(encryptedData, 0, newBlocks, blocks.Length + BLOCK_COUNT_BYTES + nameData.Length, encryptedData.Length);
			blocks = newBlocks;
			
			// The recorded block size is the name length prefix plus the name plus the content,
			// which is how far the restore advances per block.
			byte[] Size = BitConverter.GetBytes(BLOCK_COUNT_BYTES + nameData.Length + encryptedData.Length);

			// The table grows by 4 bytes per file, and slot 0 is kept for the count; for the third
			// file the table is 16 bytes and its size lands at offset 12.
			byte[] newBlockCount = new byte[BLOCK_COUNT_BYTES + (blockNum * BLOCK_COUNT_BYTES)];
			
			Buffer.BlockCopy(blockCount, 0, newBlockCount, 0, blockCount.Length);
			Buffer.BlockCopy(Size, 0, newBlockCount, BLOCK_COUNT_BYTES + (blockNum - 1) * 4, BLOCK_COUNT_BYTES);
			blockCount = newBlockCount;
		}
		
		// The count is known only after the loop, so it is written last into the reserved slot.
		byte[] numberBlocks = BitConverter.GetBytes(blockNum);
		Buffer.BlockCopy(numberBlocks, 0, blockCount, 0, BLOCK_COUNT_BYTES);
        
		byte[] finalSavegame = new byte[blockCount.Length + blocks.Length];

		Buffer.BlockCopy(blockCount, 0, finalSavegame, 0, blockCount.Length);
		Buffer.BlockCopy(blocks, 0, finalSavegame, blockCount.Length, blocks.Length);


        // Compress the savegame to minimize the used space
        byte[] compressedData = Compression.CompressBytes(finalSavegame);
        
		// Encrypt the compressed array of all files.
		byte[] encryptedData2 = CryptBytes(compressedData, SaveGameManager.GetEncryptionKey());

		return encryptedData2;
    }

	/// <summary>
	/// Reverses CompressSavegame: decrypt, uncompress, read the count, then read each block. The
	/// size of block i is at 4+(i-1)*4, and its bytes start at 4+4*count plus the sizes of the
	/// earlier blocks; with count 2 and sizes 50 and 70, the blocks start at 12 and 62.
	/// </summary>
	public void UncompressSavegame(byte[] container)
	{
		// If container is not correct, write error and quit.
		if (container.Length < 4)
		{
			Debug.Log("CloudStorage: Uncompressing failed: Empty container.");
			return;
		}
		
		// Uncrypt the data.
		byte[] encryptedData = CryptBytes(container, SaveGameManager.GetDecryptionKey());


        // Uncompress the savegame to restore it
        byte[] compressedData = Compression.UncompressBytes(encryptedData);

        // Read all blocks.
        string path = SaveGameManager.GetFilePath(true);

		byte[] blockCount = new byte[BLOCK_COUNT_BYTES];
		
        Buffer.BlockCopy(compressedData, 0, blockCount, 0, BLOCK_COUNT_BYTES);
		
		int blockNumber = BitConverter.ToInt32(blockCount, 0);

		int blockSizeTotal = 0;
		List<string> knownFiles = new List<string>();
		for (int i = 1; i < blockNumber + 1; i++)
		{
			// Read all parts.
			byte[] blockSize = new byte[BLOCK_COUNT_BYTES];
			
			// Read the block size of the current header.
			Buffer.BlockCopy(compressedData, BLOCK_COUNT_BYTES + (i - 1) * 4, blockSize, 0, BLOCK_COUNT_BYTES);
			
			// Convert it to int.
			int blockSizeInt = BitConverter.ToInt32(blockSize, 0);
			
			// Copy the content + header into a new container.
			byte[] block = new byte[blockSizeInt];
			
			// blockSizeTotal is the sum of the earlier block sizes, so blocks are read strictly in
			// table order.
			Buffer.BlockCopy(compressedData, BLOCK_COUNT_BYTES + BLOCK_COUNT_BYTES * blockNumber + blockSizeTotal, block, 0, block.Length);
			
			// Search for the header size of the header.
			byte[] nameSizeBytes = new byte[BLOCK_COUNT_BYTES];
			
			Buffer.BlockCopy(block, 0, nameSizeBytes, 0, BLOCK_COUNT_BYTES);
			
			int nameSize = BitConverter.ToInt32(nameSizeBytes, 0);
			
			// Read the header file.
			byte[] nameBytes = new byte[nameSize];
			
			Buffer.BlockCopy(block, 4, nameBytes, 0, nameBytes.Length);
			
			// Copy the raw file.
			byte[] dataBytes = new byte[blockSizeInt - 4 - nameSize];
			
			Buffer.BlockCopy(block, BLOCK_COUNT_BYTES + nameSize, dataBytes, 0, dataBytes.Length);
			
			blockSizeTotal += blockSizeInt;
			
			// Convert the header name to string.
			string name = Encoding.UTF8.GetString(nameBytes);
			
			// Check if file needs to be restored.
			if (!string.IsNullOrEmpty(name))
			{
				// A name that resolves outside the save folder is skipped. blockSizeTotal was
				// already advanced, so the blocks after it still line up.
				if (!IsInsideFolder(path, path + name))
				{
					Debug.LogError("CloudStorage: Skipping file outside of the savegame folder: " + name);
					continue;
				}

				// Files are written back through the encryption transform, the inverse of the
				// decryption applied when packing.
				byte[] data = CryptBytes(dataBytes, SaveGameManager.GetEncryptionKey());
				
				// Write the File to disck.
				WriteToFile(path + name, data);

				knownFiles.Add(path + name);
			}
		}

		// delete all specific object files that aren't part of the cloud savegame
		// to ensure that these files aren't causing crashes with inconsistent data on next load
		string[] files = Directory.GetFiles(path);
		for (int i = 0; i < files.Length; i++)
		{
			// Only top-level files with cns2_SpecificObjects_ in their path are removed. A file
			// counts as known only if path + name equals the string Directory.GetFiles returns.
			if (!knownFiles.Contains(files[i]) && files[i].Contains("cns2_SpecificObjects_"))
			{
				File.Delete(files[i]);
			}
		}
		
		if (GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.CopyDefaultSavegames();
		}
	}

	// Check whether a file path resolves to a location inside the given folder.
	private static bool IsInsideFolder(string folder, string file)
	{
		try
		{
			string folderFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
			if (!folderFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !folderFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				folderFull += Path.DirectorySeparatorChar;
			}
			string fileFull = Path.GetFullPath(file);
			return fileFull.StartsWith(folderFull, StringComparison.Ordinal) && fileFull.Length > folderFull.Length;
		}
		catch (Exception)
		{
			return false;
		}
	}

	// Crypt a byte array on the memory.
	private byte[] CryptBytes(byte[] data, ICryptoTransform cryptoKey)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (CryptoStream cs = new CryptoStream(ms, cryptoKey, CryptoStreamMode.Write))
			{
				cs.Write(data, 0, data.Length);
				cs.FlushFinalBlock();
				return ms.ToArray();
			}
		}
	}

	// Read a file into byte array.
	public static byte[] ReadToByteArray(string file)
	{
		try
		{
			byte[] content = File.ReadAllBytes(file);
			return content;
		}
		catch (Exception e)
		{
			Debug.LogError("CloudStorage: Reading file failed:\n" + e.Message);
			return new byte[0];
		}
	}

	// Write a temp file and replace it with the target one.
	public void WriteToFile(string fileName, byte[] content)
	{
		try
		{
			string tmpFileName = fileName.Replace(".xml", "_tmp.xml");
			
			if (File.Exists(tmpFileName))
			{
				File.Delete(tmpFileName);
			}
			
			using (FileStream fs = File.Create(tmpFileName))
			{
				fs.Write(content, 0, content.Length);
			}
			File.Delete(fileName);
			File.Move(tmpFileName, fileName);
		}
		catch (Exception e)
		{
			Debug.LogError("CloudStorage: Error writing file to: " + fileName + "\n" + e.Message);
		}
	}

	/// <summary>
	/// Unregisters the authorizer added in Start.
	/// </summary>
	private void OnDestroy()
	{
		if (GlobalGameObjects.SaveGameManager != null)
		{
			GlobalGameObjects.SaveGameManager.RemoveAuthorizer(this);
		}
	}

	/// <summary>
	/// Resuming outside the None and Transition states rechecks autosync. Pausing abandons an
	/// outstanding open: late results are ignored, and observers are told it failed.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (!paused && GlobalGameObjects.StateHandler.GetState() != StateHandler.State.None && GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Transition)
		{
			CheckForAutosync();
		}
		if (paused && mIsOpeningSnapshot)
		{
			mIsOpeningSnapshot = false;
			for (int i = 0; i < mObserver.Count; i++)
			{
				mObserver[i].OnCloudStorageFailure();
			}
		}
	}

	/// <summary>
	/// Needs cloud allowed and available, the first cloud popup already shown, and no sync running.
	/// A lastAutoSyncTime of 0 is year 1 plus 24 hours, which is past, so the sync starts at once.
	/// </summary>
	private void CheckForAutosync()
	{
        if (!Config.AllowCloudStorage || !this.IsCloudStorageAvailable() || !Config.CloudStoragePopupShown || mPendingSync)
        {
            return;
        }
		DateTime lastSyncTime = new DateTime(lastAutoSyncTime);
		lastSyncTime = lastSyncTime.AddHours(24.0);
		if (lastSyncTime.Ticks <= DateTime.Now.Ticks)
		{
			Synchronize();
		}
	}

	/// <summary>
	/// In the Game state, the resource, XP and shop bars are hidden behind the first-start cloud
	/// popup.
	/// </summary>
	public void ShowFirstCloudStoragePopup()
	{
		if (!IsCloudStorageAvailable())
		{
			return;
		}
		PopupQueue.PopupCloudStorageParameters popupCloudStorageParameters = new PopupQueue.PopupCloudStorageParameters();
		popupCloudStorageParameters.Headline = galrerel.Language.Get("T_CLOUD_SETTINGS_HEADLINE");
		popupCloudStorageParameters.firstStart = true;
		popupCloudStorageParameters.Target = GlobalGameObjects.PauseButtonController.gameObject;
		popupCloudStorageParameters.ShouldPause = true;
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			popupCloudStorageParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
			popupCloudStorageParameters.XpBarVisibility = PopupQueue.Visibility.kHide;
			popupCloudStorageParameters.ShopVisibility = PopupQueue.Visibility.kHide;
		}
		popupCloudStorageParameters.AddBackgroundPlane = true;
		PopupQueue.CreatePopup<PopupCloudStorage>(popupCloudStorageParameters);
	}

    public void OnLoad(List<Type> attributes)
    {

    }
    
	/// <summary>
	/// The Conditional attribute removes calls to Log unless DEVELOPMENT_BUILD is defined.
	/// </summary>
	[System.Diagnostics.Conditional ("DEVELOPMENT_BUILD")]
	private void Log(string msg) {
		Debug.Log (msg);
	}

    /// <summary>
    /// Returns false while ReloadSavegame runs.
    /// </summary>
    public bool AllowSaveGame()
    {
        return mAllowSave; 
    }
}
