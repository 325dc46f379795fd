/*
 * Tracks whether the game is paused, stops and restarts time through TimeScaleHandler, and raises
 * OnGamePaused for listeners. In debug builds only, Start builds a hidden panel under a UI_Root
 * child, made of text buttons and a slider for the time of day. Pause shows the panel and
 * registers it for the back button, and UnPause hides and unregisters it. While the panel is
 * visible, a coroutine copies DayController.timeValue into the slider every frame, and moving the
 * slider writes the value back. UnPause also gives input back to the handler claimed by each
 * active gamepad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseHandler : MonoBehaviour, IBackButtonReceiver, INullableUnityObject
{
	public delegate void  				GamePaused					();
	public GamePaused					OnGamePaused;

	public Sprite						btnBackground;
	public Material						btnTextMaterial;
	public Sprite						sliderBackground;
	public Sprite						sliderThumb;
	public Sprite						sliderIcon;
	public Material						spriteMaterial;

	/// <summary>
	/// Local pause flag only; IsPaused also reports true when TimeScaleHandler is paused for any
	/// other reason.
	/// </summary>
	private bool						mIsPaused					= false;
	private GameObject					mUiRoot;
	private Slider						mTimeSlider;

	#region MONOBEHAVIOUR_METHODS
	private void Start()
	{
		// The panel exists only in debug builds. ActivateGUI and DeactivateGUI check the same
		// flag, so mUiRoot stays null in other builds but is never touched there.
		if(Debug.isDebugBuild)
		{
			CreateGUI();
			DeactivateGUI();
		}

		mIsPaused = false;
	}
	#endregion

	#region PUBLIC_METHODS
	public bool IsPaused()
	{
		return mIsPaused || TimeScaleHandler.IsPaused();
	}
	
	public void Pause()
	{
		mIsPaused = true;

		TimeScaleHandler.RequestStop();

		ActivateGUI();

		// Skipped when nothing has subscribed.
		if(OnGamePaused != null)
		{
			OnGamePaused();
		}
	}
	
	public void UnPause()
	{
		mIsPaused = false;
		TimeScaleHandler.RequestStart();

		DeactivateGUI();

		// After unpausing, each claimed gamepad's claimee is handed back to the input master.
		List<GamePad> gamePads = GamePadController.GetActiveGamePads();

		foreach(GamePad g in gamePads)
		{
			if(g.IsClaimed())
			{
				GlobalGameObjects.InputMaster.ClaimInputHandler(g.GetClaimee());
			}
		}
	}
	#endregion

	#region PRIVATE_METHODS
	private void ActivateGUI()
	{
		// The activeSelf check stops a repeated Pause from starting a second UpdateGUI coroutine
		// or registering this receiver twice.
		if(Debug.isDebugBuild && !mUiRoot.activeSelf)
		{
			mUiRoot.SetActive(true);
			StartCoroutine(UpdateGUI());
			GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
		}
	}

	private void DeactivateGUI()
	{
		if(Debug.isDebugBuild && mUiRoot.activeSelf)
		{
			mUiRoot.SetActive(false);
			GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
		}
	}

	private IEnumerator UpdateGUI()
	{
		// The loop ends on the first frame after the root is deactivated.
		while(mUiRoot.activeSelf)
		{
			// Keep the time slider in sync with the day controller
			if(mTimeSlider.GetValue() != GlobalGameObjects.DayController.timeValue)
			{
				mTimeSlider.SetValue(GlobalGameObjects.DayController.timeValue);
			}
			
			yield return null;
		}
	}

	private void CreateGUI()
	{
		mUiRoot = new GameObject("UI_Root");
		mUiRoot.transform.parent = transform;
		mUiRoot.transform.localPosition = Vector3.zero;

		List<ButtonData> btnData = new List<ButtonData>();
		btnData.Add(new ButtonData("Toggle TV Layout",	OnToggleTVLayoutClicked));
		btnData.Add(new ButtonData("Toggle FPS Display",OnToggleFPSClicked));
		btnData.Add(new ButtonData("Remove Ads",		OnRemoveAdsClicked));
		btnData.Add(new ButtonData("Autosync", 			OnAutosyncClicked));
		btnData.Add(new ButtonData("Show Snapshots", 	OnShowSnapshotsClicked));
		btnData.Add(new ButtonData("Delete Snapshots", 	OnDeleteSnapshotsClicked));
		btnData.Add(new ButtonData("Toggle Cheats",		OnToggleCheatsClicked));
		btnData.Add(new ButtonData("Skip Tutorial",		OnSkipTutorialClicked));
		btnData.Add(new ButtonData("Give Gems",			OnGiveGemsClicked));
		btnData.Add(new ButtonData("Close",				OnCloseClicked));

		// With 10 buttons each is 0.07 of the viewport tall, and the height is converted to world
		// units through the camera's full height (orthographicSize * 2). Buttons are spaced 0.08
		// apart, so centres run from y 0.94 down to 0.22.
		float paddingNormalized = 0.7f / btnData.Count;
		
		Vector2 buttonSize = new Vector2(1f, paddingNormalized * GlobalGameObjects.UICamera.orthographicSize * 2f);

		for(int i = 0; i < btnData.Count; i++)
		{
			CreateButton(btnData[i].text, 
			             buttonSize, 
			         	 new Vector2(0.5f, 0.975f - paddingNormalized * 0.5f - i * (0.8f / btnData.Count)),
			             btnData[i].callback);
		}

		GameObject sliderContainer = new GameObject("Slider");
		sliderContainer.transform.parent = mUiRoot.transform;
		
		Vector2 sliderSize = new Vector2(2f, 0.075f);
		// Placed near the bottom of the viewport, then moved left by half its 2-unit width.
		Vector3 sliderPos = GlobalGameObjects.UICamera.ViewportToWorldPoint(new Vector3(0.5f, 0.075f, GlobalGameObjects.UICamera.nearClipPlane + 0.25f));
		sliderPos.x -= sliderSize.x * 0.5f;

		mTimeSlider = sliderContainer.AddComponent<Slider>();
		mTimeSlider.Init(sliderPos, 
		                 sliderSize,
		                 5000f,
		                 0.035f,
		                 sliderBackground,	Color.white, 
		                 sliderBackground, 	new Color(0.675f, 0.85f, 1f, 1f), 
		                 sliderThumb, 		Color.white, 
		                 sliderIcon,
		                 0.18f,
		                 0f,
		                 0.99f,
		                 0f,
		                 spriteMaterial,
		                 OnSliderValueChanged);

		// Initial sync; after this, UpdateGUI keeps the slider current while the panel is shown.
		mTimeSlider.SetValue(GlobalGameObjects.DayController.timeValue);

		sliderContainer.layer = LayerMask.NameToLayer("UI");

		// Puts every renderer under the container, inactive ones included, on the UI layer.
		Renderer[] renderers = sliderContainer.GetComponentsInChildren<Renderer>( true );
		for ( int i = 0; i < renderers.Length; ++i )
		{	
			renderers[ i ].gameObject.layer = LayerMask.NameToLayer( "UI" );
		}
	}

	private void CreateButton(string text, Vector2 size, Vector2 pos, ButtonInputHandler.InputEndDelegate callback)
	{
		GameObject btn = BasicButton.CreateTextButton(text, btnTextMaterial, btnBackground, spriteMaterial, size, callback, mUiRoot.transform);

		// A quarter unit beyond the near clip plane, so the button sits just in front of the UI
		// camera.
		btn.transform.position = GlobalGameObjects.UICamera.ViewportToWorldPoint(new Vector3(pos.x, pos.y, GlobalGameObjects.UICamera.nearClipPlane + 0.25f));
	}
	#endregion

	#region EVENTS
	private void OnSliderValueChanged(float value)
	{
		GlobalGameObjects.DayController.timeValue = value;			
	}

	private void OnAutosyncClicked()
	{
		GlobalGameObjects.CloudStorageManager.Synchronize();
		// Closes the panel after starting the sync, through the same menu check as Close.
		OnCloseClicked();
	}

	private void OnShowSnapshotsClicked()
	{
		galrerel.CloudStorageManager.Instance.ShowSnapshots("Snapshots");
	}

	private void OnDeleteSnapshotsClicked()
	{
		GlobalGameObjects.CloudStorageManager.DeleteSnapshots();
	}

	private void OnRemoveAdsClicked()
	{
		Config.OnRemoveAdsSucceeded();
	}

	private void OnToggleFPSClicked()
	{
		DebugOutput o = GameObject.FindObjectOfType(typeof(DebugOutput)) as DebugOutput;
		if(o != null)
		{
			o.ToggleDisplay();
		}
	}

	private void OnToggleCheatsClicked() 
	{
		// Passes the same value to Config and Cheats so the two stay in step.
		bool enable = !Config.CheatsEnabled();
		Config.EnableCheats( enable );
		GlobalGameObjects.Cheats.EnableCheats( enable );
	}

	private void OnToggleTVLayoutClicked()
	{
		Config.UseTvLayout( !Config.IsTvLayout() );
	}

	private void OnSkipTutorialClicked()
	{
		TutorialSystem.GetInstance().SkipTutorial();
	}

	private void OnGiveGemsClicked()
	{
		GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, 100000, false);
	}

	private void OnCloseClicked()
	{
		// Close unpauses only when the main menu is closed; otherwise it does nothing.
		if(GlobalGameObjects.MainMenuController.IsClosed())
		{
			UnPause();
		}
	}
	#endregion

	#region IInputMaster_METHODS
	public void OnBackButtonPressed()
	{
		// Unlike Close, the back button unpauses without checking the main menu.
		UnPause();
	}
	
	public int GetBackButtonPriority()
	{
		return 5;
	}
	#endregion

	/// <summary>
	/// Pairs a button label with its click callback for the layout loop in CreateGUI.
	/// </summary>
	private struct ButtonData
	{
		public string text;
		public ButtonInputHandler.InputEndDelegate callback;
		
		public ButtonData(string _text, ButtonInputHandler.InputEndDelegate _callback)
		{
			this.text = _text;
			this.callback = _callback;
		}
	}
}
