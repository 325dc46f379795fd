/*
 * Wraps Unity's scene loading so only one load runs at a time. Each load call creates a persistent
 * instance on first use, sets isLoadingScene and remembers the requested name. LevelWasLoaded
 * clears both; it is reached through OnLevelWasLoaded and, for async loads, through a coroutine
 * that polls the AsyncOperation. A request made while a load is pending is refused with an error
 * log, and the async variants then return null. Loads that bypass this class, or that finish under
 * another name, produce warnings only.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManager : MonoBehaviour
{

	private static SceneManager mInstance = null;

	private enum LoadSceneError
	{
		kSceneAlreadyLoading,
		kSceneLoadedWithoutRequest,
		kWrongSceneLoaded
	}
	/// <summary>
	/// Name of the pending request, empty when nothing is loading; used only for the comparison and
	/// the log messages.
	/// </summary>
	private static string currentlyLoadingScene = String.Empty;

	public static bool isLoadingScene
	{
		get; private set;
	}

	public static string currentSceneName
	{
		// Unity's active scene; an additive load does not change it.
		get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
	}

	public static void LoadScene(string sceneName)
	{
		InternalLoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
	}

	public static AsyncOperation LoadSceneAsync(string sceneName)
	{
		return InternalLoadSceneAsync(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Single);
	}

	public static void LoadSceneAdditiv(string sceneName)
	{
		InternalLoadScene(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	public static AsyncOperation LoadSceneAdditiveAsync(string sceneName)
	{
		return InternalLoadSceneAsync(sceneName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
	}

	private static AsyncOperation InternalLoadSceneAsync(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
	{
		CreateInstance();
		if (!isLoadingScene)
		{
			isLoadingScene = true;
			currentlyLoadingScene = sceneName;
			AsyncOperation levelLoadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
			// The coroutine runs on the persistent instance, so it survives the scene change it is
			// waiting for.
			mInstance.StartCoroutine(mInstance.UpdateLevelLoad(levelLoadOperation, sceneName));
			return levelLoadOperation;
		}
		else
		{
			LogLoadSceneError(sceneName, LoadSceneError.kSceneAlreadyLoading);
			// Null means the request was rejected, so callers must check before using the result.
			return null;
		}
	}

	private static void InternalLoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
	{
		CreateInstance();
		if (!isLoadingScene)
		{
			isLoadingScene = true;
			currentlyLoadingScene = sceneName;
			// The flag stays set until Unity reports the level through OnLevelWasLoaded.
			UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, loadSceneMode);
		}
		else
		{
			LogLoadSceneError(sceneName, LoadSceneError.kSceneAlreadyLoading);
		}
	}

	private static void CreateInstance()
	{
		if (mInstance == null)
		{
			GameObject managerObject = new GameObject("SceneManager");
			mInstance = managerObject.AddComponent<SceneManager>();
			// Kept across scene loads so the callbacks and coroutines that clear the flag keep
			// running after the old scene unloads.
			DontDestroyOnLoad(managerObject);
		}
	}

	private static void LogLoadSceneError(string sceneName, LoadSceneError errorType)
	{
		switch (errorType)
		{
			case LoadSceneError.kSceneAlreadyLoading:
				Debug.LogError("Scene \"" + sceneName + "\" can't be loaded. The scene \"" + currentlyLoadingScene + "\" is currently loading.");
				break;
			case LoadSceneError.kSceneLoadedWithoutRequest:
				Debug.LogWarning("Scene \"" + sceneName + "\" loaded, but loading wasn't started in the SceneManager.\n" +
					"Please use the load methods of our custom SceneManager to load new Scenes.");
				break;
			case LoadSceneError.kWrongSceneLoaded:
				// Just a warning. This happens while debugging.
				Debug.LogWarning("Scene \"" + sceneName + "\" loaded, but the load scene doesn't match the last requested scene: \"" + currentlyLoadingScene + "\".\n" +
					"Please use the load methods of our custom SceneManager to load new Scenes.");
				break;
		}
	}

	private IEnumerator UpdateLevelLoad(AsyncOperation levelLoadOperation, string sceneName)
	{
		while (!levelLoadOperation.isDone)
		{
			yield return null;
		}
		LevelWasLoaded(sceneName);
	}

	private void OnLevelWasLoaded(int sceneIndex)
	{
		LevelWasLoaded(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	private void LevelWasLoaded(string sceneName)
	{
		// Warnings do not stop the reset: the flag and the pending name are always cleared, so a
		// mismatched load still unblocks the next request.
		if (!isLoadingScene)
		{
			LogLoadSceneError(sceneName, LoadSceneError.kSceneLoadedWithoutRequest);
		}
		else if (sceneName != currentlyLoadingScene)
		{
			LogLoadSceneError(sceneName, LoadSceneError.kWrongSceneLoaded);
		}
		isLoadingScene = false;
		currentlyLoadingScene = String.Empty;
	}
}
