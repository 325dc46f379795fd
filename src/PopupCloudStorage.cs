/*
 * Builds a modal popup that lets the player switch cloud storage on or off, with a headline, a
 * description, a labelled toggle and an OK button, then scales it and centres it on the UI camera.
 * Create is the entry point: it optionally pauses time, builds the framed background, then the
 * toggle row, and stores the instance in a static field that the OK button reads. Flipping the
 * toggle writes Config.AllowCloudStorage at once and swaps the label materials. Closing marks the
 * popup as shown and starts a sync only when storage is allowed.
 */
using System;
using UnityEngine;
using ButtonInputHandler = global::ButtonInputHandler;
using galrerel;

public class PopupCloudStorage : Popup
{
	private Action mCloseCallback;
	private Vector3 screenPosition;
	private bool firstStart;
	
	/// <summary>
	/// Filled by AddPopupInputhandler with the handler the base class creates.
	/// </summary>
	PopupInputhandler mInputHandler;
	
	private Toggle mToggle;
	/// <summary>
	/// The OK delegate reads this field when clicked rather than capturing an instance, so it
	/// closes whichever popup Create built most recently.
	/// </summary>
	private static PopupCloudStorage mPopup;
	
	/// <summary>
	/// The Off and On labels beside the toggle; ToggleSwitch swaps their materials so the active
	/// side is highlighted.
	/// </summary>
	private CCText textBoxOff;
	private CCText textBoxOn;
	
	protected Vector3 mScreenOffset = Vector3.zero;
	
	/// <summary>
	/// Reset on every Create; chooses both the popup scale and whether the ad height is excluded
	/// when centring.
	/// </summary>
	private static bool isMainmenu = false;
	public static Popup Create(PopupQueue.PopupCloudStorageParameters param)
	{
		if(param.ShouldPause)
		{
			StopTimeScale();
		}
		
		Vector2 size = new Vector2(2f, 1.35f);
		// With a height of 1.35 this gives 0.1215.
		float border = size.y * 0.09f;
		
		float densityScale = ScreenData.densityScale;
		
		isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
		// In the menu only the density scale applies; in game it is also multiplied by the
		// available screen height.
		float popupScale      = isMainmenu ?  densityScale : Config.GetAvailableScreenHeight(true) * densityScale;
		float worldPixelScale = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).y / 36;
		int UILayer           = LayerMask.NameToLayer("UI");
		
		string headline = param.Headline;
		// Inside the helper, the third argument (worldPixelScale here) sizes the stretch-box
		// frames and offsets the headline.
		GameObject backgroundMain = CreateBackgroundWithHeadline(size, headline, worldPixelScale, border);
		backgroundMain.layer = UILayer;
		mPopup = backgroundMain.AddComponent<PopupCloudStorage>();
		
		mPopup.screenPosition = param.Target.transform.position;
		mPopup.mPauseGame = param.ShouldPause;
		mPopup.mBlockInputs = true;
		
		mPopup.backbuttonCallback += param.CallbackClose;
		// Must be set before CreateToggleBox runs, because that method reads it to decide the
		// toggle's starting state.
		mPopup.firstStart = param.firstStart;
		
		Vector2 toggleBoxSize = new Vector2(size.x * 0.8f, size.y * 0.225f);
		// toggleBoxSize is (1.6, 0.30375), so the toggle is 0.5 wide and 0.151875 high;
		// FONT_SIZE_TEXT is passed as the frame border.
		GameObject toggleBox = CreateToggleBox(toggleBoxSize, new Vector2(0.5f, toggleBoxSize.y*0.5f), FONT_SIZE_TEXT, mPopup);
		toggleBox.transform.parent = backgroundMain.transform;
		// x = (2 - 1.6) * 0.5 = 0.2 centres the row horizontally; y = (1.35 - 0.30375) * 0.65 ≈
		// 0.68 puts it in the upper part below the headline.
		toggleBox.transform.localPosition = new Vector3((size.x-toggleBoxSize.x)* 0.5f,(size.y-toggleBoxSize.y)* 0.65f , -0.1f);
		
		GameObject textbox = new GameObject("TextDescription");
		CCText textBox = textbox.AddComponent<CCText>();
		textBox.transform.parent = backgroundMain.transform;
		textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		string text = Language.Get("T_CLOUD_SETTINGS_TEXT");
		SetUpTextBox(textBox, text, PopupConfiguration.NotificationTextDescription());
		Vector2 descriptionBoxSize = new Vector2(size.x * 0.8f, size.y * 0.2f);
		// Shrinks the description to fit a 1.6 by 0.27 area.
		FitTextBoxInSpace(textBox, descriptionBoxSize.x, descriptionBoxSize.y, FONT_SIZE_TEXT);
		
		textBox.LineHeight = 1.075f;
		// With centre/middle anchors this places the text's centre at (1.0, 0.4725), below the
		// toggle row.
		textBox.gameObject.transform.localPosition = new Vector3(size.x*0.5f,size.y*0.35f, -0.075f);
		
		GameObject ok = new GameObject("Ok");
		ok.transform.SetParent(backgroundMain.transform);
		BasicButton.CreateButton("ok", PopupConfiguration.SocialRequestConfig().OkButton,delegate() 
		{ 
			mPopup.ClosePopup(); 
		}, ok.transform, 1.2f * 10000, true);
		ok.transform.localScale = new Vector2(0.275f, 0.275f);
		ok.transform.localPosition = new Vector3(DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON, 0.225f, -2f);
		
		Vector3 popupWorldPosition = Vector3.zero;
		
		if(isMainmenu)
		{
			// In the menu the popup centres on the full screen; in game the ad height is removed
			// before halving, so it centres in the area above the ad.
			popupWorldPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 1));
		}
		else
		{
			popupWorldPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f,
			                                                                               (Screen.height - Config.GetAdHeight(true)) * 0.5f, 1));
		}
		
		// The container's origin is its lower-left corner, so half the scaled size is subtracted;
		// at popupScale 1 that moves it 1.0 left and 0.675 down.
		popupWorldPosition.x -= size.x * 0.5f * popupScale;
		popupWorldPosition.y -= size.y * 0.5f * popupScale;
		backgroundMain.transform.position = popupWorldPosition;
		backgroundMain.transform.localScale = Vector3.one * popupScale;

		// Objects created after the background was tagged start on the default layer, so every
		// descendant is moved to the UI layer here.
		foreach(Transform t in backgroundMain.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = UILayer;
		}
		GoogleAnalyticsHandler.LogView("CLOUD_STORAGE_POPUP");
		return mPopup;
	}
	
	/// <summary>
	/// Stacks a headline over two stretch-box frames, the front one tinted and pushed 0.02 toward
	/// the camera so it draws over the back.
	/// </summary>
	private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
	{
		//container
		GameObject container = new GameObject("Popup_CloudStorage");
		
		Vector2 descriptionHeadline = PopupConfiguration.CloudStorageHeadlineSize();
		GameObject textHeadline = CreateHeadline(descriptionHeadline, headline, PopupConfiguration.CloudStorageIcon(), new Vector4(194/255.0f, 231/255.0f, 62/255.0f, 1), FONT_SIZE_TEXT);
		textHeadline.transform.parent = container.transform;
		// Puts the headline at the top edge: full height minus headline height minus 15% of the
		// border.
		textHeadline.transform.localPosition = new Vector3(size.x * 0.5f, size.y - descriptionHeadline.y - border * 0.15f, -0.075f);
		// The container is still on its default layer here; Create later moves the whole tree to
		// the UI layer.
		textHeadline.layer = container.gameObject.layer;
		
		StretchBox goStretchBoxBackSide = new StretchBox(size.x, size.y, border, PopupConfiguration.CloudSaveBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
		goStretchBoxBackSide.gameObject.transform.parent = container.transform;
		goStretchBoxBackSide.gameObject.layer            = container.gameObject.layer;
		
		
		StretchBox goStretchBoxFrontSide = new StretchBox(size.x, size.y, border, PopupConfiguration.CloudSaveBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
		goStretchBoxFrontSide.gameObject.transform.parent        = container.transform;
		goStretchBoxFrontSide.gameObject.layer                   = container.gameObject.layer;
		goStretchBoxFrontSide.SetColor(new Color(240/255.0f, 238/255.0f, 190/255.0f, 1));
		goStretchBoxFrontSide.gameObject.transform.localPosition = new Vector3(0,0,-0.02f);
		return container;
	}
	
	/// <summary>
	/// Builds the toggle row and writes textBoxOff, textBoxOn and mToggle on the given popup, so
	/// ToggleSwitch can only run after this.
	/// </summary>
	private static GameObject CreateToggleBox(Vector2 boxSize, Vector2 toggleSize, float border, PopupCloudStorage popup)
	{
		GameObject goContainer = new GameObject("ToggleBox");
		
		// Box background
		StretchBox stretchBoxBackground = new StretchBox(boxSize.x, boxSize.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		stretchBoxBackground.gameObject.transform.parent = goContainer.transform;
		stretchBoxBackground.SetColor(new Color(254/255.0f, 254/255.0f, 218/255.0f, 1));
		
		// On first start the toggle shows as on whatever the saved setting is.
		bool isToggled = popup.firstStart ? true : Config.AllowCloudStorage;
		// When on, the Off label gets the "toggled off" material and the On label the "toggled on"
		// one, the same pairing ToggleSwitch applies.
		Material mTextToggled = isToggled ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn();
		
		// TEXT OFF
		GameObject textKeyOffContainer = new GameObject("TextOff");
		popup.textBoxOff = textKeyOffContainer.AddComponent<CCText>();
		popup.textBoxOff.transform.parent = goContainer.transform;
		popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right ;
		popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		string localizationKeys = Language.Get("T_NOTIFICATION_OFF");
		popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
		popup.textBoxOff.Text = Language.Get(localizationKeys);
		popup.textBoxOff.GetComponent<Renderer>().sharedMaterial = mTextToggled;
		popup.textBoxOff.Font = BitmapManager.GetFont(mTextToggled);
		popup.textBoxOff.Color = Color.white;
		
		// The Off label may use half the row height, while the On label below is limited to a
		// third.
		Vector2 descriptionBoxOffSize = new Vector2(boxSize.x * 0.32f, boxSize.y * 0.5f); 
		FitTextBoxInSpace(popup.textBoxOff, descriptionBoxOffSize.x, descriptionBoxOffSize.y, FONT_SIZE_TEXT);
		popup.textBoxOff.LineHeight = 1.075f;
		
		
		// TEXT ON
		Material mTextToggledOn = isToggled ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff();
		GameObject textKeyOnContainer = new GameObject("TextOn");
		popup.textBoxOn  = textKeyOnContainer.AddComponent<CCText>();
		popup.textBoxOn.transform.parent = goContainer.transform;
		popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left ;
		popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
		localizationKeys = Language.Get("T_NOTIFICATION_ON");
		popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
		popup.textBoxOn.Text = Language.Get(localizationKeys);
		popup.textBoxOn.GetComponent<Renderer>().sharedMaterial = mTextToggledOn;
		popup.textBoxOn.Font = BitmapManager.GetFont(mTextToggledOn);
		popup.textBoxOn.Color = Color.white;
		
		Vector2 descriptionBoxOnSize = new Vector2(boxSize.x * 0.32f, boxSize.y * 0.33f);
		FitTextBoxInSpace(popup.textBoxOn, descriptionBoxOnSize.x, descriptionBoxOnSize.y, FONT_SIZE_TEXT);
		popup.textBoxOn.LineHeight = 1.075f;
		
		// Fitting can leave the two labels at different scales; using the smaller one for both
		// keeps their text the same size.
		float scale = Mathf.Min(textKeyOnContainer.transform.localScale.y,textKeyOffContainer.transform.localScale.y);
		textKeyOnContainer.transform.localScale  = Vector3.one * scale;
		textKeyOffContainer.transform.localScale = Vector3.one * scale;
		
		// Off is right-anchored at 32.5% and On left-anchored at 67.5% of the width, leaving the
		// middle for the toggle; subtracting half the scaled line height centres each line
		// vertically.
		textKeyOffContainer.transform.localPosition =  new Vector3((boxSize.x * 0.325f), boxSize.y * 0.5f - 0.5f * popup.textBoxOff.LineHeight * scale, -0.075f);
		textKeyOnContainer.transform.localPosition =  new Vector3((boxSize.x * 0.675f), boxSize.y * 0.5f - 0.5f * popup.textBoxOn.LineHeight * scale, -0.075f);
		
		//toggle
		Vector4 activeColor = new Vector4(196/255f, 196/255f, 143/255.0f, 1f);
		Vector4 inactiveColor = new Vector4(110/255f,159/255f,202/255f,1f);
		Vector4 thumbColorToggle = new Vector4(1f, 1f, 1f, 1f);
		
		GameObject toggle       = new GameObject("Toggle");
		popup.mToggle           = toggle.AddComponent<Toggle>();
		Sprite getToggledOption = isToggled ? PopupConfiguration.CloudStorageOn() : PopupConfiguration.CloudStorageOff();
		// x = 0.5w - 0.15w = 0.35w, so with a 1.6 wide row the toggle sits at 0.56;
		// popup.ToggleSwitch becomes its change callback.
		popup.mToggle.Init(new Vector2(boxSize.x * 0.5f - boxSize.x * 0.15f, boxSize.y * 0.25f), 
		                   toggleSize, 
		                   1.2f * 10000, 
		                   boxSize.y * FONT_SIZE_TEXT, 
		                   PopupConfiguration.SettingsProgressbarBackground(), 
		                   activeColor, 
		                   PopupConfiguration.SettingsProgressbarBackground(), 
		                   inactiveColor, 
		                   PopupConfiguration.SettingsProgressbarThumb(), 
		                   thumbColorToggle,
								getToggledOption,
								isToggled,
		                   PopupConfiguration.SettingsProgressbarMaterial(),
		                   popup.ToggleSwitch);
		
		// The container is still at the origin with unit scale, so this position carries over
		// unchanged when the parent is set next.
		toggle.transform.localPosition = new Vector3(0, 0, -0.05f);
		toggle.transform.parent = goContainer.transform;
		
		return goContainer;
	}
	
	protected override Vector3 GetPositionForRootObject() 
	{
		// Returns the target's world position captured in Create.
		return screenPosition;
	}
	
	/// <summary>
	/// Builds a speech-bubble frame with centred text, sized so the text sits in the upper band
	/// inside the border.
	/// </summary>
	protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance) {
		//container
		GameObject container = new GameObject("Popup_Notifications");
		
		//background
		float stretchBoxBorderSize = PopupConfiguration.StretchBoxBorderSize() * size.x;
		StretchBox stretchbox = new StretchBox(size.x, size.y, stretchBoxBorderSize, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.EnvironmentTitleMaterial(), true);
		stretchbox.gameObject.transform.parent = container.transform;
		
		//Text
		GameObject textbox = new GameObject("TextboxCarrier");
		CCText textDescription = textbox.AddComponent<CCText>();
		textDescription.transform.parent = container.transform;
		textDescription.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		textDescription.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		SetUpTextBox(textDescription, text, GlobalGameObjects.PopupProvider.materialText);
		textDescription.LineHeight = 1.000f;
		// A new Material is created so this renderer does not share its material with other
		// bubbles.
		Material speechbubbleMat = new Material(GlobalGameObjects.PopupProvider.materialSpeechBubble);
		textDescription.GetComponent<Renderer>().material = speechbubbleMat;
		
		Vector3 topLeft = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 topRight = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0, stretchBoxBorderSize, 0));
		
		FitTextBoxInSpace(textDescription, size.x * 0.8f, 0.4f * size.y, 0.15f);
		
		// Converts the border, given in screen pixels, into world units by projecting two screen
		// points through the UI camera.
		float borderInWorldUnits = topRight.y - topLeft.y;
		float heightForMessage = (size.y * 0.55f) - borderInWorldUnits;
		// The message band is 55% of the height minus the border; the text is centred in it just
		// below the top border.
		textDescription.gameObject.transform.localPosition = new Vector3(size.x/2f, size.y - heightForMessage * 0.5f - borderInWorldUnits, -0.1f);
		return container;
	}
	
	public void ToggleSwitch(bool value)
	{
		// The setting is saved at once, so it holds even if the popup is later dismissed another
		// way.
		if(value)
		{
			Config.AllowCloudStorage = true;
			textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
			textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		}
		else
		{
			Config.AllowCloudStorage = false;
			
			textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
			textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
		}
	}
	
	public override void ClosePopup()
	{
		// Ignored while the popup cannot process inputs, so nothing is saved or removed then.
		if(CanProcessInputs())
		{
			if(mCancelCallback!=null)
			{
				mCancelCallback();
			}
			
			// Set before the sync and removal so the popup counts as shown whichever choice was
			// made.
			Config.CloudStoragePopupShown = true;
			
			if(Config.AllowCloudStorage)
			{
				GlobalGameObjects.CloudStorageManager.Synchronize();
			}
			
			RemovePopup(gameObject);
		}
	}  


	protected override PopupInputhandler AddPopupInputhandler()
	{
		// Keeps the handler the base class creates so this popup holds a reference to it.
		mInputHandler = base.AddPopupInputhandler();
		return mInputHandler;
	}
}
