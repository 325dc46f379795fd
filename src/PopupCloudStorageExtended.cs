/*
 * Builds and runs a cloud-save popup that shows a local and a cloud snapshot side by side, each
 * with date, time, sheep, gem and device rows and an action button, plus either an on/off toggle
 * when there is no conflict or a conflict headline. The static Create builds every object, fills
 * three static label lists and running minimum scales through CreateSnapshotBox and
 * CreateTextButton, then evens out label scales, places and scales the popup, sets mInitialized
 * and either starts a snapshot request or shows an error. Buttons and the toggle call
 * GlobalGameObjects.CloudStorageManager, hide both buttons and start a spinner; UpdateSnapshotBox
 * and the observer method OnCloudStorageFailure then refill labels, show buttons again or put a
 * message on the cloud box's overlay. Update turns active spinners and steps overlay fades each
 * frame. The instance registers with the manager in Start and unregisters in ClosePopup or
 * RemovePopup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI = UnityEngine.UI;

public class PopupCloudStorageExtended : Popup, ICloudStorageObserver {
	
	// PopupConfiguration
	[Serializable]
	public class PopupCloudStorageExtendedConfig {
		/// <summary>
		/// The Device fields style the UI.Text device label that CreateSnapshotBox puts on the
		/// canvas; DeviceFontSize is cast to int there, so a fraction is dropped (14.7 gives 14).
		/// </summary>
		public float DeviceFontSize;
		public Color DeviceColor;
		public Font DeviceFont;
		public Material DeviceMaterial;
		public Vector2 DeviceSize;
		/// <summary>
		/// Create divides the popup size by CanvasScale for the canvas sizeDelta and uses
		/// CanvasScale as the canvas scale, so the two cancel out: with 0.01 the canvas is 250 by
		/// 200 units, shown as 2.5 by 2.0 popup units.
		/// </summary>
		public Vector2 CanvasScale;
		
		public PopupCloudStorageExtendedConfig() {}
	}
	
	/// <summary>
	/// Helper struct for storing information about the snapshot
	/// </summary>
	internal class SnapshotBox {
#region properties
		/// <summary>
		/// Holds one box's objects so later calls can change them after creation; CreateSnapshotBox
		/// fills the labels, overlay and spinner, and CreateTextButton fills the button box and
		/// both button text fields, so these are null until both have run for this box.
		/// </summary>
		public StretchBox backgroundBox { get; set; }
		public StretchBox buttonBox { get; set; }
		public CCText buttonTextLabel { get; set; }
		public CCText buttonTextShadowLabel { get; set; }
		public CCText dateLabel { get; set; }
		public CCText timeLabel { get; set; }
		public CCText sheepLabel { get; set; }
		public CCText gemLabel { get; set; }
		public UI.Text deviceLabel { get; set; }
		public StretchBox overlayBox { get; set; }
		/// <summary>
		/// Alpha change per second that Update applies to the overlay; 0 means no fade is running,
		/// +2 fades in and -2 fades out, each over half a second.
		/// </summary>
		public float overlayFade { get; set; }
		public GameObject spinner { get; set; }
#endregion properties
		
        public SnapshotBox()
        {
        }
		
		/// <summary>
		/// Toggles the state of the content 
		/// </summary>
		/// <param name='enable'> 
		/// State of content
		/// </param>
		public void ToggleSpinner(bool enable, bool affectOverlay = true, bool fadeOverlay = false) {
			// With affectOverlay the overlay follows the spinner, so a running spinner covers the
			// box's data with an opaque overlay; callers pass false to stop spinners and leave the
			// overlay as it is.
			if (affectOverlay) {
				ToggleOverlay(enable, fadeOverlay);
			}
			spinner.SetActive(enable);
		}
		
		/// <summary>
		/// Toggles the state of the overlay 
		/// </summary>
		/// <param name='enable'> 
		/// State of overlay
		/// </param>
		public void ToggleOverlay(bool enable, bool fade = false) {
			// A fading toggle always runs the full range: it first snaps alpha to the start value
			// and lets Update move it, so enabling from alpha 0.4 jumps to 0 and fades up to 1.
			if (fade) {
				Color col = overlayBox.GetColor();
				// Already at the target means nothing to do; >= and <= also accept an alpha that a
				// fade step pushed a little past 1 or 0.
				if ((!enable && col.a <= 0.0f) ||
					(enable && col.a >= 1.0f)) {
					return;
				}
				// Example: enable with fade sets alpha 0 and overlayFade 2, so at 60 frames per
				// second each frame adds about 0.033 and the overlay is opaque after about 0.5
				// seconds.
				overlayFade = (enable) ? 2.0f : -2.0f;
				col.a = (enable) ? 0 : 1;
				overlayBox.SetColor(col);
			} else {
				// An instant toggle also clears overlayFade, so a fade still running cannot move
				// alpha away from the value set here.
				overlayFade = 0.0f;
				Color col = overlayBox.GetColor();
				col.a = (enable) ? 1 : 0;
				overlayBox.SetColor(col);
			}
		}
	}
	
	/// <summary>
	/// The close callback.
	/// </summary>
	private Action<PopupCloudStorageExtended> mCloseCallback;
	
	/// <summary>
	/// The screen position.
	/// </summary>
	private Vector3 screenPosition;
	
	/// <summary>
	/// The is mainmenu.
	/// </summary>
	private bool isMainmenu;

	/// <summary>
	/// The type of the conflict, if there presents any.
	/// </summary>
	private CloudStorageManager.ConflictType conflictType;
	
	/// <summary>
	/// The m input handler.
	/// </summary>
	private PopupInputhandler mInputHandler;

	/// <summary>
	/// The m back button input handler.
	/// </summary>
	private InputHandler mBackButtonInputHandler;
	
	/// <summary>
	/// The title labels.
	/// </summary>
	private static List<Transform> mTitleLabels = null;

	/// <summary>
	/// The data labels.
	/// </summary>
	private static List<Transform> mDataLabels;

	/// <summary>
	/// The button labels.
	/// </summary>
	private static List<Transform> mButtonLabels;

	/// <summary>
	/// The toggle.
	/// </summary>
	private Toggle mToggle;
	
	/// <summary>
	/// The text box on.
	/// </summary>
	private CCText textBoxOn;
	
	/// <summary>
	/// The text box off.
	/// </summary>
	private CCText textBoxOff;

	/// <summary>
	/// The m initialized.
	/// </summary>
	private bool mInitialized = false;

	/// <summary>
	/// The m snapshot box local.
	/// </summary>
	SnapshotBox mSnapshotBoxLocal;

	/// <summary>
	/// The m snapshot box cloud.
	/// </summary>
	SnapshotBox mSnapshotBoxCloud;

	/// <summary>
	/// The m snapshot notification.
	/// </summary>
	CCText mSnapshotNotification;
	/// <summary>
	/// The screen offset.
	/// </summary>
	protected Vector3 mScreenOffset = Vector3.zero;

	/// <summary>
	/// The m max title scale.
	/// </summary>
	float mMaxTitleScale = float.MaxValue;
	/// <summary>
	/// The m max data scale.
	/// </summary>
	float mMaxDataScale = float.MaxValue;
	/// <summary>
	/// The m max button scale.
	/// </summary>
	float mMaxButtonScale = float.MaxValue;
	/// <summary>
	/// The m snapshot box size.
	/// </summary>
	Vector2 mSnapshotBoxSize = Vector2.zero;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start() {
		// The base Start runs first, then the popup registers as an observer.
		base.Start();
		// Registration lets the manager reach OnCloudStorageSuccess and OnCloudStorageFailure;
		// ClosePopup and RemovePopup undo it.
		GlobalGameObjects.CloudStorageManager.AddObserver(this);
	}
	
	/// <summary>
	/// Raises the cloud storage success event.
	/// </summary>
	public void OnCloudStorageSuccess() {}
	
	/// <summary>
	/// Raises the cloud storage failure event.
	/// </summary>
	public void OnCloudStorageFailure() {
		// ToggleSpinner(false) with default arguments also clears both overlays at once, without
		// fading, and hides both spinners.
		mSnapshotBoxCloud.ToggleSpinner(false);
		mSnapshotBoxLocal.ToggleSpinner(false);
		
		UpdateButtons(false);
		// The message goes on last because CreateSnapshotMessage makes the cloud overlay opaque
		// again, so the error text shows on a covered cloud box while the local box stays
		// uncovered and both buttons stay hidden.
		CreateSnapshotMessage(galrerel.Language.Get("T_CLOUD_NETWORK_ERROR"));
	}

	/// <summary>
	/// Create the specified param.
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	public static Popup Create(PopupQueue.PopupCloudStorageExtendedParameters param) {
		// The pause only happens when the parameters ask for it; the flag is stored in mPauseGame
		// below.
		if (param.ShouldPause) {
			StopTimeScale();
		}
		
		// Size in popup-local units; the whole popup is scaled by the height value further down,
		// and the snapshot boxes, toggle box and canvas are all derived from it.
		Vector2 popupSize = new Vector2(2.5f, 2.0f);
		float aspect = ScreenData.densityScale;
		
		//Prepare lists for scaling
		mTitleLabels = new List<Transform>();
		// The static lists are replaced on each Create, so only this popup's labels are scaled
		// below; CreateSnapshotBox and CreateTextButton append to them.
		mDataLabels = new List<Transform>();
		mButtonLabels = new List<Transform>();
		int uiLayer = LayerMask.NameToLayer("UI");
		
		//Create background
		float gameScreenTop = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f)).y / 17.5f;
		// gameScreenTop is the world y of the top-right screen corner divided by 17.5; it serves
		// as the background border width, sets the close button size and shifts both snapshot
		// boxes.
		GameObject popup = CreateBackgroundWithHeadline(popupSize, gameScreenTop, true);
		popup.layer = uiLayer;
		// The component goes on the popup root, and its fields are filled before any instance
		// method runs, since the later creation steps read conflictType and write into this
		// instance.
		PopupCloudStorageExtended cloudStoragePopup = popup.AddComponent<PopupCloudStorageExtended>();
		cloudStoragePopup.conflictType = param.conflictType;
		// In the main menu the popup is scaled by density alone and centered on the full screen;
		// elsewhere it uses the available screen height and centers above the ad area.
		cloudStoragePopup.isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		// Kept for GetPositionForRootObject; it is the target's position at creation time and does
		// not follow the target afterwards.
		cloudStoragePopup.screenPosition = param.Target.transform.position;
		cloudStoragePopup.mPauseGame = param.ShouldPause;
		cloudStoragePopup.mBlockInputs = true;
		cloudStoragePopup.mBlockAndIgnoreInputs = false;
		cloudStoragePopup.mCloseCallback = param.CallbackClose;
		
		//Create close button
		float closeButtonScale = gameScreenTop / 4;
		// The button sits gameScreenTop/6 in from the top-right corner, the center of the corner
		// stretch box of size border/3 drawn by CreateBackgroundWithHeadline; with gameScreenTop
		// 0.6 it lands at (2.4, 1.9) with scale 0.15.
		GameObject closeButton = CreateCloseButton(PopupConfiguration.CloseButtonGreen(), cloudStoragePopup.ClosePopup, cloudStoragePopup.transform);
		closeButton.transform.localPosition = new Vector3(popupSize.x - gameScreenTop / 6, popupSize.y - gameScreenTop / 6, -0.05f);
		closeButton.transform.localScale = Vector3.one * closeButtonScale;
		// Saved so UpdateButton can move gamepad highlight here when a snapshot button is hidden.
		cloudStoragePopup.mBackButtonInputHandler = closeButton.GetComponent<InputHandler>();
		
		//Create toggle box
		if (cloudStoragePopup.conflictType == CloudStorageManager.ConflictType.None) {
			// Only the no-conflict case gets the on/off toggle; with popupSize.x 2.5 the box is
			// 2.0 by 0.3 and starts 0.25 in from the left, which centers it, and the toggle is 0.5
			// by 0.15.
			Vector2 boxSize = new Vector2(popupSize.x * 0.8f, 0.3f);
			GameObject toggleBox = CreateToggleBox(boxSize, new Vector2(0.5f, boxSize.y * 0.5f), FONT_SIZE_TEXT, cloudStoragePopup);
			toggleBox.transform.parent = popup.transform;
			toggleBox.transform.localPosition = new Vector3((popupSize.x - boxSize.x) * 0.5f, popupSize.y - 2.0f * boxSize.y - 0.75f * PopupConfiguration.CloudStorageExtendedHeadlineSize().y, -0.1f);
		} else {
			Vector2 headlineSize = new Vector2(popupSize.x, 0.5f);
 			float headlineFontSize = 0.0f;
			// A Local conflict gets one headline; any other conflict type gets the in-cloud
			// headline.
			string conflictText = ((cloudStoragePopup.conflictType == CloudStorageManager.ConflictType.Local) ? galrerel.Language.Get("T_CLOUD_CONFLICT_HEADLINE") : galrerel.Language.Get("T_CLOUD_CONFLICT_IN_CLOUD"));
			GameObject headline = CreateHeadline(headlineSize,
				conflictText,
				out headlineFontSize);
			headline.transform.parent = popup.transform;
			headline.transform.localPosition = new Vector3(popupSize.x * 0.5f, 1.47f, -0.075f);
			headline.layer = popup.gameObject.layer;
		}
	
		//Compute available screen height
		float height = (cloudStoragePopup.isMainmenu) ? aspect : Config.GetAvailableScreenHeight(true) * aspect;

        // With popupSize (2.5, 2.0) each snapshot box is 1.05 by 1.06; the size is stored because
        // CreateSnapshotMessage lays out its text from it after Create has returned.
        Vector2 snapshotBoxSize = new Vector2(popupSize.x * 0.42f, popupSize.y * 0.53f);
        cloudStoragePopup.mSnapshotBoxSize = snapshotBoxSize;
		cloudStoragePopup.mMaxDataScale = float.MaxValue;
		
		//Create canvas for UI elements
		GameObject canvas = new GameObject("Canvas");
		// The canvas holds the UI.Text device labels; it is centered on the popup and pushed
		// forward to z -1.
		RectTransform canvasTransform = canvas.AddComponent<RectTransform>();
		canvasTransform.SetParent(popup.transform);
		canvasTransform.sizeDelta = new Vector2((popupSize.x * (1f/PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.x)), (popupSize.y * (1f/PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.y)));
		canvasTransform.localPosition = new Vector3(popupSize.x / 2f, popupSize.y / 2f, -1f);
		canvasTransform.localScale = new Vector3(PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.x, PopupConfiguration.CloudStorageExtendedConfig().CanvasScale.y, 1f);
		
		// Canvas, CanvasScaler and GraphicRaycaster make this a working UI canvas for the device
		// labels created inside CreateSnapshotBox.
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<UI.CanvasScaler>();
		canvas.AddComponent<UI.GraphicRaycaster>();
		
		//Create available snapshot boxes
		GameObject localSnapshot = CreateSnapshotBox(canvas, snapshotBoxSize, FONT_SIZE_TEXT, param.local, param.conflictType, true, cloudStoragePopup);
		// The local box sits left of center by its own width plus a 0.075 gap; both boxes are then
		// shifted by (gameScreenTop - 0.5) * FONT_SIZE_TEXT, inward on x and upward on y.
		localSnapshot.transform.parent = popup.transform;
		localSnapshot.transform.localPosition = new Vector3(popupSize.x * 0.5f - snapshotBoxSize.x - 0.075f + (gameScreenTop - 0.5f) * FONT_SIZE_TEXT, 0.15f + (gameScreenTop - 0.5f) * FONT_SIZE_TEXT, -0.1f);
		// The cloud box mirrors the local one to the right of center; this call must come after
		// the local box because both calls write into the shared static label lists and scale
		// minima.
		GameObject cloudSnapshot = CreateSnapshotBox(canvas, snapshotBoxSize, FONT_SIZE_TEXT, param.remote, param.conflictType, false, cloudStoragePopup);
		cloudSnapshot.transform.parent = popup.transform;
		cloudSnapshot.transform.localPosition = new Vector3(popupSize.x * 0.5f + 0.075f - (gameScreenTop - 0.5f) * FONT_SIZE_TEXT, 0.15f + (gameScreenTop - 0.5f) * FONT_SIZE_TEXT, -0.1f);
		// These lines depend on CreateSnapshotBox having stored mSnapshotBoxLocal and
		// mSnapshotBoxCloud. The popup root is still at its creation transform, so these world
		// offsets act as popup-local offsets and follow the move and scale applied below.
		cloudStoragePopup.mSnapshotBoxLocal.deviceLabel.transform.position = localSnapshot.transform.position + new Vector3(popupSize.x * 0.26f, popupSize.y * 0.185f, -0.15f);
		cloudStoragePopup.mSnapshotBoxCloud.deviceLabel.transform.position = cloudSnapshot.transform.position + new Vector3(popupSize.x * 0.26f, popupSize.y * 0.185f, -0.15f);
		
		//Apply scaling to labels, if necessary
		if (mTitleLabels != null) {
			// Every label of a kind gets the smallest scale that fitting produced in either box,
			// so the same rows in the local and cloud boxes share one text size.
			for (int i = 0; i < mTitleLabels.Count; ++i) {
				mTitleLabels[i].localScale = Vector3.one * cloudStoragePopup.mMaxTitleScale;
			}
		}
		if (mDataLabels != null) {
			for (int i = 0; i < mDataLabels.Count; ++i) {
				mDataLabels[i].localScale = Vector3.one * cloudStoragePopup.mMaxDataScale;
			}
		}
		if (mButtonLabels != null) {
			for (int i = 0; i < mButtonLabels.Count; ++i) {
				mButtonLabels[i].localScale = Vector3.one * cloudStoragePopup.mMaxButtonScale;
			}
		}

		//Set popup position
		Vector3 popupPos = Vector3.zero;
		
		// The popup is centered on the screen middle, or on the middle of the height left after
		// subtracting the ad height when not in the menu.
		if (cloudStoragePopup.isMainmenu) {
			popupPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height*0.5f, 1.0f));
		} else {
			popupPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.5f, 1.0f));
		}
		
		// The root is the popup's bottom-left corner, so half the scaled size is subtracted; with
		// height 1.2 the popup moves 1.5 left and 1.2 down so its center sits on the chosen point.
		popupPos.x -= popupSize.x * 0.5f * height;
		popupPos.y -= popupSize.y * 0.5f * height;

		popup.transform.position = popupPos;
		// height is the density scale in the main menu and the available screen height times the
		// density scale elsewhere.
		popup.transform.localScale = Vector3.one * height;

		//Set popup layer
		foreach (Transform child in popup.GetComponentsInChildren<Transform>()) {
			// Walks every descendant, so objects created without a layer, such as labels, icons
			// and canvas children, all end up on the UI layer.
			child.gameObject.layer = uiLayer;
		}
		// Set only after both snapshot boxes and the toggle exist, because OnSwitchToggled and the
		// failure path touch them and OnSwitchToggled does nothing while this is false.
		cloudStoragePopup.mInitialized = true;
		//Unresolved conflict present
		if (param.hasUnresolvedConflict) {
			// An unresolved conflict shows the network error state right away instead of
			// requesting snapshots.
			cloudStoragePopup.OnCloudStorageFailure();
		} else {
			//First call
			if (!Config.CloudStoragePopupShown) {
				// On the very first showing cloud storage is turned on and the shown flag is set,
				// which matches the initial toggle state CreateToggleBox chose from the same
				// flags.
				Config.AllowCloudStorage = true;
				Config.CloudStoragePopupShown = true;
			}
			// Starts the initial snapshot request or shows the "---" message, but only in the
			// no-conflict case.
			cloudStoragePopup.OnSwitchToggled(Config.AllowCloudStorage);
		}
		
		// Records one view of this popup each time it is created.
		GoogleAnalyticsHandler.LogView("CLOUD_STORAGE_RESOLVE_POPUP");

		return cloudStoragePopup;
	}

	/// <summary>
	/// Requests the snapshots.
	/// </summary>
	void RequestSnapshots() {
		// Requests go out only without a conflict and with cloud storage allowed; otherwise
		// nothing changes on screen.
		if ((conflictType == CloudStorageManager.ConflictType.None) &&
			Config.AllowCloudStorage) {
			GlobalGameObjects.CloudStorageManager.RequestSnapshots();
			// Both buttons stay hidden until UpdateSnapshotBox shows them again or a failure
			// leaves them hidden.
			UpdateButtons(false);
			if (mSnapshotNotification != null) {
				Destroy(mSnapshotNotification.gameObject);
			}
			// Without fade, the cloud overlay snaps opaque and its spinner shows, covering the old
			// cloud data while the request runs.
			mSnapshotBoxCloud.ToggleSpinner(true);
		}
	}

	/// <summary>
	/// Creates the background with headline.
	/// </summary>
	/// <returns>The background with headline.</returns>
	/// <param name="size">Size.</param>
	/// <param name="border">Border.</param>
	/// <param name="closable">if set to <c>true</c> [closable].</param>
	static GameObject CreateBackgroundWithHeadline(Vector2 size, float border, bool closable) {
		// The carrier is a new root object at the origin; the background boxes are laid out from 0
		// to size, which makes the carrier the popup's bottom-left corner.
		GameObject carrier = new GameObject("Popup_CloudStorage");

		//Create headline
		Vector2 headlineSize = PopupConfiguration.CloudStorageExtendedHeadlineSize();
		GameObject headline = CreateHeadline(
			headlineSize,
			galrerel.Language.Get("T_CLOUD_SETTINGS_HEADLINE"),
			PopupConfiguration.CloudStorageIcon(),
			new Vector4(0.7607843f, 0.90588236f, 0.24313726f, 1.0f),
			FONT_SIZE_TEXT);
		headline.transform.parent = carrier.transform;
		// Headline centered horizontally near the top, lowered by its own height and by 15 percent
		// of the border.
		headline.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
		headline.layer = carrier.gameObject.layer;
		
		if (closable) {
			// The closable style stacks a back and a tinted front background, the front one 0.02
			// nearer in z, and adds a small tinted corner box under the close button.
			StretchBox background = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
			background.gameObject.transform.parent = carrier.transform;
			background.gameObject.layer = carrier.gameObject.layer;
			
			StretchBox background2 = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
			background2.gameObject.transform.parent = carrier.transform;
			background2.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.02f);
			background2.gameObject.layer = carrier.gameObject.layer;
			background2.SetColor(new Color(240.0f / 255.0f, 238.0f / 255.0f, 190.0f / 255.0f, 1.0f));
			
			// The corner box is border/3 square and placed border/3 in from the top-right corner;
			// Create places the close button at that box's center.
			StretchBox closeButton = new StretchBox(border / 3.0f, border / 3.0f, border / 3.0f, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial(), false);
			closeButton.gameObject.transform.parent = carrier.transform;
			closeButton.gameObject.transform.localPosition = new Vector3(size.x - border / 3.0f, size.y - border / 3.0f, -0.01f);
			closeButton.gameObject.layer = carrier.gameObject.layer;
			closeButton.SetColor(new Vector4(194.0f / 255.0f, 231.0f / 255.0f, 62.0f / 255.0f, 1.0f));
		} else {
			// The non-closable style nests an overlay sprite under the main background; these
			// objects get their layer from Create's final layer pass.
			StretchBox background = new StretchBox(size.x, size.y, border, PopupConfiguration.PopupBackgroundSprite(), PopupConfiguration.PopupBackgroundMaterial(), false);
			StretchBox background_2 = new StretchBox(size.x, size.y, border, PopupConfiguration.PopupBackgroundOverlaySprite(), PopupConfiguration.PopupBackgroundMaterial(), false);
			background_2.SetColor(PopupConfiguration.PopupBackgroundOverlayColor());
			background_2.gameObject.transform.parent = background.gameObject.transform;
			background_2.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.005f);
			background.gameObject.transform.parent = carrier.transform;
		}
	
		return carrier;
	}
	
	/// <summary>
	/// Creates the toggle box.
	/// </summary>
	/// <returns>The toggle box.</returns>
	/// <param name="boxSize">Box size.</param>
	/// <param name="toggleSize">Toggle size.</param>
	/// <param name="border">Border.</param>
	/// <param name="popup">Popup.</param>
	static GameObject CreateToggleBox(Vector2 boxSize, Vector2 toggleSize, float border, PopupCloudStorageExtended popup) {
		// Builds the on/off row: a tinted box, an "off" label left of the toggle, an "on" label
		// right of it, and the Toggle itself, and stores the labels and Toggle on the popup.
		GameObject carrier = new GameObject("ToggleBox");
		
		StretchBox boxStretchBox = new StretchBox(boxSize.x, boxSize.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		boxStretchBox.gameObject.transform.parent = carrier.transform;
		boxStretchBox.SetColor(new Color(254.0f / 255.0f, 254.0f / 255.0f, 218.0f / 255.0f, 1.0f));

		//Create background box text off
		bool toggleState = (Config.CloudStoragePopupShown) ? Config.AllowCloudStorage : true;
		// Before the popup has ever been shown the toggle starts on, matching the first-call flags
		// set later in Create. The active side's label gets the TextToggledOn material and the
		// other side gets TextToggledOff.
		Material txtOffMat = toggleState ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn();
		GameObject textOffCarrier = new GameObject("TextOff");
		popup.textBoxOff = textOffCarrier.AddComponent<CCText>();
		popup.textBoxOff.transform.parent = carrier.transform;
		popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		string txtOff = galrerel.Language.Get("T_NOTIFICATION_OFF");
		popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
		popup.textBoxOff.Text = galrerel.Language.Get(txtOff);
		popup.textBoxOff.GetComponent<Renderer>().sharedMaterial = txtOffMat;
		// The bitmap font is looked up from the chosen material, so label font and material stay
		// paired.
		popup.textBoxOff.Font = BitmapManager.GetFont(txtOffMat);
		popup.textBoxOff.Color = Color.white;
		
		// Each label may take half the box width minus half the toggle width; with box 2.0 wide
		// and toggle 0.5 that is 0.75 by 0.099.
		Vector2 containerOff = new Vector2(boxSize.x * 0.5f - toggleSize.x * 0.5f, boxSize.y * 0.33f);
		FitTextBoxInSpace(popup.textBoxOff, containerOff.x, containerOff.y, FONT_SIZE_TEXT);
		// LineHeight is set after fitting and is used in the vertical centering below.
		popup.textBoxOff.LineHeight = 1.075f;

		//Create background box text on
		Material txtOnMat = toggleState ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff();
		GameObject textOnCarrier = new GameObject("TextOn");
		popup.textBoxOn = textOnCarrier.AddComponent<CCText>();
		popup.textBoxOn.transform.parent = carrier.transform;
		popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		string txtOn = galrerel.Language.Get("T_NOTIFICATION_ON");
		popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
		popup.textBoxOn.Text = galrerel.Language.Get(txtOn);
		popup.textBoxOn.GetComponent<Renderer>().sharedMaterial = txtOnMat;
		popup.textBoxOn.Font = BitmapManager.GetFont(txtOnMat);
		popup.textBoxOn.Color = Color.white;

		Vector2 containerOn = new Vector2(boxSize.x * 0.5f - toggleSize.x * 0.5f, boxSize.y * 0.33f);
		FitTextBoxInSpace(popup.textBoxOn, containerOn.x, containerOn.y, FONT_SIZE_TEXT);
		popup.textBoxOn.LineHeight = 1.075f;

		//Correct text height
		float textHeight = Mathf.Min(textOnCarrier.transform.localScale.y, textOffCarrier.transform.localScale.y);
		// Both labels take the smaller of their two fitted scales so "on" and "off" appear the
		// same size.
		textOnCarrier.transform.localScale = Vector3.one * textHeight;
		textOffCarrier.transform.localScale = Vector3.one * textHeight;
		
		//Correct text position
		textOffCarrier.transform.localPosition = new Vector3(boxSize.x * 0.5f - 0.575f * toggleSize.x, boxSize.y * 0.5f - 0.5f * popup.textBoxOff.LineHeight * textHeight, -0.075f);
		// Labels sit 0.575 toggle widths either side of center, so with toggle width 0.5 they end
		// at x 0.7125 and begin at 1.2875, and bottom-anchored text is dropped by half its scaled
		// line height to center it vertically.
		textOnCarrier.transform.localPosition = new Vector3(boxSize.x * 0.5f + 0.575f * toggleSize.x, boxSize.y * 0.5f - 0.5f * popup.textBoxOn.LineHeight * textHeight, -0.075f);
		
		//Create toggle
		Color availableColor = new Color(196.0f / 255.0f, 196.0f / 255.0f, 143.0f / 255.0f, 1.0f);
		// These colors, the sprites, the initial state and ToggleSwitch as callback go into
		// Toggle.Init; 12000 matches the input priority of the snapshot buttons.
		Color unavailableColor = new Color(110.0f / 255.0f, 159.0f / 255.0f, 202.0f / 255.0f, 1.0f);
		Color touchedColor = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1.0f);
		
		GameObject togggleCarrier = new GameObject("Toggle");
		popup.mToggle = togggleCarrier.AddComponent<Toggle>();
		
		// The thumb sprite reflects the same initial state as the label materials.
		Sprite toggleSprite = (toggleState) ? PopupConfiguration.CloudStorageOn() : PopupConfiguration.CloudStorageOff();
		//Create toggle with border width and border height
		popup.mToggle.Init(new Vector2(boxSize.x * 0.5f - toggleSize.x * 0.5f, boxSize.y * 0.25f), toggleSize, 12000f, boxSize.y * FONT_SIZE_TEXT,
		                   PopupConfiguration.SettingsProgressbarBackground(), availableColor,
		                   PopupConfiguration.SettingsProgressbarBackground(), unavailableColor,
		                   PopupConfiguration.SettingsProgressbarThumb(), touchedColor, toggleSprite, toggleState, PopupConfiguration.CloudStorageToggleMaterial(), popup.ToggleSwitch);
		
		//Correct toggle position
		togggleCarrier.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
		// Setting parent keeps the world position, and the carrier is still at the origin, so the
		// local offset set just before survives the reparenting.
		togggleCarrier.transform.parent = carrier.transform;
		
		return carrier;
	}
	
	/// <summary>
	/// Toggles the switch.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void ToggleSwitch(bool enable) {
		// The choice is persisted first, because RequestSnapshots, reached through
		// OnSwitchToggled, checks Config.AllowCloudStorage.
		Config.AllowCloudStorage = enable;

		//Toggle text materials
		if (enable) {
			// The labels exist only in no-conflict popups, hence the null checks.
			if (textBoxOn != null) {
				textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
			}
			if (textBoxOff != null) {
				textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
			}
		} else {
			if (textBoxOn != null) {
				textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
			}
			if (textBoxOff != null) {
				textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
			}
		}
		
		// Pushes the new state into the snapshot area as well as the labels.
		OnSwitchToggled(enable);
	}
	
	/// <summary>
	/// Raises the switch toggled event.
	/// </summary>
	/// <param name='enable'>
	/// Enable.
	/// </param>
	void OnSwitchToggled(bool enable) {
		//Only enable in unambiguous situations
		if ((mInitialized) &&
			(conflictType == CloudStorageManager.ConflictType.None)) {
			// Acts only after Create finished and only without a conflict; either way both buttons
			// are hidden first.
			UpdateButtons(false);
			//Request snapshots
			if (enable) {
				// Turning on asks for fresh snapshots and covers the cloud box with a spinner.
				RequestSnapshots();
			} else {
				// Turning off puts "---" over the cloud box, which makes its overlay opaque.
				CreateSnapshotMessage("---");
			
				// Spinners stop without touching overlays, so the cloud box keeps the "---" cover
				// just set.
				mSnapshotBoxCloud.ToggleSpinner(false, false);
				mSnapshotBoxLocal.ToggleSpinner(false, false);
			}
		}
	}
	
	/// <summary>
	/// Updates the snapshot box.
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	public void UpdateSnapshotBox(PopupQueue.PopupCloudStorageExtendedParameters param) {
		// Fills both boxes from the snapshots in param; a null snapshot leaves all of its fields
		// as empty strings, so its labels are cleared.
		string localDate = string.Empty;
		string localTime = string.Empty;
		string localSheep = string.Empty;
		string localGem = string.Empty;
		string localDevice = string.Empty;
		if (param.local != null) {
			param.local.GetString(out localDate, out localTime, out localSheep, out localGem, out localDevice);
		}
		mSnapshotBoxLocal.dateLabel.Text = localDate;
		mSnapshotBoxLocal.timeLabel.Text = localTime;
		mSnapshotBoxLocal.sheepLabel.Text = localSheep;
		mSnapshotBoxLocal.gemLabel.Text = localGem;

		string remoteDate = string.Empty;
		string remoteTime = string.Empty;
		string remoteSheep = string.Empty;
		string remoteGem = string.Empty;
		string remoteDevice = string.Empty;
		if (param.remote != null) {
			param.remote.GetString(out remoteDate, out remoteTime, out remoteSheep, out remoteGem, out remoteDevice);
		}

		mSnapshotBoxCloud.dateLabel.Text = remoteDate;
		mSnapshotBoxCloud.timeLabel.Text = remoteTime;
		mSnapshotBoxCloud.sheepLabel.Text = remoteSheep;
		mSnapshotBoxCloud.gemLabel.Text = remoteGem;
		
		// Names longer than 15 characters become their first 12 characters plus "...", 15 in all;
		// a name of exactly 15 stays whole.
		if (localDevice.Length > 15) {
			localDevice = localDevice.Substring(0, 12);
			localDevice += "...";
		}
		
		if (remoteDevice.Length > 15) {
			remoteDevice = remoteDevice.Substring(0, 12);
			remoteDevice += "...";
		}
		
		// The device labels are UI.Text, so they use the lowercase text property.
		mSnapshotBoxLocal.deviceLabel.text = localDevice;
		mSnapshotBoxCloud.deviceLabel.text = remoteDevice;

		//Disable spinner
		mSnapshotBoxLocal.ToggleSpinner(false, false);
		// Spinners stop but overlays are left for the decision below.
		mSnapshotBoxCloud.ToggleSpinner(false, false);

		//Display either snapshot data or message
		if (!string.IsNullOrEmpty(remoteDate) &&
			!string.IsNullOrEmpty(remoteTime) &&
			!string.IsNullOrEmpty(remoteSheep) &&
			!string.IsNullOrEmpty(remoteGem) &&
			!string.IsNullOrEmpty(remoteDevice)) {
			// When a message was shown, both overlays are cleared at once; the fading calls that
			// follow then find alpha already 0 and return without fading.
			if (mSnapshotNotification != null) {
				Destroy(mSnapshotNotification.gameObject);
				mSnapshotBoxLocal.overlayBox.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
				mSnapshotBoxCloud.overlayBox.SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
			}

			// Without a message, an opaque overlay is set to 1 and fades out over half a second,
			// and an overlay already at 0 is left alone.
			mSnapshotBoxCloud.ToggleOverlay(false, true);
			mSnapshotBoxLocal.ToggleOverlay(false, true);
			// The cloud button shows only when every remote field, device included, is filled.
			UpdateButton(mSnapshotBoxCloud, true);
		} else {
			// Any empty remote field leaves the cloud box covered with the no-save message and its
			// button unchanged.
			CreateSnapshotMessage(galrerel.Language.Get("T_CLOUD_NO_SAVE"));
		}
		// The local button is shown in every case.
		UpdateButton(mSnapshotBoxLocal, true);

		//Update toggle state
		mToggle.UpdateButtonToggle(true);

		//Toggle text materials
		textBoxOff.GetComponent<Renderer>().material = Config.AllowCloudStorage ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn();
		// Restores the label materials from the stored setting, undoing the all-off look that
		// UploadToCloud and DownloadFromCloud set while a transfer runs.
		textBoxOn.GetComponent<Renderer>().material = Config.AllowCloudStorage ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		//Display spinners for snapshot boxes
		UpdateSnapshotBox(mSnapshotBoxLocal);
		// Overload resolution picks UpdateSnapshotBox(SnapshotBox) for these fields, not the
		// parameter overload, so both boxes advance their spinner and fade each frame.
		UpdateSnapshotBox(mSnapshotBoxCloud);
	}

	/// <summary>
	/// Updates the snapshot box.
	/// </summary>
	/// <param name="box">Box.</param>
	void UpdateSnapshotBox(SnapshotBox box) {
		// Only an active spinner turns, at -180 degrees per second, which is half a turn per
		// second.
		if (box.spinner != null &&
			box.spinner.activeSelf) {
			//Rotate spinner
			float newRotation = -180.0f * RealTimesystem.RealDeltaTime;
			box.spinner.transform.Rotate(Vector3.forward, newRotation);
		}
		if (box.overlayFade != 0.0f) {
			//Fade out
			Color overlayCol = box.overlayBox.GetColor();
			// Alpha moves by overlayFade per second; the step is not clamped, so it may end a
			// little past 0 or 1.
			overlayCol.a = overlayCol.a + box.overlayFade * RealTimesystem.RealDeltaTime;
			box.overlayBox.SetColor(overlayCol);
			//Remove fading after endgame is reached
			if (overlayCol.a <= 0.0f ||
				overlayCol.a >= 1.0f) {
				// Crossing either end stops the fade; ToggleOverlay's guard accepts those
				// overshoot values as already at target.
				box.overlayFade = 0.0f;
			}
		}
	}

	/// <summary>
	/// Creates the snapshot box.
	/// </summary>
	/// <returns>The snapshot box.</returns>
	/// <param name="size">Size.</param>
	/// <param name="border">Border.</param>
	/// <param name="localSnapshot">If set to <c>true</c> local snapshot.</param>
	/// <param name="conflictType">Conflict type.</param>
	static GameObject CreateSnapshotBox(GameObject canvas, Vector2 size, float border, SnapshotData snapshotData, CloudStorageManager.ConflictType conflictType, bool localSnapshot, PopupCloudStorageExtended popup) {
		//Create carrier
		GameObject carrier = new GameObject("SnapshotBox");
		
		//Create stretch box
		StretchBox backgroundStretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		// The background is opaque white; the overlay below matches its shape and starts fully
		// transparent.
		backgroundStretchBox.gameObject.transform.parent = carrier.transform;
		backgroundStretchBox.SetColor(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1.0f));

		// The overlay sits 0.2 nearer in z so it can cover the box's labels when made opaque.
		StretchBox overlayStretchBox = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		overlayStretchBox.gameObject.transform.parent = carrier.transform;
		overlayStretchBox.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.2f);
		overlayStretchBox.SetColor(new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 0.0f));
		
		//Create spinner
		GameObject spinnerCarrier = new GameObject("Spinner");
		// The spinner is a child of the overlay, centered in the box at a fifth of its sprite
		// size, and starts inactive.
		SpriteRenderer spinnerRenderer = spinnerCarrier.AddComponent<SpriteRenderer>();
		spinnerRenderer.sprite = PopupConfiguration.CloudStorageSpinner();
        spinnerCarrier.transform.parent = overlayStretchBox.gameObject.transform;
        spinnerCarrier.transform.localPosition = new Vector3(0.5f * size.x, 0.5f * size.y, -0.2f);
		spinnerCarrier.transform.localScale = Vector3.one * 0.2f;
		spinnerCarrier.layer = LayerMask.NameToLayer("UI");
		//Disable spinner render
		spinnerCarrier.SetActive(false);

		string date = string.Empty;
		string time = string.Empty;
		string sheep = string.Empty;
		string gem = string.Empty;
		string device = string.Empty;

		// A null snapshot leaves all five fields empty.
		if (snapshotData != null) {
			snapshotData.GetString(out date, out time, out sheep, out gem, out device);
		}

		// Only the cloud box can start covered: any empty cloud field makes its overlay opaque,
		// while the local box always shows its data.
		bool invisible = (!localSnapshot) &&
						 	(string.IsNullOrEmpty(date) ||
							 string.IsNullOrEmpty(time) ||
							 string.IsNullOrEmpty(sheep) ||
							 string.IsNullOrEmpty(gem) ||
							 string.IsNullOrEmpty(device));
		
		if (invisible) {
			overlayStretchBox.SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
		}
		
		//Create title text
		string bt = string.Empty;
		// Title text depends on the conflict type: no or local conflict gives local and cloud
		// titles, a remote conflict gives the numbered "A" and "B" titles.
		switch (conflictType) {
			case CloudStorageManager.ConflictType.Local:
			case CloudStorageManager.ConflictType.None:
				bt = (localSnapshot) ? galrerel.Language.Get("T_CLOUD_SAVE_LOCAL") : galrerel.Language.Get("T_CLOUD_SAVE_CLOUD");
				break;
			case CloudStorageManager.ConflictType.Remote:
				bt = (localSnapshot) ? galrerel.Language.GetStringWithParams(new string[] { "T_CLOUD_CONFLICT_SAVE", "number", "A" }) : galrerel.Language.GetStringWithParams(new string[] { "T_CLOUD_CONFLICT_SAVE", "number", "B" });
				break;
		}
		
		// titleRatio is a fraction of the box height; boxRatio and its later steps of 0.13 are
		// absolute distances below the title line.
		float titleRatio = 0.90f;
		float boxRatio = 0.19f;
		float symbolScale = 1.1f;

		//Create title
		GameObject titleCarrier = new GameObject("Title");
		// Titles use the challenge title material and do not wrap, so FitTextBoxInSpace shrinks
		// them to fit.
		CCText title = Helper.CreateText(titleCarrier, GlobalGameObjects.PopupProvider.materialChallengeTitle, bt);
		title.Alignment = CCText.AlignmentMode.Center;
		title.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		title.WordWrap = false;
		// The title is fitted to 80 percent of the box width and 0.25 units of height.
		FitTextBoxInSpace(title, size.x * 0.8f, 0.25f, 0.125f);
		title.transform.parent = carrier.transform;
		title.transform.localPosition = new Vector3(0.5f * size.x, size.y * titleRatio, -0.25f);
		//Scale labels if necessary
		popup.mMaxTitleScale = Mathf.Min(popup.mMaxTitleScale, title.transform.localScale.x);
		//Create title shadow
		GameObject titleShadow = Helper.CreateTextShadow(title.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0.0f, -0.01f), 0.0f, new Color(0.133f, 0.314f, 0.455f, 1.0f));
		// The running minimum covers title and shadow in both boxes; Create applies it to every
		// entry of mTitleLabels.
		popup.mMaxTitleScale = Mathf.Min(popup.mMaxTitleScale, titleShadow.transform.localScale.x);
		
		// The title and its shadow both go into the list, so they stay the same size.
		mTitleLabels.Add(title.transform);
		mTitleLabels.Add(titleShadow.transform);

		//Create data texts
		//Date
		GameObject dateCarrier = new GameObject("DateText");
		// Data rows are left-anchored at 27.5 percent of the box width, leaving room for the icon
		// on their left.
		CCText dateText = Helper.CreateText(dateCarrier, PopupConfiguration.CloudStorageMaterial(), date);
		dateText.Alignment = CCText.AlignmentMode.Left;
		dateText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		dateText.WordWrap = false;
		// Example rows for a 1.05 by 1.06 box: title at y 0.954, date at 0.764, time at 0.634,
		// sheep and gem at 0.504, device at 0.374.
		FitTextBoxInSpace(dateText, size.x * 0.625f, 0.15f, 0.15f);
		dateText.transform.parent = carrier.transform;
		dateText.transform.localPosition = new Vector3(size.x * 0.275f, size.y * titleRatio - boxRatio, -0.15f);
		//Scale labels if necessary
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, dateText.transform.localScale.x);

		//Date icon
		GameObject dateIconCarrier = new GameObject("DateIcon");
		// Each icon is a child of its text, so it moves and scales with the text's fitted scale.
		SpriteRenderer dateIconRenderer = dateIconCarrier.AddComponent<SpriteRenderer>();
		dateIconRenderer.sprite = PopupConfiguration.CloudStorageDateIcon();
		dateIconCarrier.transform.parent = dateText.transform;
		// The offset of -1.1 is in the text's local units, placing the icon left of the text's
		// anchor.
		dateIconCarrier.transform.localPosition = new Vector3(-1.1f, 0.0f, 0.0f);
		dateIconCarrier.transform.localScale = Vector3.one * symbolScale;
		
		//Time
		boxRatio += 0.13f;
		// Each further row steps boxRatio by 0.13 before it is placed.
		GameObject timeCarrier = new GameObject("TimeText");
		CCText timeText = Helper.CreateText(timeCarrier, PopupConfiguration.CloudStorageMaterial(), time);
		timeText.Alignment = CCText.AlignmentMode.Left;
		timeText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		timeText.WordWrap = false;
		// Each row's fitted scale enters mMaxDataScale, which Create applies to every data row in
		// both boxes.
		FitTextBoxInSpace(timeText, size.x * 0.625f, 0.13f, 1.0f);
		timeText.transform.parent = carrier.transform;
		timeText.transform.localPosition = new Vector3(size.x * 0.275f, size.y * titleRatio - boxRatio, -0.15f);
		//Scale labels if necessary
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, timeText.transform.localScale.x);
		//Time icon
		dateIconCarrier = new GameObject("TimeIcon");
		dateIconRenderer = dateIconCarrier.AddComponent<SpriteRenderer>();
		dateIconRenderer.sprite = PopupConfiguration.CloudStorageTimeIcon();
		dateIconCarrier.transform.parent = timeText.transform;
		dateIconCarrier.transform.localPosition = new Vector3(-1.1f, 0.0f, 0.0f);
		dateIconCarrier.transform.localScale = Vector3.one * symbolScale;
		
		//Sheep
		boxRatio += 0.13f;
		// Sheep and gem share one row, each limited to 35 percent of the box width.
		GameObject sheepCarrier = new GameObject("SheepText");
		CCText sheepText = Helper.CreateText(sheepCarrier, PopupConfiguration.CloudStorageMaterial(), sheep);
		sheepText.Alignment = CCText.AlignmentMode.Left;
		sheepText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		sheepText.WordWrap = false;
		FitTextBoxInSpace(sheepText, size.x * 0.35f, 0.3f, 1.0f);
		sheepText.transform.parent = carrier.transform;
		sheepText.transform.localPosition = new Vector3(size.x * 0.275f, size.y * titleRatio - boxRatio, -0.15f);
		//Scale labels if necessary
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, sheepText.transform.localScale.x);
		//Sheep icon
		dateIconCarrier = new GameObject("SheepIcon");
		dateIconRenderer = dateIconCarrier.AddComponent<SpriteRenderer>();
		dateIconRenderer.sprite = PopupConfiguration.CloudStorageSheepIcon();
		dateIconCarrier.transform.parent = sheepText.transform;
		dateIconCarrier.transform.localPosition = new Vector3(-1.1f, 0.0f, 0.0f);
		dateIconCarrier.transform.localScale = Vector3.one * symbolScale;

		//Gem
		GameObject gemCarrier = new GameObject("GemText");
		// No boxRatio step here, so gem shares the sheep row at 58 percent of the box width.
		CCText gemText = Helper.CreateText(gemCarrier, PopupConfiguration.CloudStorageMaterial(), gem);
		gemText.Alignment = CCText.AlignmentMode.Left;
		gemText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		gemText.WordWrap = false;
		FitTextBoxInSpace(gemText, size.x * 0.35f, 0.3f, 1.0f);
		gemText.transform.parent = carrier.transform;
		// Placed 0.609 units from the left for a 1.05-wide box.
		gemText.transform.localPosition = new Vector3(size.x * 0.58f, size.y * titleRatio - boxRatio, -0.15f);
		//Scale labels if necessary
		popup.mMaxDataScale = Mathf.Min(popup.mMaxDataScale, gemText.transform.localScale.x);
		//Gem icon
		dateIconCarrier = new GameObject("GemIcon");
		dateIconRenderer = dateIconCarrier.AddComponent<SpriteRenderer>();
		dateIconRenderer.sprite = PopupConfiguration.CloudStorageGemIcon();
		dateIconCarrier.transform.parent = gemText.transform;
		// A shorter offset than the other icons keeps this one clear of the sheep text.
		dateIconCarrier.transform.localPosition = new Vector3(-0.725f, 0.0f, 0.0f);
		dateIconCarrier.transform.localScale = Vector3.one * symbolScale;

		//Platform
		boxRatio += 0.13f;

		// The device name is a UI.Text on the canvas, not a CCText in the box, so Create positions
		// it separately once both boxes exist.
		GameObject deviceCarrier = new GameObject("Device");
		UI.Text deviceText = deviceCarrier.AddComponent<UI.Text>();
		// Font, color, size and material all come from CloudStorageExtendedConfig, not from the
		// materials used for the other rows.
		deviceText.fontSize = (int)PopupConfiguration.CloudStorageExtendedConfig().DeviceFontSize;
		deviceText.font = PopupConfiguration.CloudStorageExtendedConfig().DeviceFont;
		deviceText.color = PopupConfiguration.CloudStorageExtendedConfig().DeviceColor;
		deviceText.alignment = TextAnchor.MiddleLeft;
		deviceText.material = PopupConfiguration.CloudStorageExtendedConfig().DeviceMaterial;
		deviceText.text = device;
		// The UI.Text lives under the canvas, so moving the box does not move it.
		deviceCarrier.transform.SetParent(canvas.transform);
		deviceCarrier.transform.localScale = Vector3.one;
		deviceCarrier.GetComponent<RectTransform>().sizeDelta = PopupConfiguration.CloudStorageExtendedConfig().DeviceSize;

		// An empty carrier holds the device icon inside the box, in the row position the device
		// text would take.
		GameObject deviceIconCarrier = new GameObject("DeviceIconCarrier");
		deviceIconCarrier.transform.parent = carrier.transform;
		deviceIconCarrier.transform.localPosition = new Vector3(size.x * 0.275f, size.y * titleRatio - boxRatio, -0.15f);


		//Device icon
		dateIconCarrier = new GameObject("DeviceIcon");
		dateIconRenderer = dateIconCarrier.AddComponent<SpriteRenderer>();
		dateIconRenderer.sprite = PopupConfiguration.CloudStorageDeviceIcon();
		dateIconCarrier.transform.parent = deviceIconCarrier.transform;
		dateIconCarrier.transform.localPosition = new Vector3(-1.1f, 0.0f, 0.0f);
		dateIconCarrier.transform.localScale = Vector3.one * symbolScale;

		// The icon carrier is scaled with the data rows, but the UI.Text device label is not in
		// this list.
		mDataLabels.Add(dateText.transform);
		mDataLabels.Add(timeText.transform);
		mDataLabels.Add(sheepText.transform);
		mDataLabels.Add(gemText.transform);
		mDataLabels.Add(deviceIconCarrier.transform);


		// The box object collects the labels, overlay and spinner for later state changes.
		SnapshotBox snapshotBox = new SnapshotBox();
		snapshotBox.backgroundBox = backgroundStretchBox;
		snapshotBox.dateLabel = dateText;
		snapshotBox.timeLabel = timeText;
		snapshotBox.sheepLabel = sheepText;
		snapshotBox.gemLabel = gemText;
		snapshotBox.deviceLabel = deviceText;
		snapshotBox.overlayBox = overlayStretchBox;
		snapshotBox.spinner = spinnerCarrier;
		//Make overlay part of background, for easier positioning
		snapshotBox.overlayBox.gameObject.transform.SetParent(snapshotBox.backgroundBox.gameObject.transform);
		snapshotBox.overlayBox.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

		// The box must be stored here, before CreateTextButton, because that method writes its
		// button fields into this stored box.
		if (localSnapshot) {
			popup.mSnapshotBoxLocal = snapshotBox;
		} else {
			popup.mSnapshotBoxCloud = snapshotBox;
		}
		
		//Create choose content button
		GameObject button = CreateTextButton(new Vector2(size.x * 0.90f, 0.2f), conflictType, localSnapshot, popup);
		// The button is centered horizontally near the box bottom; larger border values move it
		// down.
		button.transform.parent = carrier.transform;
		button.transform.localPosition = new Vector3(0.5f* size.x, 0.2f - 0.33f * border, -1.0f);

		return carrier;
	}

	/// <summary>
	/// Creates the text button.
	/// </summary>
	/// <returns>The text button.</returns>
	/// <param name="buttonSize">Button size.</param>
	/// <param name="conflictType">Conflict type.</param>
	/// <param name="localSnapshot">If set to <c>true</c> local snapshot.</param>
	/// <param name="popup">Popup.</param>
	static GameObject CreateTextButton(Vector2 buttonSize, CloudStorageManager.ConflictType conflictType, bool localSnapshot, PopupCloudStorageExtended popup) {
		//Enable per instance material change
		Material buttonMat = new Material(PopupConfiguration.CloudStorageButtonMaterial());

		//Create box
		GameObject buttonCarrier = new GameObject("Button");
		buttonCarrier.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0.0f);

		// The box is offset by half its width and 53 percent of its height so it surrounds the
		// carrier origin, where the collider below is centered.
		StretchBox foreground = new StretchBox(buttonSize.x, buttonSize.y, 0.185f, PopupConfiguration.SettingsProgressbarThumb(), buttonMat, false);
		foreground.gameObject.transform.parent = buttonCarrier.transform;
		foreground.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.53f, 0.0f);

		//Create labels
		GameObject labelCarrier = new GameObject("Label");
		// The label is centered inside the box and placed 0.1 nearer in z.
		labelCarrier.transform.parent = foreground.gameObject.transform;
		labelCarrier.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.55f, -0.1f);
		string str = string.Empty;
		// No or local conflict gives upload and download texts; a remote conflict reuses the
		// numbered "A" and "B" strings from the titles.
		switch (conflictType) {
			case CloudStorageManager.ConflictType.Local:
			case CloudStorageManager.ConflictType.None:
				str = (localSnapshot) ? galrerel.Language.Get("T_CLOUD_UPLOAD") : galrerel.Language.Get("T_CLOUD_DOWNLOAD");
				break;
			case CloudStorageManager.ConflictType.Remote:
				str = (localSnapshot) ? galrerel.Language.GetStringWithParams(new string[] { "T_CLOUD_CONFLICT_SAVE", "number", "A" }) : galrerel.Language.GetStringWithParams(new string[] { "T_CLOUD_CONFLICT_SAVE", "number", "B" });
				break;
		}
		
		CCText textLabel = Helper.CreateText(labelCarrier, PopupConfiguration.CloudStorageButtonTextMaterial(), str);
		// The label is fitted to 85 percent of the button in both directions.
		FitTextBoxInSpace(textLabel, buttonSize.x * 0.85f, buttonSize.y * 0.85f, 1.0f);
		//Scale labels if necessary
		popup.mMaxButtonScale = Mathf.Min(popup.mMaxTitleScale, textLabel.transform.localScale.x);
		// Both label and shadow are listed so Create scales them together with mMaxButtonScale.
		mButtonLabels.Add(textLabel.transform);

		//Create shadow
		GameObject labelShadow = Helper.CreateTextShadow(labelCarrier, PopupConfiguration.CloudStorageButtonTextMaterial(), new Vector2(0.0f, -0.01f), 0.0f, new Color(0.133f, 0.314f, 0.455f, 1.0f));
		//Scale labels if necessary
		popup.mMaxButtonScale = Mathf.Min(popup.mMaxTitleScale, labelShadow.transform.localScale.x);
		mButtonLabels.Add(labelShadow.transform);
		
		// Button parts are stored on whichever box is being built; UpdateButton fades them in and
		// out.
		if (localSnapshot) {
			popup.mSnapshotBoxLocal.buttonBox = foreground;
			popup.mSnapshotBoxLocal.buttonTextLabel = textLabel;
			popup.mSnapshotBoxLocal.buttonTextShadowLabel = labelShadow.GetComponent<CCText>();
		} else {
			popup.mSnapshotBoxCloud.buttonBox = foreground;
			popup.mSnapshotBoxCloud.buttonTextLabel = textLabel;
			popup.mSnapshotBoxCloud.buttonTextShadowLabel = labelShadow.GetComponent<CCText>();
		}

		//Create input button
		BoxCollider bc = buttonCarrier.AddComponent<BoxCollider>();
		// The collider covers the whole button and sits 0.2 nearer in z; UpdateButton turns it on
		// and off together with the button's visibility.
		bc.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
		bc.center = new Vector3(0.0f, 0.0f, -0.2f);
		
		ModularInputHandler mih = buttonCarrier.AddComponent<ModularInputHandler>();
		// Priority 12000, the same value the toggle passes to Init.
		mih.SetPriority(12000f);
		
		ButtonInputHandler bih = buttonCarrier.AddComponent<ButtonInputHandler>();
		// The conflict type and side pick exactly one action: no conflict uploads from the local
		// button and downloads from the cloud button, and each conflict type calls the matching
		// resolve method.
		switch (conflictType) {
			case CloudStorageManager.ConflictType.None:
				if (localSnapshot) {
					bih.OnInputEnd += popup.UploadToCloud;
				} else {
					bih.OnInputEnd += popup.DownloadFromCloud;
				}
				break;
			case CloudStorageManager.ConflictType.Local:
				if (localSnapshot) {
					bih.OnInputEnd += popup.ResolveLocalConflictWithLocal;
				} else {
					bih.OnInputEnd += popup.ResolveLocalConflictWithCloud;
				}
				break;
			case CloudStorageManager.ConflictType.Remote:
				if (localSnapshot) {
					bih.OnInputEnd += popup.ResolveCloudConflictWithLocal;
				} else {
					bih.OnInputEnd += popup.ResolveCloudConflictWithCloud;
				}
				break;
		}

		return buttonCarrier;
	}

	/// <summary>
	/// Gets the position for root object.
	/// </summary>
	/// <returns>The position for root object.</returns>
	protected override Vector3 GetPositionForRootObject() {
		// The root position is the target position stored by Create.
		return screenPosition;
	}

	/// <summary>
	/// Creates the background with text.
	/// </summary>
	/// <returns>The background with text.</returns>
	/// <param name="size">Size.</param>
	/// <param name="text">Text.</param>
	/// <param name="borderDistance">Border distance.</param>
	protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance) {
		// Builds a speech-bubble box with one centered text label; the border is a fraction of the
		// width from StretchBoxBorderSize.
		GameObject popup = new GameObject("Popup_CloudStorageResolve");

		//Create speech bubble
		float borderRatio = PopupConfiguration.StretchBoxBorderSize();
		StretchBox stretchBox = new StretchBox(
			size.x,
			size.y,
			borderRatio * size.x,
			PopupConfiguration.SpeechbubbleStretchbox(),
			PopupConfiguration.EnvironmentTitleMaterial(),
			true
		);
		stretchBox.gameObject.transform.parent = popup.transform;
		
		//Create text label
		GameObject textCarrier = new GameObject("TextboxCarrier");
        CCText text_label = textCarrier.AddComponent<CCText>();
		text_label.transform.parent = popup.transform;

		text_label.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		text_label.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		SetUpTextBox(text_label, text, GlobalGameObjects.PopupProvider.materialText);
		text_label.LineHeight = 1.0f;
		Material new_mat = new Material(GlobalGameObjects.PopupProvider.materialSpeechBubble);
		text_label.GetComponent<Renderer>().material = new_mat;
		Vector3 upperLeft = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		// Converts borderRatio * size.x, read as a screen y in pixels, into a world height by
		// subtracting the world y of screen zero.
		Vector3 borderPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0.0f, borderRatio * size.x, 0.0f));
		//Scale to 40pct
		FitTextBoxInSpace(text_label, size.x * 0.8f, 0.4f * size.y, 0.15f);
		float borderDistanceInPixels = borderPos.y - upperLeft.y;
		// The label is centered vertically in the top 55 percent of the box minus that border
		// height.
		float availableSpace = size.y * 0.55f - borderDistanceInPixels;
		text_label.gameObject.transform.localPosition = new Vector3(size.x / 2, size.y - availableSpace * 0.5f - borderDistanceInPixels, -0.1f);
		
		return popup;
	}

	/// <summary>
	/// Resolves the local conflict with local.
	/// </summary>
	public void ResolveLocalConflictWithLocal() {
		// Keeping the local save overwrites the cloud side, so the cloud box gets the spinner and
		// its message is removed; the overlay fades in.
		GlobalGameObjects.CloudStorageManager.ResolveLocalConflictWithLocal();
		UpdateButtons(false);
		mSnapshotBoxCloud.ToggleSpinner(true, true, true);
		if (mSnapshotNotification != null) {
			Destroy(mSnapshotNotification.gameObject);
		}
	}
	
	/// <summary>
	/// Resolves the local conflict with cloud.
	/// </summary>
	public void ResolveLocalConflictWithCloud() {
		// Choosing the cloud save changes the local side, so the local box gets the spinner.
		GlobalGameObjects.CloudStorageManager.ResolveLocalConflictWithCloud();
		UpdateButtons(false);
		mSnapshotBoxLocal.ToggleSpinner(true, true, true);
	}
	
	/// <summary>
	/// Resolves the cloud conflict with local.
	/// </summary>
	public void ResolveCloudConflictWithLocal() {
		// The local box carries the "A" label, so this resolves with A and shows the spinner over
		// the local box.
		GlobalGameObjects.CloudStorageManager.ResolveCloudConflictWithA();
		UpdateButtons(false);
		mSnapshotBoxLocal.ToggleSpinner(true, true, true);
	}
	
	/// <summary>
	/// Resolves the cloud conflict with cloud.
	/// </summary>
	public void ResolveCloudConflictWithCloud() {
		// The cloud box carries the "B" label; its spinner covers the cloud box, and any message
		// on it is removed.
		GlobalGameObjects.CloudStorageManager.ResolveCloudConflictWithB();
		UpdateButtons(false);
		mSnapshotBoxCloud.ToggleSpinner(true, true, true);
		
		if (mSnapshotNotification != null) {
			Destroy(mSnapshotNotification.gameObject);
		}
	}
	
	/// <summary>
	/// Updates the fade in.
	/// </summary>
	/// <param name="percentage">Percentage.</param>
	protected override void UpdateFadeIn(float percentage) {
		// The base always receives at least 0.001, so a percentage of 0 or below never reaches it.
		percentage = Mathf.Max(percentage, 0.001f);
		base.UpdateFadeIn(percentage);
	}
	
	/// <summary>
	/// Uploads to cloud.
	/// </summary>
	public void UploadToCloud() {
		// After starting the upload, the popup logs a manual-upload event.
		GlobalGameObjects.CloudStorageManager.UploadSavegame();
		//Track uploads
		GoogleAnalyticsHandler.LogEvent("CLOUD_STORAGE_UPDATE", "manual upload", 0);
		// The toggle is updated with false and both labels use the off material while the transfer
		// runs; UpdateSnapshotBox puts both back afterwards.
		mToggle.UpdateButtonToggle(false);
		textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		UpdateButtons(false);
		// The cloud box is the side that changes, so it gets the fading spinner and loses any
		// message shown on its overlay.
		mSnapshotBoxCloud.ToggleSpinner(true, true, true);
		if (mSnapshotNotification != null) {
			Destroy(mSnapshotNotification.gameObject);
		}
	}
	
	/// <summary>
	/// Downloads from cloud.
	/// </summary>
	public void DownloadFromCloud() {
		// Mirrors UploadToCloud, but the local box gets the spinner and any cloud message stays.
		GlobalGameObjects.CloudStorageManager.DownloadSavegame();
		//Track downloads
		GoogleAnalyticsHandler.LogEvent("CLOUD_STORAGE_UPDATE", "manual download", 0);
		mToggle.UpdateButtonToggle(false);
		textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		UpdateButtons(false);
		mSnapshotBoxLocal.ToggleSpinner(true, true, true);
	}
	
	/// <summary>
	/// Updates the buttons.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	void UpdateButtons(bool enable) {
		// Both buttons always change together.
		UpdateButton(mSnapshotBoxLocal, enable);
		UpdateButton(mSnapshotBoxCloud, enable);
	}

	/// <summary>
	/// Updates the button.
	/// </summary>
	/// <param name="box">Box.</param>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	void UpdateButton(SnapshotBox box, bool enable) {
		// The button carrier is the box's parent; it holds the collider and input handlers that
		// decide whether the button can be pressed.
		box.buttonBox.gameObject.transform.parent.GetComponent<BoxCollider>().enabled = enable;
		Color col = box.buttonBox.GetColor();
		// Hidden buttons are fully transparent and have their collider off, not greyed; box, text
		// and shadow all switch between alpha 0 and 1.
		col.a = enable ? 1 : 0;
		box.buttonBox.SetColor(col);

		col = box.buttonTextLabel.Color;
		col.a = enable ? 1 : 0;
		box.buttonTextLabel.Color = col;
		
		col = box.buttonTextShadowLabel.Color;
		col.a = enable ? 1 : 0;
		box.buttonTextShadowLabel.Color = col;
		
		//Move current gamepad selection, if disable button is interactable
		if (!enable &&
			(mInputHandler != null) &&
			(mInputHandler.GetClaimedGamepadIndex() >= 0)) {
			// When a claimed gamepad has the hidden button highlighted, highlight moves to the
			// close button so it does not stay on an invisible button.
			InputHandler buttonInputHandler = box.buttonBox.gameObject.transform.parent.GetComponent<InputHandler>();
			InputHandler currentHighlight = mInputHandler.GetHighlightedInputHandler();
			if (currentHighlight == buttonInputHandler) {
				//Jump to back button
				mInputHandler.HighlightInputHandler(mBackButtonInputHandler);
			}
		}
	}

	/// <summary>
	/// Creates the snapshot message.
	/// </summary>
	/// <param name="text">Text.</param>
	void CreateSnapshotMessage(string text) {
		// Only one message exists at a time; the old one is removed first.
		if (mSnapshotNotification != null) {
			Destroy(mSnapshotNotification.gameObject);
		}
		
		mSnapshotNotification = Helper.CreateText(new GameObject("Notification"), PopupConfiguration.CloudStorageMaterial(), text);
		// The message is always placed on the cloud box's overlay, whatever the text is about.
		mSnapshotNotification.transform.parent = mSnapshotBoxCloud.overlayBox.gameObject.transform;
		mSnapshotNotification.gameObject.layer = LayerMask.NameToLayer("UI");
		mSnapshotNotification.Alignment = CCText.AlignmentMode.Center;
		mSnapshotNotification.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		// Fitted to 80 by 60 percent of the stored box size and centered at 55 percent of its
		// height.
		FitTextBoxInSpace(mSnapshotNotification, mSnapshotBoxSize.x * 0.8f, mSnapshotBoxSize.y * 0.6f, 0.125f);
		mSnapshotNotification.transform.localPosition = new Vector3(0.5f * mSnapshotBoxSize.x, 0.55f * mSnapshotBoxSize.y, -0.25f);
		// The cloud overlay snaps opaque so the message covers that box's data.
		mSnapshotBoxCloud.ToggleOverlay(true, false);
	}

	/// <summary>
	/// Closes the popup.
	/// </summary>
	public override void ClosePopup() {
		// The observer is removed before the close callback runs and before the popup is removed.
		if (GlobalGameObjects.CloudStorageManager != null) {
			GlobalGameObjects.CloudStorageManager.RemoveObserver(this);
		}
		// Only ClosePopup runs the close callback; RemovePopup below skips it.
		if (mCloseCallback != null) {
			mCloseCallback(this);
		}
		Popup.RemovePopup(gameObject);
	}
	
	/// <summary>
	/// Removes the popup.
	/// </summary>
	public void RemovePopup() {
		// Same teardown as ClosePopup, but without the close callback.
		if (GlobalGameObjects.CloudStorageManager != null) {
			GlobalGameObjects.CloudStorageManager.RemoveObserver(this);
		}
		Popup.RemovePopup(gameObject);
	}
	
	/// <summary>
	/// Addpopups the input handler.
	/// </summary>
	/// <returns>The input handler.</returns>
	protected override PopupInputhandler AddPopupInputhandler() {
		// The handler is kept so UpdateButton can read and move gamepad highlight.
		mInputHandler = base.AddPopupInputhandler();
		return mInputHandler;
	}
	
	/// <summary>
	/// Gets the type of the conflict.
	/// </summary>
	/// <returns>The conflict type.</returns>
	public CloudStorageManager.ConflictType GetConflictType() {
		// Returns the conflict type set from the parameters in Create.
		return conflictType;
	}
}
