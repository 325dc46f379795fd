using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh player (no objects, time at zero) and an empty data folder for each
/// test, and the log lines the game writes.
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
		StandIn.Reset();
		Debug.Logged += OnLogged;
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
