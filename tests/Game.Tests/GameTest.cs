using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh player (no objects, time at zero, the game's registries emptied)
/// and an empty data folder for each test, and the log lines the game writes.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly List<KeyValuePair<LogType, string>> Log = new List<KeyValuePair<LogType, string>>();
	protected readonly string DataDir;

	protected GameTest()
	{
		DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		NewPlayer();
		Debug.Logged += OnLogged;
	}

	// The settings' statics as a new process has them: read again from the data folder on first use.
	private static readonly Dictionary<FieldInfo, object> sConfigAtStart = typeof(Config)
		.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
		.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));

	/// <summary>A fresh player, as a new process of the game on the same data folder.</summary>
	protected static void NewPlayer()
	{
		foreach (KeyValuePair<FieldInfo, object> field in sConfigAtStart)
		{
			field.Key.SetValue(null, field.Value);
			if (field.Value is HashSet<int>) ((HashSet<int>)field.Value).Clear();
		}
		StandIn.Reset();
		// The game's own registries outlive a scene in static fields, as in a running player.
		GlobalGameObjects.ResetAllGameObjects();
		// The object pool and the asset bundles keep the assets of an earlier start; a quit is remembered.
		typeof(ObjectPool).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		ObjectPool.isInitialized = false;
		AssetBundleManager.instance.UnloadBundles();
		SaveGameManager.loadedFromSavegame = false;
		Config.applicationHasQuit = false;
		LongPressable.SetLongpressActive(true); // a speech bubble left open switches it off
		GamePadController.Reset();
		InControl.InputManager.ResetStandIn();
	}

	private void OnLogged(LogType type, string text) { Log.Add(new KeyValuePair<LogType, string>(type, text)); }

	protected bool Logged(LogType type, string part)
	{
		return Log.Exists(l => l.Key == type && l.Value.Contains(part));
	}

	public virtual void Dispose()
	{
		Debug.Logged -= OnLogged;
		StandIn.Reset();
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}
}
