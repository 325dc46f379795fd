using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;

/// <summary>
/// Input in the running game (Boot): touches, clicks, keys and a gamepad fed through the stand-in
/// reach the handlers that InputMaster picks among the host's objects; the game camera is the fallback.
/// </summary>
public partial class InputTests : GameTest
{
	private InputDevice mPad;

	private static void Frames(int n)
	{
		for (int i = 0; i < n; i++) StandIn.Step(StandIn.DefaultFrame);
	}

	private static void StartGame()
	{
		Boot.Start();
		Boot.TapToGame();
	}

	private static Vector2 Center { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

	// ---- routing ----
	[Fact]
	public void TapReachesTheObjectUnderIt_TapOnNothingDragsTheCamera()
	{
		StartGame();
		ResourceInputHandler wool = SpawnWool();
		Boot.Tap(Camera.main.WorldToScreenPoint(wool.GetComponent<Collider>().bounds.center));
		Assert.True(wool.isCollected);

		// A drag on empty pasture goes to the fallback, the game camera, which scrolls.
		Transform camera = Camera.main.transform;
		float x = camera.position.x;
		Vector2 from = new Vector2(100f, 300f);
		StandIn.FeedTouch(0, from, TouchPhase.Began);
		Frames(1);
		StandIn.FeedTouch(0, from + new Vector2(200f, 0f), TouchPhase.Moved);
		Frames(1);
		StandIn.FeedTouch(0, from + new Vector2(200f, 0f), TouchPhase.Ended);
		Frames(1);
		Assert.True(camera.position.x < x, "camera at " + camera.position.x);
	}

	// The two rules below are InputMaster's alone; no two host objects under one finger tell them
	// apart, so the tests put minimal handlers of their own in front of the host's game camera.

	/// <summary>A tappable object as BasicButton makes them, on the world's input layer, depth units in front of the game camera.</summary>
	private static GameObject Button(string name, float depth, float priority, List<string> taps)
	{
		GameObject button = BasicButton.CreateButton(name, null, () => taps.Add(name), null, priority);
		button.transform.position = Camera.main.transform.position + new Vector3(0f, 0f, depth);
		button.layer = LayerMask.NameToLayer("RaycastOnly");
		button.GetComponent<BoxCollider>().size = Vector3.one;
		return button;
	}

	/// <summary>Which of two buttons a tap at the centre reaches: "Near" right under the finger, "Far" behind it, its collider's middle far off if wide.</summary>
	private static string Winner(float near, float far, bool wide)
	{
		List<string> taps = new List<string>();
		GameObject[] buttons = { Button("Near", 3f, near, taps), Button("Far", 3.5f, far, taps) };
		if (wide)
		{
			BoxCollider box = buttons[1].GetComponent<BoxCollider>();
			box.size = new Vector3(12f, 12f, 1f);
			box.center = new Vector3(5.5f, 0f, 0f);
		}
		Boot.Tap(Center);
		Frames(1);
		foreach (GameObject button in buttons) Object.Destroy(button);
		Frames(1);
		return Assert.Single(taps);
	}

	[Fact]
	public void HigherPriorityWins_AHandlerOf10000OrMoreOverridesABetterValue()
	{
		StartGame();
		Assert.Equal("Far", Winner(100f, 200f, false));
		// A 9000 right under the finger beats a 9999 whose colliders lie far off ...
		Assert.Equal("Near", Winner(9000f, 9999f, true));
		// ... but a far one of 10000 wins anyway.
		Assert.Equal("Far", Winner(9000f, 10000f, true));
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
		StartGame();
		List<string> calls = new List<string>();
		GameObject go = new GameObject("M");
		go.transform.position = Camera.main.transform.position + new Vector3(0f, 0f, 3f);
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
		Frames(1);
		Boot.Tap(Center);
		Frames(1);
		Assert.Equal(new[] { "M3 begin", "M2 begin", "M3 end False", "M2 end False", "M1 end True" }, calls);
	}

	// ---- back key ----
	[Fact]
	public void EscapeGoesToTheBackButtonReceiver()
	{
		StandIn.DebugBuild = true;
		try
		{
			StartGame();
			BackKey(); // the settings, whose cheat button pauses the game with the tester menu
			Boot.Tap(Boot.ScreenPoint(StandIn.AllGameObjects.Single(g => g.name == "button_cheats" && g.activeInHierarchy)));
			StandIn.Run(1f);
			PauseHandler pause = GlobalGameObjects.PauseHandler;
			Assert.True(pause.IsPaused());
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
		StartGame();
		ConnectPad();
		GamePad pad = GamePadController.GetGamePad(0);
		Assert.Contains(pad, GamePadController.GetActiveGamePads());
		Assert.True(pad.IsActive());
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
			StartGame();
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
			Boot.Tap(new Vector2(Screen.width - 100f, Screen.height - 50f));
			Assert.False(GlobalGameObjects.InputMaster.GetFallbackInputHandler().HasUserInput());
		}
		finally { StandIn.DebugBuild = false; }
	}

	// ---- back key fallback, popup blockers ----
	private static void BackKey()
	{
		StandIn.PressKey(KeyCode.Escape);
		Frames(1);
		StandIn.ReleaseKey(KeyCode.Escape);
		StandIn.Run(2f);
	}

	private static T[] Open<T>() where T : Popup { return Object.FindObjectsOfType<T>(); }

	[Fact]
	public void BackKeyWithNothingOpenShowsTheSettings_ATapOutsideThePopupClosesIt()
	{
		StartGame();
		Vector3 camera = Camera.main.transform.position;
		BackKey();
		Assert.Single(Open<PopupSettings>());

		// The tap lands on the popup's blockers (modal plane, preventer), not on the pasture behind.
		Boot.Tap(new Vector2(5f, 5f));
		StandIn.Run(2f);
		Assert.Empty(Open<Popup>());
		Assert.Equal(camera, Camera.main.transform.position);
	}
}
