using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// Input: touches, clicks, keys and a gamepad fed through the stand-in reach the handlers that
/// InputMaster picks, as in the Pasture scene (cameras, the Game object with InputMaster and its
/// helpers, the game camera as the fallback handler with its CameraController).
/// </summary>
public partial class InputTests : GameTest
{
	private Camera mGameCamera;
	private InputMaster mInput;
	private InputDevice mPad;

	public InputTests()
	{
		// Statics of the game and of the InControl stand-in outlive a scene; a new player starts without them.
		GamePadController.Reset();
		InputManager.ResetStandIn();
		GlobalGameObjects.ResetAllGameObjects();
	}

	public override void Dispose()
	{
		base.Dispose();
		GamePadController.Reset();
		InputManager.ResetStandIn();
		GlobalGameObjects.ResetAllGameObjects();
	}

	// ---- the scene ----
	private void BuildScene(Action more = null)
	{
		StandIn.Compose(() =>
		{
			int ui = LayerMask.NameToLayer("UI");
			GameObject uiCamera = new GameObject("UICamera");
			uiCamera.tag = GlobalGameObjects.UI_CAMERA_TAG;
			uiCamera.layer = ui;
			uiCamera.transform.position = new Vector3(0f, 100f, -10f);
			Camera uic = uiCamera.AddComponent<Camera>();
			uic.orthographic = true;
			uic.orthographicSize = 1f;

			GameObject gameCamera = new GameObject("GameCamera");
			gameCamera.tag = "MainCamera";
			gameCamera.transform.position = new Vector3(0f, 0f, -10f);
			mGameCamera = gameCamera.AddComponent<Camera>();
			gameCamera.AddComponent<ModularInputHandler>();
			gameCamera.AddComponent<CameraController>();

			GameObject game = new GameObject("Game");
			game.AddComponent<Config>();
			game.AddComponent<StateHandler>();
			mInput = game.AddComponent<InputMaster>();
			mInput.defaultGameObject = gameCamera;
			game.AddComponent<MessageSystem>();
			game.AddComponent<ObjectHighlightHandler>();
			game.AddComponent<GamePadHints>();
			game.AddComponent<OnScreenWindowManager>();
			new GameObject("PauseHandler").AddComponent<PauseHandler>();
			// The highlight cursor prefab: four corner sprites.
			GameObject cursor = StandIn.CreatePrefab("HighlightCursor");
			for (int i = 0; i < 4; i++)
			{
				GameObject corner = StandIn.CreatePrefab("Corner" + i);
				corner.AddComponent<SpriteRenderer>();
				corner.transform.parent = cursor.transform;
			}
			StandIn.AddAsset("Prefabs/HighlightCursor", cursor);
			GameObject hud = new GameObject("ShopHud");
			hud.layer = ui;
			hud.transform.position = new Vector3(0f, 100f, 0f);
			ShopHud shop = hud.AddComponent<ShopHud>();
			shop.chestPrefab = StandIn.CreatePrefab("Chest");
			shop.chestPrefab.AddComponent<Animator>();
			shop.chestPrefab.AddComponent<SpriteRenderer>();
			Part("BandBack", shop.chestPrefab, typeof(ShopPartBandBack), typeof(SpriteRenderer));
			Part("band_front_sprite", Part("band_front", Part("chest_big", shop.chestPrefab)), typeof(SpriteRenderer));
			new GameObject("DayController").AddComponent<DayController>().sunPosition = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
			game.AddComponent<PrefabPreloader>().prefabPaths = new[] { "Prefabs/HighlightCursor" };
			if (more != null) more();
		});
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.Step(StandIn.DefaultFrame);
		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
	}

	private static GameObject Part(string name, GameObject parent, params Type[] components)
	{
		GameObject part = StandIn.CreatePrefab(name);
		foreach (Type t in components) part.AddComponent(t);
		part.transform.parent = parent.transform;
		return part;
	}

	/// <summary>A tappable object as BasicButton makes them: box collider, ModularInputHandler, ButtonInputHandler.</summary>
	private static GameObject Button(string name, Vector3 position, float priority, List<string> taps)
	{
		GameObject button = BasicButton.CreateButton(name, null, () => taps.Add(name), null, priority);
		button.transform.position = position;
		// Input colliders of the world lie on RaycastOnly: InputMaster's rays look at that layer, UI and Clouds.
		button.layer = LayerMask.NameToLayer("RaycastOnly");
		button.GetComponent<BoxCollider>().size = Vector3.one;
		return button;
	}

	private static void Frames(int n)
	{
		for (int i = 0; i < n; i++) StandIn.Step(StandIn.DefaultFrame);
	}

	private static void Tap(Vector2 at)
	{
		// The player reports a touch as mouse button 0 as well, at the same place.
		StandIn.SetMousePosition(at);
		StandIn.FeedTouch(0, at, TouchPhase.Began);
		Frames(1);
		StandIn.FeedTouch(0, at, TouchPhase.Ended);
		Frames(2);
	}

	private static Vector2 Center { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

	// ---- routing ----
	[Fact]
	public void TapReachesTheObjectUnderIt_TapOnNothingDragsTheCamera()
	{
		List<string> taps = new List<string>();
		BuildScene(() => Button("Sign", Vector3.zero, 100f, taps));

		Tap(Center);
		Assert.Equal(new[] { "Sign" }, taps);

		// A drag on empty pasture goes to the fallback, the game camera, which scrolls.
		float x = mGameCamera.transform.position.x;
		Vector2 from = new Vector2(100f, 300f);
		StandIn.FeedTouch(0, from, TouchPhase.Began);
		Frames(1);
		StandIn.FeedTouch(0, from + new Vector2(200f, 0f), TouchPhase.Moved);
		Frames(1);
		StandIn.FeedTouch(0, from + new Vector2(200f, 0f), TouchPhase.Ended);
		Frames(1);
		Assert.Single(taps);
		Assert.True(mGameCamera.transform.position.x < x, "camera at " + mGameCamera.transform.position.x);
	}

	[Fact]
	public void HigherPriorityWins_AHandlerOf10000OrMoreOverridesABetterValue()
	{
		List<string> taps = new List<string>();
		BuildScene(() =>
		{
			Button("Low", Vector3.zero, 100f, taps);
			Button("High", new Vector3(0f, 0f, 1f), 200f, taps);
		});
		Tap(Center);
		Assert.Equal(new[] { "High" }, taps);

		// A 9000 right under the finger beats a 9999 whose colliders lie far off ...
		Assert.Equal("Near", NearOrFar(9999f));
		// ... but a far one of 10000 wins anyway.
		Assert.Equal("Far", NearOrFar(10000f));
	}

	/// <summary>In a new scene, which of a 9000 under the finger and a far one of that priority a tap reaches.</summary>
	private string NearOrFar(float farPriority)
	{
		List<string> taps = new List<string>();
		StandIn.Reset();
		BuildScene(() =>
		{
			Button("Near", Vector3.zero, 9000f, taps);
			Far(Button("Far", new Vector3(0f, 0f, 1f), farPriority, taps));
		});
		Tap(Center);
		return Assert.Single(taps);
	}

	private static void Far(GameObject button)
	{
		BoxCollider box = button.GetComponent<BoxCollider>();
		box.size = new Vector3(12f, 12f, 1f);
		box.center = new Vector3(5.5f, 0f, 0f);
	}

	private class Recorder : IInputModule
	{
		public List<string> calls;
		public bool consume;
		public override bool WantsToClaim() { return true; }
		public override bool TouchBegin(int fingerId) { calls.Add(name + priority + " begin"); return consume; }
		public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp) { calls.Add(name + priority + " end " + justCleanUp); return consume; }
	}

	[Fact]
	public void ModulesGetBeginInPriorityOrderUntilOneTakesIt_EveryModuleGetsTheEnd()
	{
		List<string> calls = new List<string>();
		BuildScene(() =>
		{
			GameObject go = new GameObject("M");
			go.layer = LayerMask.NameToLayer("RaycastOnly");
			go.AddComponent<BoxCollider>();
			go.AddComponent<ModularInputHandler>();
			foreach (int p in new[] { 1, 3, 2 })
			{
				Recorder r = go.AddComponent<Recorder>();
				r.calls = calls;
				r.priority = p;
				r.consume = p == 2;
			}
		});
		Tap(Center);
		Assert.Equal(new[] { "M3 begin", "M2 begin", "M3 end False", "M2 end False", "M1 end True" }, calls);
	}

	// ---- back key ----
	[Fact]
	public void EscapeGoesToTheBackButtonReceiver()
	{
		StandIn.DebugBuild = true;
		try
		{
			BuildScene();
			PauseHandler pause = GlobalGameObjects.PauseHandler;
			pause.Pause();
			Frames(1);
			StandIn.PressKey(KeyCode.Escape);
			Frames(1);
			StandIn.ReleaseKey(KeyCode.Escape);
			Assert.False(pause.IsPaused());
		}
		finally { StandIn.DebugBuild = false; }
	}

	// ---- gamepad ----
	private void Press(InputControlType control, float value = 1f)
	{
		mPad.SetControl(control, value);
		Frames(1);
		mPad.SetControl(control, 0f);
		Frames(1);
	}

	private void ConnectPad()
	{
		mPad = new InputDevice("Pad");
		InputManager.AttachDevice(mPad);
		Frames(1);
	}

	[Fact]
	public void ConnectedPadIsActive_StickMovesTheCursor_IdlePadGoesInactive()
	{
		BuildScene();
		ConnectPad();
		GamePad pad = GamePadController.GetGamePad(0);
		Assert.Contains(pad, GamePadController.GetActiveGamePads());
		Assert.True(pad.IsActive());
		// The message is queued (the scene has no message art to show it with).
		Assert.Contains(StandIn.AllGameObjects, g => g.GetComponent<TextOnlyMessage>() != null
			&& g.GetComponent<TextOnlyMessage>().MessageText == galrerel.Language.Get("T_MESSAGE_CONTROLLER_CONNECTED"));

		Vector3 start = pad.GetCursorScreenPosition(true);
		mPad.SetControl(InputControlType.LeftStickX, 1f);
		Frames(10);
		mPad.SetControl(InputControlType.LeftStickX, 0f);
		Frames(1);
		Assert.True(pad.GetCursorScreenPosition(true).x > start.x + 100f, "cursor at " + pad.GetCursorScreenPosition(true));

		StandIn.Run(4.5f);
		Assert.True(pad.IsActive());
		StandIn.Run(1f);
		Assert.False(pad.IsActive());
	}

	// ---- debug windows ----
	[Fact]
	public void DebugWindowsRunACheatSetTheFrameRateAndTheDaytime_AndKeepTapsFromTheWorld()
	{
		StandIn.DebugBuild = true;
		try
		{
			BuildScene(() =>
			{
				Transform manager = OnScreenWindowManager.instance.transform;
				GameObject.Find("Game").AddComponent<Cheats>();
				new GameObject("ResourceManager").AddComponent<ResourceManager>();
				foreach (Type window in new[] { typeof(OnScreenCheatWindow), typeof(OnScreenFrameRate), typeof(OnScreenDaytime) })
				{
					GameObject go = new GameObject(window.Name);
					go.transform.parent = manager;
					go.AddComponent(window);
				}
			});
			ConnectPad();
			Press(InputControlType.RightStickButton);
			Assert.True(OnScreenWindowManager.instance.AreWindowsShown());

			// Cheats: the left column, then the right one down to "Give Gems".
			Assert.False(GlobalGameObjects.ResourceManager.HasResource(Resource.Gem, 1000));
			Press(InputControlType.Action1);
			Press(InputControlType.LeftStickX);
			for (int i = 0; i < 6; i++) Press(InputControlType.LeftStickY, -1f);
			Press(InputControlType.Action1);
			Assert.True(GlobalGameObjects.ResourceManager.HasResource(Resource.Gem, 1000));

			// Frame rate: limited, then the 1 fps preset.
			Press(InputControlType.Action2);
			Press(InputControlType.LeftStickY, -1f);
			Press(InputControlType.Action1);
			Press(InputControlType.Action1);
			Assert.Equal(60, Application.targetFrameRate);
			Press(InputControlType.LeftStickY, -1f);
			Press(InputControlType.Action1);
			Assert.Equal(1, Application.targetFrameRate);

			// Daytime: "Midday".
			Press(InputControlType.Action2);
			Press(InputControlType.LeftStickY, -1f);
			Press(InputControlType.Action1);
			GlobalGameObjects.DayController.timeValue = 0f;
			Press(InputControlType.LeftStickX);
			Press(InputControlType.Action1);
			Assert.InRange(GlobalGameObjects.DayController.timeValue, 0.5f, 0.51f);

			// A tap on the main window does not reach the pasture behind it.
			Tap(new Vector2(Screen.width - 100f, Screen.height - 50f));
			Assert.False(mInput.GetFallbackInputHandler().HasUserInput());
		}
		finally { StandIn.DebugBuild = false; }
	}

	// ---- the running game (Boot): back key fallback, popup blockers, resource bar ----
	private static void BackKey()
	{
		StandIn.PressKey(KeyCode.Escape);
		Frames(1);
		StandIn.ReleaseKey(KeyCode.Escape);
		StandIn.Run(2f);
	}

	private static T[] Open<T>() where T : Popup { return UnityEngine.Object.FindObjectsOfType<T>(); }

	[Fact]
	public void BackKeyWithNothingOpenShowsTheSettings_ATapOutsideThePopupClosesIt()
	{
		Boot.Start();
		Boot.TapToGame();
		Vector3 camera = Camera.main.transform.position;
		BackKey();
		Assert.Single(Open<PopupSettings>());

		// The tap lands on the popup's blockers (modal plane, preventer), not on the pasture behind.
		Boot.Tap(new Vector2(5f, 5f));
		StandIn.Run(2f);
		Assert.Empty(Open<Popup>());
		Assert.Equal(camera, Camera.main.transform.position);
	}

	[Fact]
	public void TappingTheGemCounterOpensTheGemShop()
	{
		Boot.Start();
		Boot.TapToGame();
		// The gem shop's layout prefab and the preloader that serves it, which the host's scene lacks.
		new GameObject("PrefabPreloader").AddComponent<PrefabPreloader>().prefabPaths = new string[0];
		GameObject prefab = StandIn.CreatePrefab("ResourceShopGem");
		ResourceShopLayout layout = prefab.AddComponent<ResourceShopLayout>();
		layout.BackgroundMaterial = layout.TextBackgroundBig = layout.TextShadowBig = layout.TitleMaterial = new Material(Shader.Find("Unlit/Transparent"));
		layout.StretchBoxBackground = layout.StretchBox = layout.closeStretchBox = Resources.Load<Sprite>("Art/Box");
		StandIn.AddAsset("Prefabs/PopupLayouts/ResourceShopGem", prefab);

		ResourceDisplayInputHandler gems = UnityEngine.Object.FindObjectsOfType<ResourceDisplayInputHandler>().Single(r => r.resource == Resource.Gem);
		Boot.Tap(Boot.ScreenPoint(gems.gameObject));
		StandIn.Run(2f);
		PopupResourceShop shop = Assert.Single(Open<PopupResourceShop>());
		Assert.Equal(Resource.Gem, shop.GetResourceType());
		// Its input is in place: a tap outside it closes it.
		Boot.Tap(new Vector2(5f, 5f));
		StandIn.Run(2f);
		Assert.Empty(Open<Popup>());
	}
}
