// The start: does Unity's part. It builds the scenes' objects (Scenes.cs), loads the first scene
// and steps frames of game time.
//   dotnet run --project host -- --seconds N [--tap SECOND:X,Y ...]
// --tap feeds a tap (touch and mouse button 0) at screen point X,Y (pixels, origin lower left)
// when SECOND of game time has passed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = 30f;
		List<KeyValuePair<float, Vector2>> taps = new List<KeyValuePair<float, Vector2>>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--seconds" && i + 1 < args.Length) seconds = Parse(args[++i]);
			else if (args[i] == "--tap" && i + 1 < args.Length)
			{
				string[] at = args[++i].Split(':', ',');
				taps.Add(new KeyValuePair<float, Vector2>(Parse(at[0]), new Vector2(Parse(at[1]), Parse(at[2]))));
			}
			else { Console.Error.WriteLine("usage: Host --seconds N [--tap SECOND:X,Y ...]"); return 2; }
		}
		taps.Sort((a, b) => a.Key.CompareTo(b.Key));

		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.First);
		bool fingerDown = false;
		StandIn.Run(seconds, StandIn.DefaultFrame, () =>
		{
			if (fingerDown)
			{
				StandIn.FeedTouch(0, Input.mousePosition, TouchPhase.Ended);
				StandIn.ReleaseMouse(0);
				fingerDown = false;
			}
			else if (taps.Count > 0 && Time.realtimeSinceStartup >= taps[0].Key)
			{
				Debug.Log("Host: tap at " + taps[0].Value);
				StandIn.SetMousePosition(taps[0].Value);
				StandIn.FeedTouch(0, taps[0].Value, TouchPhase.Began);
				StandIn.PressMouse(0);
				taps.RemoveAt(0);
				fingerDown = true;
			}
		});
		Application.Quit();
		return 0;
	}

	private static float Parse(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
