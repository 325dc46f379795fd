using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the game from the first scene as the host does (host/Scenes.cs builds the scenes) and
/// taps the screen like a user. Call it from a GameTest, which gives a fresh player and data folder.
/// </summary>
public static class Boot
{
	/// <summary>Registers the scenes, loads the first one and runs frames until the main menu is up.</summary>
	public static void Start()
	{
		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.First);
		if (!RunUntil(() => State == StateHandler.State.Menu && GlobalGameObjects.SaveGameManager.FinishedLoading(), 60f))
			throw new TimeoutException("the main menu did not come up");
	}

	public static StateHandler.State State
	{
		get { return GlobalGameObjects.StateHandler == null ? StateHandler.State.None : GlobalGameObjects.StateHandler.GetState(); }
	}

	/// <summary>Runs frames until done answers true or the seconds (real time) are spent; answers done.</summary>
	public static bool RunUntil(Func<bool> done, float seconds)
	{
		for (float end = Time.realtimeSinceStartup + seconds; !done() && Time.realtimeSinceStartup < end;)
			StandIn.Step(StandIn.DefaultFrame);
		return done();
	}

	/// <summary>A tap at a screen point (pixels, origin lower left): finger and mouse button down for a frame, then up.</summary>
	public static void Tap(Vector2 point)
	{
		StandIn.SetMousePosition(point);
		StandIn.FeedTouch(0, point, TouchPhase.Began);
		StandIn.PressMouse(0);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.FeedTouch(0, point, TouchPhase.Ended);
		StandIn.ReleaseMouse(0);
		StandIn.Step(StandIn.DefaultFrame);
	}

	/// <summary>
	/// From the main menu to the Game state: taps what a user taps, the confirming button of each
	/// popup on the way (consent, cloud storage, daily reward) and Play, until the game runs with
	/// no popup open.
	/// </summary>
	public static void TapToGame()
	{
		for (int i = 0; i < 20 && !(State == StateHandler.State.Game && !PopupOpen); i++)
		{
			GameObject button = PopupOpen ? Button("ButtonYes") ?? Button("ok") : Button("PlayButton");
			if (button != null) Tap(ScreenPoint(button));
			StandIn.Run(2f);
		}
		if (State != StateHandler.State.Game || PopupOpen) throw new TimeoutException("the game did not start: " + State);
	}

	/// <summary>Waits for the button of that name to come up (a popup opening), lets it settle, taps it and runs a second.</summary>
	public static void TapButton(string name)
	{
		if (!RunUntil(() => Button(name) != null, 10f)) throw new TimeoutException("no button " + name);
		StandIn.Run(1f);
		Tap(ScreenPoint(Button(name)));
		StandIn.Run(1f);
	}

	private static bool PopupOpen { get { return UnityEngine.Object.FindObjectsOfType<Popup>().Length > 0; } }

	/// <summary>An active button of that name that can be hit (its collider on, its size not zero).</summary>
	private static GameObject Button(string name)
	{
		return StandIn.AllGameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy
			&& g.GetComponent<Collider>() != null && g.GetComponent<Collider>().enabled && g.transform.lossyScale.x > 0.01f);
	}

	/// <summary>Where an object's collider is seen on the screen through the UI camera.</summary>
	public static Vector2 ScreenPoint(GameObject go)
	{
		return GlobalGameObjects.UICamera.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center);
	}
}
