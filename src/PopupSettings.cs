/*
 * Builds the settings popup at runtime. Create reads which social and cloud-save modules are
 * active into static flags. It then builds the background, the right, left and optional bottom
 * button columns, the close button and a box with music and sound sliders, centres and scales the
 * tree on the UI camera, and moves every object to the UI layer. The static flags, buttonPress
 * included, are shared by all instances and reset on each Create, so they describe the latest
 * popup. Most button handlers check buttonPress, open another popup through PopupQueue or a
 * manager, and remove this one, while the sliders write volumes straight into Config.
 */
using UnityEngine;
using System;
using galrerel;

/// <summary>
/// Represents controller for settings popup.
/// </summary>
public class PopupSettings : Popup
{
	/// <summary>
	/// The screen position.
	/// </summary>
	private Vector3 screenPosition;
	
	/// <summary>
	/// The mScreenOffset.
	/// </summary>
	protected Vector3 mScreenOffset = Vector3.zero;

	/// <summary>
	/// The density scale.
	/// </summary>
	private static float densityScale;

	/// <summary>
	/// The mInputHandler.
	/// </summary>
	PopupInputhandler mInputHandler;

	/// <summary>
	/// The sound slider volume.
	/// </summary>
	private float soundSliderVolume = -1f;

	/// <summary>
	/// Determines whether this instance is main menu.
	/// </summary>
	private static bool isMainMenu;
	/// <summary>
	/// Set only in Create from the social module type and read by the button builders and handlers.
	/// Because these fields are static, a second settings popup would overwrite the values of the
	/// first.
	/// </summary>
	private static bool hasPlayServices;
	private static bool hasGameCenter;
	private static bool hasCloudSave;
	/// <summary>
	/// Static latch that lets only the first button action of a popup go through. Once a handler
	/// sets it, every other handler that checks it returns early until the next Create resets it.
	/// </summary>
	private static bool buttonPress = false;
	/// <summary>
	/// World-space size of the info button's renderer bounds, filled by GetRightButtons. The left
	/// and Game Center bottom layouts multiply it by scale, so it is zero until GetRightButtons has
	/// run.
	/// </summary>
	private Vector2 defaultButtonSize;

	private static Action bmi;
	/// <summary>
	/// Creates a new instance.
	/// </summary>
	/// <param name="param">Parameter.</param>
	public static Popup Create(PopupQueue.PopupSettingsParameters param)
	{
		// Time is stopped before any object is built. Pausing is also recorded on the popup
		// through mPauseGame below.
		if(param.ShouldPause)
		{
			Popup.StopTimeScale();
		}

		// Both flags compare the same module type, so at most one of hasPlayServices and
		// hasGameCenter is true. When Game Center wins, GetBottomButtons builds only its branch.
		hasPlayServices = SocialGamingManager.Instance.GetModuleType("DefaultModule") == "googleplay";
		hasGameCenter = SocialGamingManager.Instance.GetModuleType("DefaultModule") == "gamecenter";
		// Cloud save is decided by the cloud storage manager's own module and only adds the
		// saved-games button inside the Play Services branch.
		hasCloudSave = miberen.AbstractManager<galrerel.CloudStorageManager, miberen.CloudStorageConnector, galrerel.CloudStorageManager.Delegate>.Instance.GetModuleType("DefaultModule") == "googleplay";
		isMainMenu = param.isMainmenu;
		// Reset here because the latch is static and stays true after the previous popup's button
		// press closed it.
		buttonPress = false;

		// A taller panel leaves room for the bottom social button row. For example, with Play
		// Services the panel is 2.25 by 1.7, and without any social module it is 2.25 by 1.45.
		Vector2 size = (hasPlayServices || hasGameCenter) ? new Vector2(2.25f, 1.7f) : new Vector2(2.25f, 1.45f);

		float headlineOffset = size.y * 0.09f;

		// settings world coordinate system for pause button screen coordinate system
		// -> scale
		densityScale = ScreenData.densityScale;
		// Outside the main menu the density scale is multiplied by the available screen height, so
		// the popup grows with the usable height rather than staying at density scale alone.
		float scale = param.isMainmenu ? densityScale : Config.GetAvailableScreenHeight(true) * densityScale;
		
		// -> offset
		float border = GlobalGameObjects.UICamera
			.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0) )
				.y / 15.75f;

		// create popup
		int uiLayer = LayerMask.NameToLayer("UI");
		// The root and its children are built in local units of the size vector and scaled as a
		// whole at the end, so every layout value below is in unscaled popup units.
		GameObject root = CreateBackgroundWithHeadline(size, param.Headline, border, headlineOffset);
		root.layer = uiLayer;

		// add popup to root element
		PopupSettings popup = root.AddComponent<PopupSettings>();
		// Target must be set; its world position is what GetPositionForRootObject later returns to
		// the base class.
		popup.screenPosition = param.Target.transform.position;	
		popup.mPauseGame = param.ShouldPause;
		popup.mBlockInputs = true;

		// create right buttons object
		GameObject buttonsRight = popup.GetRightButtons(size, param.ShouldPause, border);
		// GetRightButtons, called just above, must run before the left and bottom builders because
		// it fills defaultButtonSize from the info button. Both carriers share the same top y,
		// size.y minus half the border.
		buttonsRight.transform.localPosition = new Vector3(buttonsRight.transform.localPosition.x, size.y - border * 0.5f, buttonsRight.transform.localPosition.z);
		buttonsRight.transform.parent = root.transform;

		// create left buttons object
		GameObject buttonsLeft = popup.GetLeftButtons(size, param.ShouldPause, border);
		buttonsLeft.transform.parent = root.transform;
		// The root is still at the origin with unit scale, so setting parent before or after
		// localPosition gives the same local result. Moving this after the final position and
		// scale are applied would change that.
		buttonsLeft.transform.localPosition = new Vector3(buttonsLeft.transform.localPosition.x, size.y - border * 0.5f, buttonsLeft.transform.localPosition.z);
		// create bottom buttons object
		if(hasGameCenter || hasPlayServices)
		{
			// Only built when a social module exists, matching the taller size chosen above.
			// GetBottomButtons positions its children itself and leaves its carrier at the origin.
			GameObject buttonsBottom = popup.GetBottomButtons(size, param.ShouldPause, border);
			buttonsBottom.transform.parent = root.transform;
		}

		// The close button is scaled to a quarter of the border, which depends on screen height
		// through the UI camera.
		float closeButtonSize = border * 0.25f;
		// The close button is parented to the popup and calls ClosePopup, so it goes through the
		// same CanProcessInputs and buttonPress checks.
		GameObject buttonClose = Popup.CreateCloseButton(PopupConfiguration.CloseButton(), popup.ClosePopup, popup.transform);
		
		// The border/6 inset is half the width of the border/3 square close box placed at size.x
		// minus border/3 in CreateBackgroundWithHeadline. The z of -0.05 puts it further along
		// negative z than the background boxes.
		buttonClose.transform.localPosition = new Vector3(size.x - border / 6f, size.y - border / 6f, -0.05f);
		buttonClose.transform.localScale = Vector3.one * closeButtonSize;

		// create slider stretch box
		Vector2 sliderSize = new Vector2(size.x * 0.5f, 0.65f);
		// FONT_SIZE_TEXT is what CreateSliderBox receives as its border argument.
		GameObject slider = CreateSliderBox(sliderSize, FONT_SIZE_TEXT, popup);
		slider.transform.parent = root.transform;
		// Centres the box horizontally and puts it under the top border. With size.x 2.25, the box
		// is 1.125 wide and starts at x 0.5625.
		slider.transform.localPosition = new Vector3((size.x - sliderSize.x) * 0.5f, size.y - sliderSize.y - border / 2f, -0.075f);

		
		// The screen centre is turned into a world point one unit in front of the UI camera.
		// Outside the main menu the ad height is removed first, so the popup centres in the area
		// above the ad.
		Vector3 pos = Vector3.zero;
		if(isMainMenu)
		{
			// In the main menu the full screen height is used because no ad height is subtracted.
			pos = GlobalGameObjects.UICamera.ScreenToWorldPoint(
				new Vector3( (Screen.width) * 0.5f, 
			            (Screen.height) * 0.5f, 
			            1) );
		}
		else{
			pos = GlobalGameObjects.UICamera.ScreenToWorldPoint(
				new Vector3( (Screen.width) * 0.5f, 
			            (Screen.height - Config.GetAdHeight(true) ) * 0.5f, 
			            1) );
		}
		
		// ignore height of msgBar
		// set popup position
		pos.x -= size.x * 0.5f * scale;
		// The root's origin is its lower-left corner, so half of the scaled size is subtracted to
		// centre the panel. For example, size 2.25 by 1.7 at scale 2 moves the origin left by 2.25
		// and down by 1.7.
		pos.y -= size.y * 0.5f * scale;
		root.transform.position = pos;
		root.transform.localScale = Vector3.one * scale;
		
		// Buttons, sliders and stretch boxes are created with their own layers, so the whole
		// hierarchy, root included, is moved to the UI layer after all children exist. Objects
		// added after this loop would keep their own layer.
		foreach(Transform child in root.GetComponentsInChildren<Transform>())
		{
			child.gameObject.layer = uiLayer;
		}
		
		// Logs a screen view each time the popup is built, including every reopen after an info or
		// Game Center popup.
		GoogleAnalyticsHandler.LogView("SETTINGS_POPUP");
		
		return popup;

	}

	/// <summary>
	/// Creates the background with headline.
	/// </summary>
	/// <returns>The background with headline.</returns>
	/// <param name="size">Size.</param>
	/// <param name="headline">Headline.</param>
	/// <param name="border">Border.</param>
	/// <param name="headlineOffset">Headline offset.</param>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		// Builds the headline and three stretch boxes under one new root. Create names nothing
		// else, so the returned root is the popup's top-level object.
		GameObject root = new GameObject("Popup_Settings");
		Vector2 headlineSize = PopupConfiguration.SettingsHeadlineSize();
		
		GameObject headlineBox = Popup.CreateHeadline(headlineSize, headline, 
		                                              PopupConfiguration.IconSettingsGear(), new Vector4(0.68235296f, 0.85490197f, 1f, 1f),FONT_SIZE_TEXT);

		// set headline position
		headlineBox.transform.parent = root.transform;
		// Placed at half the panel width, just under the top edge by the headline height plus 15
		// percent of the border.
		headlineBox.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);

		// same layer for outline
		headlineBox.layer = root.gameObject.layer ;
		
		// create background back
		StretchBox bgMainBack = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(),PopupConfiguration.PopupBackgroundMaterial(), false);
		// The back box stays at z 0. The front box and the close box below sit at -0.02 and -0.01,
		// so the three are separated in depth.
		bgMainBack.gameObject.transform.parent = root.transform;
		bgMainBack.gameObject.layer = root.gameObject.layer;
		// create background mian
		new StretchBox(size.x, size.y, border, 
		               PopupConfiguration.SettingsBackgroundFront(),PopupConfiguration.PopupBackgroundMaterial(), false)
		{
			// A nested object initializer does not create new objects. It sets parent, then
			// localPosition, then layer on the StretchBox's existing game object. Because parent
			// comes first, the position is taken relative to the root.
			gameObject = {
				transform = {
					parent = root.transform,
					localPosition = new Vector3(0,0,-0.02f)
				},
				layer = root.gameObject.layer
			}
		}.SetColor (new Color(0.94117647058f, 0.93333333333f, 0.74509803921f,1f));
		
		// A border/3 square in the top-right corner that serves as the backdrop for the close
		// button Create places there.
		new StretchBox(border / 3f, border / 3f, border / 3f, 
		               PopupConfiguration.CloseStretchBox(),PopupConfiguration.PopupBackgroundMaterial(), false)
		{
			gameObject = {
				transform = {
					parent = root.transform,
					localPosition = new Vector3(size.x - border / 3f, size.y - border / 3f, -0.01f)
				},
				layer = root.gameObject.layer
			}
		}.SetColor(new Color(0.68235294117647058f, 0.85490196078431373f, 1f,1f));
		
		// The background boxes are not returned separately. Create reaches them only through the
		// root's hierarchy.
		return root;
	}
	
	/// <summary>
	/// Creates the slider box.
	/// </summary>
	/// <returns>The slider box.</returns>
	/// <param name="size">Size.</param>
	/// <param name="border">Border.</param>
	/// <param name="popup">Popup.</param>
	private static GameObject CreateSliderBox(Vector2 size, float border, PopupSettings popup)
	{
		// The root stays at the origin while the sliders are built. The positions below therefore
		// add offsets to a zero position and equal local offsets once the sliders are parented.
		GameObject root = new GameObject("Sliders");
		
		//background
		new StretchBox(size.x, size.y, border,
		               PopupConfiguration.SettingsSliderBackground()
		               , PopupConfiguration.PopupBackgroundMaterial(), true)
		{
			// The slider background fills the whole box, so the box's size argument is also its
			// visible size.
			gameObject = {
				transform = {
					parent = root.transform,
				},
			}
		}.SetColor(new Color(0.99607843137f,	0.99607843137f,	0.85490196078f,1));
		
		// These three colours are shared by both sliders so they look the same.
		Vector4 fgColor = new Vector4(0.76862745098f, 0.76862745098f, 0.56078431372f,1);
		Vector4 bgColor = new Vector4(0.43137254902f,	0.62352941176f,	0.79215686274f,1);
		Vector4 thumbColor = new Vector4(1,1,1,1);
		
		
		//Music Slider
		Vector3 position = new Vector3(root.transform.position.x + size.x * 0.05f, 
		                               root.transform.position.y + size.y * 0.675f,
		                               root.transform.position.z - 0.05f);
		GameObject musicObj = new GameObject("MusicSlider");
		Slider musicSlider = musicObj.AddComponent<Slider>();
		// The slider runs from 0 to 1 with a starting value of 0.5. Its change callback writes
		// into Config through SetMusicVolume. With size 1.125 by 0.65, it is 1.0125 wide and
		// 0.04225 high and sits at x 0.05625, y 0.43875.
		musicSlider.Init( position, new Vector2(size.x * 0.9f, size.y * 0.065f), 12000f, border * 0.5f,
		                 PopupConfiguration.SettingsProgressbarBackground(), fgColor, 
		                 PopupConfiguration.SettingsProgressbarBackground(), bgColor,
		                 PopupConfiguration.SettingsProgressbarThumb(), thumbColor,
		                 PopupConfiguration.SettingsProgressbarMusicIcon(), 0.24f, 0.0f, 1f, 0.5f,
		                 PopupConfiguration.SettingsProgressbarMaterial(), popup.SetMusicVolume, "MusicSliderSound");
		
		// Parented after Init. With the root at the origin, the position passed to Init is kept as
		// the local offset.
		musicObj.transform.parent = root.transform; 
		// Shows the stored music volume instead of the 0.5 given to Init.
		musicSlider.SetValue(Config.musicVolume);
		
		//Sound Slider
		position = new Vector3(root.transform.position.x + size.x * 0.05f, 
		                       root.transform.position.y + size.y * 0.265f,
		                       root.transform.position.z - 0.05f);
		
		GameObject soundObj = new GameObject("SoundSlider");
		Slider soundSlider = soundObj.AddComponent<Slider>();
		// Same setup as the music slider but lower, at 26.5 percent of the box height. With a 0.65
		// high box that is y 0.17225. Its callback is SetSoundVolume.
		soundSlider.Init (position, new Vector2(size.x * 0.9f, size.y * 0.065f), 12000f , border * 0.5f, 
		                  PopupConfiguration.SettingsProgressbarBackground(), fgColor,
		                  PopupConfiguration.SettingsProgressbarBackground(), bgColor,
		                  PopupConfiguration.SettingsProgressbarThumb(), thumbColor,
		                  PopupConfiguration.SettingsProgressbarSoundIcon(), 0.24f, 0.0f, 1f, 0.5f,
		                  PopupConfiguration.SettingsProgressbarMaterial(), popup.SetSoundVolume, "SoundEffectsSliderSound");
		
		soundObj.transform.parent = root.transform;
		// Shows the stored sound volume.
		soundSlider.SetValue(Config.soundVolume);
		
		// The popup's default input handler is whatever InputHandler the sound slider object
		// carries. GetComponent returns null if it has none.
		popup.defaultInputHandler = soundObj.GetComponent<InputHandler>();
			return root;
	}
	
	/// <summary>
	/// Gets the position for root object.
	/// </summary>
	/// <returns>The position for root object.</returns>
	protected override Vector3 GetPositionForRootObject()
	{
		// Returns the world position of param.Target captured in Create, not the popup's own
		// position.
		return this.screenPosition;
	}

	/// <summary>
	/// Builds the left column of mirrored buttons under a carrier that Create lifts to the top of
	/// the panel. The main menu gets statistics and notifications, and in-game play adds a home
	/// button above them.
	/// </summary>
	protected virtual GameObject GetLeftButtons(Vector2 size, bool shouldPauseGame, float borderDistance)
	{
		Vector3 pointO = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0,0,0));
		Vector3 pointBorder = GlobalGameObjects.UICamera.ScreenToWorldPoint(
			new Vector3(PopupConfiguration.StretchBoxBorderSize() * size.x, 0, 0));
		// Converts a border measured in pixels, StretchBoxBorderSize times size.x, into a
		// world-space width by measuring two screen points through the UI camera.
		float sizeOfBorder = pointBorder.x - pointO.x;

		float btnOffsetY = 0;
		//Buttons
		float scale = size.x * 0.125f;
		// A fixed gap in popup units, used both as horizontal inset and, scaled down, as vertical
		// spacing.
		float distanceButton = 0.25f;
		GameObject root = new GameObject("buttonCarrier");
		if(isMainMenu)
		{
			GameObject buttonStats = BasicButton.CreateButton(
				"button_stats",
				PopupConfiguration.ButtonStats(),
				OpenStatisticsPopup,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			// Every step in this method multiplies defaultButtonSize, so GetRightButtons must have
			// run first or all buttons collapse onto y 0. With a button height of 1 and scale
			// 0.28125, statistics sits at y -0.239.
			btnOffsetY = -defaultButtonSize.y * scale * 0.85f;
			buttonStats.transform.parent = root.transform;
			buttonStats.transform.localPosition = new Vector3(defaultButtonSize.x / 2f * scale + sizeOfBorder / scale + distanceButton - borderDistance * 0.05f,btnOffsetY, -0.1f);
			// A negative x scale mirrors the button graphic for the left column.
			buttonStats.transform.localScale = new Vector3(-1,1,1) * scale;		
			GameObject buttonNotifications = BasicButton.CreateButton(
				"button_notify",
				PopupConfiguration.ButtonNotifications(),
				OpenNotificationsPopup,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			// Moves down by half a scaled button plus 0.19375. Continuing the example,
			// notifications lands at y -0.573.
			btnOffsetY -= 0.5f * defaultButtonSize.y * scale + distanceButton * 0.775f;
			buttonNotifications.transform.parent = root.transform;
			buttonNotifications.transform.localPosition = new Vector3(defaultButtonSize.x / 2f * scale + sizeOfBorder / scale + distanceButton - borderDistance * 0.05f,btnOffsetY, -0.1f);
			buttonNotifications.transform.localScale = new Vector3(-1,1,1) * scale;
		}
		else
		{
			GameObject buttonHomomenu = BasicButton.CreateButton(
				"button_home",
				PopupConfiguration.ButtonHome(),
				OpenMainMenu,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			// In game the first button starts higher, at 0.3 of a scaled button height, because
			// three buttons must fit.
			btnOffsetY = -defaultButtonSize.y * scale * 0.3f;
			buttonHomomenu.transform.parent = root.transform;
			buttonHomomenu.transform.localPosition = new Vector3(defaultButtonSize.x / 2f * scale + sizeOfBorder / scale + distanceButton - borderDistance * 0.05f, btnOffsetY, -0.1f);
			buttonHomomenu.transform.localScale = new Vector3(-1,1,1) * scale;
			
			GameObject buttonStats = BasicButton.CreateButton(
				"button_stats",
				PopupConfiguration.ButtonStats(),
				OpenStatisticsPopup,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			// Each later button moves down by half a scaled button plus 0.175.
			btnOffsetY -= 0.5f * defaultButtonSize.y * scale + distanceButton * 0.7f;
			buttonStats.transform.parent = root.transform;
			buttonStats.transform.localPosition = new Vector3(defaultButtonSize.x / 2f * scale + sizeOfBorder / scale + distanceButton - borderDistance * 0.05f, btnOffsetY, -0.1f);
			buttonStats.transform.localScale = new Vector3(-1,1,1) * scale;		
			GameObject buttonNotifications = BasicButton.CreateButton(
				"button_notify",
				PopupConfiguration.ButtonNotifications(),
				OpenNotificationsPopup,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			btnOffsetY -= 0.5f * defaultButtonSize.y * scale + distanceButton * 0.7f;
			buttonNotifications.transform.parent = root.transform;
			buttonNotifications.transform.localPosition = new Vector3(defaultButtonSize.x / 2f * scale + sizeOfBorder / scale + distanceButton - borderDistance * 0.05f,btnOffsetY, -0.1f);
			buttonNotifications.transform.localScale = new Vector3(-1,1,1) * scale;

		}
		
		return root;
	}

	/// <summary>
	/// Builds the optional bottom row of social buttons. Game Center is checked first, and if
	/// neither flag is set the carrier is returned empty.
	/// </summary>
	protected virtual GameObject GetBottomButtons(Vector2 size, bool shouldPauseGame, float borderDistance)
	{

		Vector3 pointO = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0,0,0));
		Vector3 pointBorder = GlobalGameObjects.UICamera.ScreenToWorldPoint(
			new Vector3(PopupConfiguration.StretchBoxBorderSize() * size.x, 0, 0));
		// Same pixel-to-world border conversion as in GetLeftButtons.
		float sizeOfBorder = pointBorder.x - pointO.x;

		//Bottom Buttons
		//ItunesButtons
		//Buttons
		float scale = size.x * 0.125f;
		float distanceButton = 0.25f;
		GameObject root = new GameObject("bottomButtonCarrier");
		// The bottom row's base height as a fraction of the panel height.
		float buttonPosY = 0.13f;
		if(hasGameCenter)
		{
			// The strip starts at 0.2225 of the width and is 0.555 wide, so its centre is at
			// exactly half the width.
			new StretchBox(size.x * 0.555f, size.y * 0.115f, FONT_SIZE_TEXT,
			               PopupConfiguration.SettingsSliderBackground()
			               ,PopupConfiguration.PopupBackgroundMaterial(), true)
			{
				gameObject = {
					transform = {
						parent = root.transform,
						localPosition = new Vector3(0.2225f* size.x, 0.14f * size.y, -0.05f),
					},
				}
			}.SetColor(new Color(0.99607843137f,	0.99607843137f,	0.85490196078f,1));
			GameObject buttonLeaderboard = BasicButton.CreateButton(
				"button_leaderboard",
				PopupConfiguration.ButtonAppleLeaderboard(),
				OpenLeaderbord,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			buttonLeaderboard.transform.parent = root.transform;
			// The leaderboard and achievements buttons mirror each other around the panel centre.
			// Each is offset by half a scaled button, the border term and 0.1875.
			buttonLeaderboard.transform.localPosition = new Vector3(0.5f * size.x - defaultButtonSize.x / 2f * scale - sizeOfBorder / scale - 0.75f * distanceButton, size.y * (buttonPosY) + defaultButtonSize.y / 2f * scale , -0.15f);
			buttonLeaderboard.transform.localScale = Vector3.one * scale;
			
			GameObject buttonAchievements = BasicButton.CreateButton(
				"button_achievements",
				PopupConfiguration.ButtonAppleAchievements(),
				OpenAchievements,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			buttonAchievements.transform.parent = root.transform;
			buttonAchievements.transform.localPosition = new Vector3(0.5f * size.x + defaultButtonSize.x / 2f * scale + sizeOfBorder / scale + 0.75f * distanceButton, size.y * (buttonPosY) + defaultButtonSize.y / 2f * scale , -0.15f);
			buttonAchievements.transform.localScale = Vector3.one * scale;
		}
		else if (hasPlayServices)
		{
			//Google Play Services

			Vector2 gameSaveButtonSize = hasCloudSave ? new Vector2(size.x * 0.85f, size.y * 0.115f) : new Vector2(size.x * 0.7f, size.y * 0.115f);

			// With cloud save the strip is 0.85 wide at x 0.075, and without it 0.7 wide at x
			// 0.15. Both centre on half the panel width.
			StretchBox playServiceBox = new StretchBox (gameSaveButtonSize.x, gameSaveButtonSize.y, FONT_SIZE_TEXT, 
			                         PopupConfiguration.SettingsSliderBackground()
	                                  , PopupConfiguration.PopupBackgroundMaterial(), true);
			playServiceBox.gameObject.transform.parent = root.transform;
			playServiceBox.gameObject.transform.localPosition = hasCloudSave ? new Vector3(0.075f* size.x, 0.14f * size.y, -0.05f) : new Vector3(0.15f* size.x, 0.14f * size.y, -0.05f);
			playServiceBox.SetColor (new Color(0.99607843137f,	0.99607843137f,	0.85490196078f,1));
			
			GameObject playServiceIcon = new GameObject("Icon");
			// The icon is a child of the strip, so its 0.06 local x is measured from the strip's
			// origin.
			playServiceIcon.transform.parent = playServiceBox.gameObject.transform;
			playServiceIcon.transform.localPosition = new Vector3(0.06f, 0, -0.1f);
			playServiceIcon.transform.localScale = Vector3.one * scale;
			SpriteRenderer playServiceIconRenderer = playServiceIcon.AddComponent<SpriteRenderer>();
			playServiceIconRenderer.sprite = PopupConfiguration.IconGooglePlayServices();
			
			//Buttons
			GameObject buttonLeaderboard = BasicButton.CreateButton(
				"button_leaderboard",
				PopupConfiguration.ButtonGoogleLeaderboard(),
				OpenLeaderbord,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			
			// Unlike the Game Center branch, this uses the button's own renderer bounds instead of
			// defaultButtonSize. The left shift grows from 1.1 to 1.6 gaps when a fourth button
			// must fit.
			float posX = 0.5f * size.x - buttonLeaderboard.GetComponent<Renderer>().bounds.size.x / 2f * scale - sizeOfBorder / scale - (hasCloudSave ? 1.6f : 1.1f) * distanceButton;
			// All Play Services buttons share this y and the z below, so they form one row.
			float posY = size.y * buttonPosY + buttonLeaderboard.GetComponent<Renderer>().bounds.size.y / 2f * scale;
			float posZ = -0.15f;        
			buttonLeaderboard.transform.parent = root.transform;
			buttonLeaderboard.transform.localPosition = new Vector3(posX,posY, posZ);
			buttonLeaderboard.transform.localScale = Vector3.one * scale;
			
			GameObject buttonAchievements = BasicButton.CreateButton(
				"button_achievements",
				PopupConfiguration.ButtonGoogleAchievements(),
				OpenAchievements,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			
			buttonAchievements.transform.parent = root.transform;
			// Achievements sits at the panel centre, or 0.125 to the left when cloud save adds a
			// button on the right.
			posX = 0.5f * size.x - (hasCloudSave ? 0.5f : 0f) * distanceButton;
			buttonAchievements.transform.localPosition = new Vector3(posX, posY, posZ);
			buttonAchievements.transform.localScale = Vector3.one * scale;
			
			GameObject buttonQuests = BasicButton.CreateButton(
				"button_quests",
				PopupConfiguration.ButtonGoogleQuests(),
				OpenQuests,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			buttonQuests.transform.parent = root.transform;
			// Quests mirrors the leaderboard on the right, using its own bounds.
			posX = 0.5f * size.x + buttonQuests.GetComponent<Renderer>().bounds.size.x / 2f * scale + sizeOfBorder / scale + (hasCloudSave ? 0.5f : 1.1f) * distanceButton;
			buttonQuests.transform.localPosition = new Vector3(posX, posY, posZ);
			buttonQuests.transform.localScale = Vector3.one * scale;
			
			if(hasCloudSave)
			{
				GameObject buttonGameSave = BasicButton.CreateButton(
					"button_saved_games",
					PopupConfiguration.ButtonGoogleSavedGames(),
					OpenCloudStorage,
					root.transform, BasicButton.DEFAULT_PRIORITY,
					true);
				
				buttonGameSave.transform.parent = root.transform;
				// Doubles the quests-style offset so the saved-games button sits one more slot to
				// the right of quests.
				posX = 0.5f * size.x + 2f * (buttonGameSave.GetComponent<Renderer>().bounds.size.x / 2f * scale + sizeOfBorder / scale + (hasCloudSave ? 0.8f : 1.1f) * distanceButton);
				buttonGameSave.transform.localPosition = new Vector3(posX, posY, posZ);
				buttonGameSave.transform.localScale = Vector3.one * scale;
			}


		}
		
		
		return root;
	}
	
	/// <summary>
	/// Builds the right column of info, optional cheats and help. It also sets defaultButtonSize,
	/// which the other builders rely on.
	/// </summary>
	protected virtual GameObject GetRightButtons(Vector2 size, bool shouldPauseGame, float borderDistance)
	{
		Vector3 pointO = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0,0,0));
		Vector3 pointBorder = GlobalGameObjects.UICamera.ScreenToWorldPoint(
			new Vector3(PopupConfiguration.StretchBoxBorderSize() * size.x, 0, 0));
		float sizeOfBorder = pointBorder.x - pointO.x;

		//Buttons
		float scale = size.x * 0.125f;
		float distanceButton = 0.25f;
		GameObject root = new GameObject("buttonCarrier");
		
		
		// Info Button
		GameObject buttonInfo = BasicButton.CreateButton(
			"button_info",
			PopupConfiguration.ButtonInfo(),
			OpenInfoPopup,
			root.transform, BasicButton.DEFAULT_PRIORITY,
			true);
		
		Renderer iconRenderer = buttonInfo.GetComponent<Renderer>();
		// Records the info button's world-space bounds as the reference button size for the whole
		// popup.
		defaultButtonSize = new Vector2(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y);
		
		float posOffset = -1f;
		if(isMainMenu)
		{
			// In the main menu the column starts higher, at 0.85 of a scaled button height,
			// matching the left column's first button. In game it starts at 1.5 to leave room for
			// the cheat button above.
			posOffset = -defaultButtonSize.y * scale * 0.85f;
		}
		else
		{
			posOffset = -defaultButtonSize.y * scale * 1.5f;
		}
		
		buttonInfo.transform.parent = root.transform;
		// The right-side counterpart of the left column's x formula, measured back from size.x.
		buttonInfo.transform.localPosition = new Vector3(size.x - defaultButtonSize.x / 2f * scale - sizeOfBorder / scale - distanceButton + borderDistance * 0.05f, posOffset, -0.1f);
		buttonInfo.transform.localScale = Vector3.one * scale;
		
		// Only exists in development builds and outside the main menu. It is placed above the info
		// button and mirrored.
		if(!isMainMenu && UnityEngine.Debug.isDebugBuild)
		{
			GameObject buttonCheat = BasicButton.CreateButton(
				"button_cheats",
				PopupConfiguration.LockIcon(),
				OpenCheats,
				root.transform, BasicButton.DEFAULT_PRIORITY,
				true);
			buttonCheat.transform.parent = root.transform;
			buttonCheat.transform.localPosition = new Vector3(size.x - 0.75f * defaultButtonSize.x * scale - sizeOfBorder / scale - distanceButton + borderDistance * 0.05f, -0.5f * defaultButtonSize.y * scale * 0.75f, -0.1f);
			buttonCheat.transform.localScale = new Vector3(-1, 1, 1) * scale;
		}
		
		GameObject buttonTutorial = BasicButton.CreateButton(
			"button_help",
			PopupConfiguration.ButtonHelp(),
			OpenHelpPopup,
			root.transform, BasicButton.DEFAULT_PRIORITY,
			true);
		
		// Help goes under info by half a scaled button plus 0.2 in the main menu, or plus 0.175 in
		// game.
		posOffset -= (isMainMenu ? 0.5f * defaultButtonSize.y * scale + distanceButton * 0.8f : 0.5f * defaultButtonSize.y * scale + distanceButton * 0.7f);
		buttonTutorial.transform.parent = root.transform;
		buttonTutorial.transform.localPosition = new Vector3(size.x - defaultButtonSize.x / 2f * scale - sizeOfBorder / scale - distanceButton + borderDistance * 0.05f, posOffset, -0.1f);
		buttonTutorial.transform.localScale = Vector3.one * scale;
		
		return root;
	}
	
	
	/// <summary>
	/// Closes the popup.
	/// </summary>
	public override void ClosePopup()
	{
		// CanProcessInputs comes from the base popup. Together with the static latch, it stops a
		// second close or a close after another button has already run.
		if(CanProcessInputs() && !buttonPress)
		{
			buttonPress = true;
			
			// The cancel callback runs before the popup is removed.
			if(mCancelCallback != null)
			{
				mCancelCallback();
			}
			
			// In the main menu the controller is told first, so it can update its own state for
			// the closing settings menu.
			if(isMainMenu){
				GlobalGameObjects.MainMenuController.CloseSettingsMenu();
			}
			RemovePopup(this.gameObject);
		}
	}
	
	
	/// <summary>
	/// Adds the popup inputhandler.
	/// </summary>
	/// <returns>The popup inputhandler.</returns>
	protected override PopupInputhandler AddPopupInputhandler()
	{
		// Keeps the handler created by the base class so this popup holds a reference to it.
		mInputHandler = base.AddPopupInputhandler();
		return mInputHandler;
	}
	
	/// <summary>
	/// Opens the main menu.
	/// </summary>
	public void OpenMainMenu()
	{
		// Only the latch is checked here, not CanProcessInputs.
		if(!buttonPress)
		{
			buttonPress = true;
			GlobalGameObjects.MainMenuController.OpenMainMenu();
			RemovePopup(this.gameObject);
		}
	}

	/// <summary>
	/// Localises each key and joins them with the given number of newlines. For example, linebreaks
	/// 2 with keys A, B and C gives A, two newlines, B, two newlines, C. An empty key array throws
	/// on texts[0].
	/// </summary>
	private string CombineTexts(int linebreaks, params  string[] texts)
	{
		string combinedText = Language.Get(texts[0]);
		string linebreakString = string.Empty;

		for(int i = 0 ; i < linebreaks; i++)
		{
			// The separator is built once and reused between every pair of texts.
			linebreakString += "\n";
		}
			for(int i = 1; i < texts.Length; i++)
			{
				combinedText += linebreakString + Language.Get(texts[i]);
			}

		return combinedText;
	}

	/// <summary>
	/// Opens the info popup.
	/// </summary>
	public void OpenInfoPopup()
	{
		// && binds tighter than ||, so this returns when an info popup is already open or any
		// button has already been handled.
		if(PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupInfoParameters || buttonPress)
			return;
		buttonPress = true;

		// Joins six localised font lines with blank lines between them before the default info
		// text is built from them.
		string infoText = CombineTexts(2,"T_INFO_FONT_TITAN_ONE","T_INFO_FONT_LUCKIEST_GUY","T_INFO_FONT_M_PLUS_2P","T_INFO_FONT_BM_HANNA","T_INFO_FONT_SOURCE_HAN_SANS","T_INFO_FONT_CHONBURI");

		infoText = Framework.GetDefaultInfoText(infoText);

		// The info popup reopens settings through ReopenPopup when it closes.
		PopupQueue.CreatePopup<PopupInfo>(new PopupQueue.PopupInfoParameters()
		                                  {
			Headline = Language.Get("T_INFO_TITLE"),
			Text = infoText,
			Target = GlobalGameObjects.PauseButtonController.gameObject,
			ShouldPause = true,
			AddBackgroundPlane = true,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			XpBarVisibility = PopupQueue.Visibility.kHide,
			ShopVisibility = PopupQueue.Visibility.kHide,
		CallbackClose = ReopenPopup
		});
		// Settings is removed right after the next popup is queued. This popup and the one it
		// opens are never both active.
		RemovePopup(this.gameObject);
	}

    private void ReopenPopup()
    {
        // Uses the static isMainMenu from the latest Create, so settings reopens in the same mode.
        GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainMenu, true);
    }

	
	/// <summary>
	/// Opens the help popup.
	/// </summary>
	public void OpenHelpPopup()
	{
		
		// Same early return as OpenInfoPopup, but checking for an open help board.
		if(PopupQueue.currentlyOpenPopupParameters != null && 
		   PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupHelpBoardParameters || buttonPress)
			return;

		buttonPress = true;

			// Passes the current mode on so the help board knows whether it was opened from the
			// main menu.
			PopupQueue.CreatePopup<PopupHelpBoard>(new PopupQueue.PopupHelpBoardParameters(){
				ShopVisibility = PopupQueue.Visibility.kHide,
				ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
				AddBackgroundPlane = true,
				isMainMenu = isMainMenu
			});
		RemovePopup(this.gameObject);
		
	}
	
	/// <summary>
	/// Opens the notifications popup.
	/// </summary>
	public void OpenNotificationsPopup()
	{
		
		// Same early return, checking for an open notifications popup.
		if(PopupQueue.currentlyOpenPopupParameters != null && 
		   PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupNotificationsParameters || buttonPress)
			return;
		
		buttonPress = true;
		
		PopupQueue.PopupNotificationsParameters param = new PopupQueue.PopupNotificationsParameters();
		param.Headline = Language.Get("T_NOTIFICATION_TITLE");
		param.Target = GlobalGameObjects.PauseButtonController.gameObject;
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		param.ShopVisibility = PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		
		
		PopupQueue.CreatePopup<PopupNotifications>(param);
		RemovePopup(this.gameObject);
		
		
	}


	
	/// <summary>
	/// Opens the statistics popup.
	/// </summary>
	public void OpenStatisticsPopup()
	{
		
		// Same early return, checking for an open statistics popup.
		if(PopupQueue.currentlyOpenPopupParameters != null && 
		   PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupStatisticsParameters || buttonPress)
			return;
		
		buttonPress = true;
		
		PopupQueue.PopupStatisticsParameters param = new PopupQueue.PopupStatisticsParameters();
		param.Headline = Language.Get("T_STATISTICS_TITLE");
		param.Target = GlobalGameObjects.PauseButtonController.gameObject;
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		param.ShopVisibility = PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		
		
		PopupQueue.CreatePopup<PopupStatistics>(param);
		RemovePopup(this.gameObject);
		
		
	}

	/// <summary>
	/// Opens the not connected GC popup.
	/// </summary>
	public void OpenNoGameCenterPopup()
	{
		// Used when no player is signed in on Game Center. Its confirm callback reopens settings
		// in the same mode.
		if( PopupQueue.currentlyOpenPopupParameters != null && 
		   PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupOKTextParameters || buttonPress)
			return;
		
		buttonPress = true;
		
		PopupQueue.PopupOKTextParameters param = new PopupQueue.PopupOKTextParameters();
		param.Title = Language.Get("T_GAMECENTER_TITLE");
		param.Text = Language.Get("T_GAMECENTER_ERROR_CANCELLED");
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		param.ShopVisibility = PopupQueue.Visibility.kHide;
		param.AddBackgroundPlane = true;
		param.TextBoxHeight = 0.425f;
		param.CallbackConfirm = () => {
			GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainMenu, true);
		};
		
		PopupQueue.CreatePopup<PopupOKText>(param);
		RemovePopup(this.gameObject);

	}
	
	/// <summary>
	/// Opens the leaderboard.
	/// </summary>
	public void OpenLeaderbord(){

		// With a signed-in player, all input is blocked while the leaderboard manager shows its
		// popup, and settings stays open.
		if (SocialGamingManager.Instance.GetActivePlayer("DefaultModule") != null)		
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
			GlobalGameObjects.LeaderboardManager.ShowLeaderboardPopup();
		} else 
		{
			// Without a player, a login is started. On Game Center the error popup also opens and
			// removes settings. On Play Services settings stays open.
			SocialGamingManager.Instance.Login(null);
			if(hasGameCenter)
				OpenNoGameCenterPopup();
		}
	}
	
	/// <summary>
	/// Opens the game center achievements.
	/// </summary>
	public void OpenAchievements(){
		// Same flow as OpenLeaderbord, using the achievement manager.
		if (SocialGamingManager.Instance.GetActivePlayer("DefaultModule") != null)
		{
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
			GlobalGameObjects.AchievementManager.ShowAchievementPopup();
		} else
		{
			SocialGamingManager.Instance.Login(null);
			if(hasGameCenter)
				OpenNoGameCenterPopup();
		}
	}

	public void OpenQuests()
	{
		// Unlike the leaderboard and achievements flows, Game Center shows only the error popup
		// here without starting a login.
		if (SocialGamingManager.Instance.GetActivePlayer("DefaultModule") != null)
		{
			SocialGamingManager.Instance.ShowQuests(null);	
		}
		else if(hasGameCenter){
			OpenNoGameCenterPopup();
		} else
		{
			SocialGamingManager.Instance.Login(null);
		}
	}

	public void OpenCloudStorage()
	{
		// The latch and open-popup check apply only when a player is signed in. The login path
		// runs without them.
		if (SocialGamingManager.Instance.GetActivePlayer("DefaultModule") != null)
		{
			if(PopupQueue.currentlyOpenPopupParameters != null && PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupCloudStorageExtendedParameters || buttonPress)
				return;
			GlobalGameObjects.CloudStorageManager.OpenPopup(true);
			// Closes through ClosePopup rather than RemovePopup, so the cancel callback and main
			// menu notice still run, subject to CanProcessInputs.
			ClosePopup();
		} else
		{
			SocialGamingManager.Instance.Login(null);
		}
	}

	/// <summary>
	/// Opens the Cheats.
	/// </summary>
	public void OpenCheats(){
		// Only acts in development builds. It pauses through the pause handler and then removes
		// settings.
		if(Debug.isDebugBuild && !buttonPress){
			buttonPress = true;
			GlobalGameObjects.PauseHandler.Pause();
			RemovePopup(this.gameObject);
		}

	}
	
	/// <summary>
	/// Sets the music volume.
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void SetMusicVolume(float volume)
	{                
		// Music and sound both track the last slider value in soundSliderVolume, and only update
		// it after a change greater than 0.01. The first call always updates it, because the field
		// starts at -1.
		if(Mathf.Abs(volume - soundSliderVolume) > 0.01f)
		{
			this.soundSliderVolume = volume;
		}
		
		// Config is written on every call, whatever the 0.01 check decided.
		Config.musicVolume = volume;
	}
	
	/// <summary>
	/// Sets the sound volume.
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void SetSoundVolume(float volume)
	{        
		// Same 0.01 check as SetMusicVolume on the same field.
		if(Mathf.Abs(volume - soundSliderVolume) > 0.01f)
		{
			this.soundSliderVolume = volume;
		}
		
		// Config is written on every call, whatever the 0.01 check decided.
		Config.soundVolume = volume;
	}
}
