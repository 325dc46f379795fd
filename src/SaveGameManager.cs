/*
 * Runs the whole save and load cycle. On first Start it resolves internal and external storage
 * paths, then runs the LoadScene coroutine. That coroutine shows the loading screen, fills the
 * object pool, adds the Pasture scene and feeds the save files to SaveGameDeserializer in a fixed
 * order while advancing a progress bar. Saving writes four files (manager, global objects, the
 * current environment's specific objects, and local data), each holding the SaveGameObject
 * subclasses listed for it, through a temp file that then replaces the target. allowSave is
 * cleared during every load and write and set again afterwards, so autosave, pause and quit saves
 * are skipped while it is off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using galrerel;
using UnityEngine;

/// <summary>
/// This manager is the main class to save all game objects. All game objects have to be an instance of SaveGameObject.
/// First of all the manager load all savgame informaion included in manager.xml, globalobjects.xml and globalenvironments.xml
/// (global ui items). After this the player should be in free movement mode and can play without any problems.
/// 
/// After all the manager load specific enviroment informations like the tower, enclosure, or such kind of stuff.
/// The Savegames are saved periodically by special events, like first touch on playing field or if the app is interrupted.
/// </summary>
public class SaveGameManager : MonoBehaviour {

	public const string FILENAME_MANAGER = "Manager"; 							// SaveGameManger containing general game informations like level, currency, current chapter, etc.
	public const string FILENAME_GLOBAL_OBJECTS = "GlobalObjects";				// ObjectPool informations (GameObjects) and other game objects
	public const string FILENAME_SPECIFIC_OBJECTS = "SpecificObjects";			// Prefab specific informations (tower, enclosure, collection boxes, etc.)
	public const string FILENAME_LOCAL_DATA = "Local";							// Local encrypted Advertisement and Tracking wrk

	/// <summary>
	/// GetFilePathForDefaultSavegame appends the complete file name, so "Manager" becomes
	/// Assets/Resources/DefaultSaveGames/cns2_Manager.xml.
	/// </summary>
	private const string DEFAULT_SAVEGAME_PATH = "Assets/Resources/DefaultSaveGames";
	private static byte[] rgbKey;
	private static byte[] rgbIV;
	/// <summary>
	/// Shared by every encryptor and decryptor. It is created once by InitializeEncryption, so
	/// saving and loading use the same provider, key and IV.
	/// </summary>
	private static DESCryptoServiceProvider key;

	public delegate void SaveGameDelegate ();
	/// <summary>
	/// Invoked once near the end of LoadScene, after the screen has faded out and before the
	/// loading screen is removed.
	/// </summary>
	public SaveGameDelegate OnFinishedLoading;
	public SaveGameDelegate OnReloadManager;

	public LoadingScreen mLoadingScreen;
	public bool startNewGame;

	private bool mFinishedLoading = false;
	private bool mInitialized = false;
	private float mTimestamp = 0f;
	/// <summary>
	/// Set only when LoadScene finishes. Save, SaveLocalSavegame and the autosave loop check it, so
	/// they write nothing before the first full load.
	/// </summary>
	private bool mGameLoaded = false;

	/// <summary>
	/// True only when startNewGame is off and the manager file, or the custom path, exists when
	/// LoadScene starts.
	/// </summary>
	public static bool loadedFromSavegame = false;
	
	private static string mInternalDataPath = string.Empty;
	private static string mExternalDataPath = string.Empty;
	/// <summary>
	/// Non-empty only from LoadCustomSaveGame until the end of the next LoadScene. While set, it
	/// replaces the normal file lookup, and LoadScene clears it when done.
	/// </summary>
	private static string mCustomSaveGamePath = string.Empty;
	
	/// <summary>
	/// Each array lists the SaveGameObject subclasses written to one file. LOCAL repeats
	/// SaveGameObjectManager, but the local file is always written with the LocalSaveGameValue
	/// attribute type instead of the caller's attribute types.
	/// </summary>
	readonly Type[] MANAGER_CLASS_TYPES = new Type[] { typeof(SaveGameObjectManager), typeof(SaveGameObjectItem) }; 		// Save GameObjects with manager data (globalmanager, datamanager, etc) 
	readonly Type[] GLOBAL_CLASS_TYPES = new Type[] { typeof(SaveGameObjectPoolGlobal) }; 								// Save GameObjects with global purpose
	readonly Type[] SPECIFIC_CLASS_TYPES = new Type[] { typeof(SaveGameObjectOther), typeof(SaveGameObjectPoolSpecific) }; // Save Game Objects with specific enviroment, like tower, etc.
	readonly Type[] LOCAL_CLASS_TYPES = new Type[] { typeof(SaveGameObjectManager) }; 															// Save local game objects
	readonly Type[] ALL_CLASS_TYPES = new Type[] { typeof(SaveGameObjectManager), typeof(SaveGameObjectItem), typeof(SaveGameObjectOther),
		typeof(SaveGameObjectPoolGlobal), typeof(SaveGameObjectPoolSpecific) };

	/// <summary>
	/// If you want, you can disallow the game to save from the beginning. If you used the load script in a scene,
	/// do not remove it. Better only disable it to avoid a wrong loading.
	/// 
	/// If all load scripts were removed, after the first subscene load, the save manager enable saves again.
	/// 
	/// </summary>
	public bool allowSave = true;
	/// <summary>
	/// Set enable by default, you can use the autosave function if you need it. Most of the time it is not necessary.
	/// </summary>
	public bool shouldAutoSave = true;
	/// <summary>
	/// Indicate if the file should be encrypted or if it is only temporary stored in a normal xml file. 
	/// This is usefull for testing.
	/// </summary>
	public bool enableEncryption = true;
	/// <summary>
	/// Loading times could be console logged
	/// </summary>
	public bool logLoadingStatus = true;
	/// <summary>
	/// This variable contains interval of autosave in seconds (60).
	/// </summary>
	private float autoSaveIntervals = 60;

	#region Lists
	/// <summary>
	/// This is a list of all save game observer, for example, you have a savegame save critical game playing field and
	/// you want to record a replay of this. That means if you want different save locks, means what is allow to save or not
	/// you must implement an authorizer to set the flag depend on your game context. For this, you can use the list of save
	/// observers. Every savegame manager call first the method PreSaveGame to inform observers, and after this the save
	/// observers call AllowSaveGame if there is an reaseon the save game should not be save. This is done for all save
	/// observers. If ther is no more reason the save should be disallowed, the savegame is save and all game objects in scene
	/// get informed with the method PostSaveGame.
	/// </summary>
	private List<ISaveGameObserver> mObserver = new List<ISaveGameObserver>();
	/// <summary>
	/// Each authorizer's answer is ANDed into allowSave, so a single false blocks that save.
	/// </summary>
	private List<ISaveGameAuthorizer> mAuthorizer = new List<ISaveGameAuthorizer>();
	#endregion

	#region Init

	// Use this for initialization
	void Start()
	{		
		// mInitialized is per instance and only set here, so path setup and loading run once per
		// component, while the autosave coroutine starts either way.
		if(!mInitialized) 
		{
			AndroidJavaClass classInstance = new AndroidJavaClass("com.hg.android.cocos2dx.Application"); 
			AndroidJavaObject objectInstance = classInstance.CallStatic<AndroidJavaObject>("getInstance");
			AndroidJavaObject filesAbsolutePath = objectInstance.Call<AndroidJavaObject> ("getFilesDir");
			// The internal path comes from the Android application's files directory through JNI,
			// the external one from persistentDataPath. Both end in a slash and
			// GetCompleteFileName adds a leading one, so built paths contain a double slash.
			mInternalDataPath = filesAbsolutePath.Call<string> ("getAbsolutePath") + "/";
			mExternalDataPath = Application.persistentDataPath + "/";
			mInitialized = true;
			
			//  Reset all values to default, because we are not sure if they are overwitten in a previous scene
			GlobalGameObjects.ResetAllGameObjects();
			
			// LoadScene waits two frames before it does anything, which gives other components
			// time to run their own Start.
			StartCoroutine(LoadScene());

		}
		StartCoroutine (SaveGamePeriodically());
	}
	
	/// <summary>
	/// Creates the provider and the key bytes only once. Both GetEncryptionKey and GetDecryptionKey
	/// call this first, so either can be called first.
	/// </summary>
	private static void InitializeEncryption() 
	{
		if(key == null) 
		{
			key = new DESCryptoServiceProvider();
			rgbKey = Encoding.ASCII.GetBytes("CHANGEME");
			rgbIV = Encoding.ASCII.GetBytes("CHANGEIV");
		}
	}

	/// <summary>
	/// Returns the path to the default savegame location, which is included in the resources folder.
	/// </summary>
	/// <returns>Path to default savegame</returns>
	/// <param name="fileName">File name including extension</param>
	public static string GetFilePathForDefaultSavegame (string fileName)
	{
		return DEFAULT_SAVEGAME_PATH + GetCompleteFileName (fileName);
	}
	
	/// <summary>
	/// Returns the file path of a specified file, checking if it already exists in internal files directory and returning 
	/// that path, otherwise returning the path in the file directory on sdcard. 
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="fileName">File name including extension</param>
	/// <param name="forceInternal">If set to <c>true</c> it will force returning the internal storage path.</param>
	public static string GetFilePath (string fileName, bool forceInternal)
	{
		// For GetFilePath("Manager", false) the internal path ending in /cns2_Manager.xml is
		// returned if that file exists, otherwise the external one. Saves always pass true and so
		// write internally, while loads prefer internal and fall back to external.
		fileName = GetCompleteFileName (fileName);
		string internalFilename = mInternalDataPath + fileName;
		string externalFilename = mExternalDataPath + fileName;
		
		if (forceInternal) {
			return internalFilename;
		}

		if (File.Exists (internalFilename)) {
			return internalFilename;
		} else {
			return externalFilename;
		}
	}

	/// <summary>
	/// Same as GetFilePath(string fileName, bool forceInternal) but withouth any filename
	/// </summary>
	public static string GetFilePath (bool forceInternal)
	{
		if (forceInternal) {
			return mInternalDataPath;
		} else {
			return mExternalDataPath;
		}
	}
	
	public static string GetFileNameForSpecificObject (Environments environment)
	{
		// The enum value is formatted by its name, so an environment member X gives
		// SpecificObjects_X.
		return FILENAME_SPECIFIC_OBJECTS + "_" + environment;
	}

	public static string GetCompleteFileName (string fileName)
	{
		return "/" + "cns2_" + fileName + ".xml";
	}

	#endregion
	
	#region Save and Load

	/// <summary>
	/// This coroutine starts periodically the save game every autoSaveIntervals seconds.
	/// </summary>
	/// <returns>The game periodically.</returns>
	IEnumerator SaveGamePeriodically ()
	{
		// Runs for the life of the component. Each pass waits autoSaveIntervals seconds of scaled
		// time, then saves only if saving is allowed, autosave is on and the first load has
		// completed.
		while (true) {
			yield return new WaitForSeconds (autoSaveIntervals);
			if(allowSave && shouldAutoSave && mInitialized && mGameLoaded)
			{
				Save (SaveEventType.kAutoSave , true);
			}
		}
	}

	/// <summary>
	/// The loading procedure is the main part of the save game manager. At first the manager can check if there 
	/// The file does not need to exist, then a new savegame will start. 
	/// After all, the manager load all favorable game objects (manager data objects, game objects, and specific environments objects)
	/// define in an order to guarantee no problem during the loading. 
	/// The basic sequence is:
	/// 1. Show loading animation
	/// 2. Load unity scene
	/// 3. Load animations
	/// 3. Prefabs and SaveGame
	/// 4. Clean up and fade out screen
	/// </summary>
	/// <returns>The scene.</returns>
	IEnumerator LoadScene ()
	{
		// Wait for setting up savegame manager
		yield return null;
		yield return null;

		// The caller's allowSave value is kept here, and saving stays blocked for the whole load
		// until it is restored at the end, so periodic or pause saves cannot write half-loaded
		// state.
		bool allow = allowSave;
		allowSave = false;

		// Default environment files are copied first, so the specific-objects load later in this
		// sequence finds a file even when none was saved yet.
		CopyDefaultSavegames();

		string path = string.IsNullOrEmpty(mCustomSaveGamePath) ? GetFilePath (FILENAME_MANAGER, false) : mCustomSaveGamePath;
		loadedFromSavegame = !startNewGame && File.Exists (path);
		
		InitStatusLog();

		// Each step reads the current progress on entry and adds its own share, so the steps must
		// run strictly one after another, each awaited through yield return StartCoroutine.
		yield return StartCoroutine (StartFadeIn ());
		yield return StartCoroutine (StartLoadingAnimation (0.10f));
		LogStatus("SceneAnimations");

		yield return StartCoroutine (InitObjectPool(0.010f));
		LogStatus("ObjectPool");

		yield return StartCoroutine (LoadLevel(0.248f));
		LogStatus("UnityScene");
		
		yield return StartCoroutine (LoadAnimations(0.010f));
		LogStatus("Animations");
		
		yield return StartCoroutine (LoadPrefabsAndSaveGame (0.65f));
		LogStatus("Prefabs and SaveGame");
		
		yield return StartCoroutine (mLoadingScreen.FadeOutScreen (1.50f));
		
		mFinishedLoading = true;
		if (OnFinishedLoading != null)
			OnFinishedLoading ();
		
		mLoadingScreen.Remove ();
		mLoadingScreen = null;

		FinishStatusLog();
		yield return null;

		// Cleared only after loading completes, so the next LoadScene goes back to the normal
		// files.
		mCustomSaveGamePath = string.Empty;
		allowSave = allow;
		mGameLoaded = true;
	}

	void InitStatusLog()
	{
		if(logLoadingStatus)
		{
			// mTimestamp holds the last checkpoint. LogStatus reports the time since it and moves
			// it forward, so each log line times exactly one step.
			mTimestamp = Time.realtimeSinceStartup;
			Debug.Log(string.Format("Started loading {0} at {1:0.00}.", loadedFromSavegame ? "from savegame" : "new game", mTimestamp));
		}
	}

	void LogStatus(string identifier)
	{
		if(logLoadingStatus)
		{
			float timestamp = Time.realtimeSinceStartup;
			Debug.Log(string.Format("Loading {0} took {1:0.00} seconds.", identifier, timestamp - mTimestamp));
			mTimestamp = timestamp;
		}
	}

	void FinishStatusLog()
	{
		if(logLoadingStatus)
		{
			mTimestamp = Time.realtimeSinceStartup;
			Debug.Log(string.Format("Finished loading at {0:0.00}.", mTimestamp));
			mTimestamp = 0f;
		}
	}
	

	IEnumerator StartFadeIn ()
	{ 
		// Wait for loading the scene
		yield return null;
		yield return null;
					
		float delay = mLoadingScreen.StartFadeIn ();
		yield return StartCoroutine (Helper.WaitForRealSeconds (delay));
	}

	/// <summary>
	/// Copies the default savegames from resources to internal data folder if there are any savegames missing.
	/// This function ensures that even if somebody deletes one of our savegames, there is still the possibility to start the game.
	/// </summary>
	public void CopyDefaultSavegames ()
	{
		// copy all source savegame files into the local savegame folder
		Environments[] environments = (Environments[])Enum.GetValues (typeof(Environments));
		for (int i = 0; i < environments.Length; i++) {
			string targetPath = GetFilePath (GetFileNameForSpecificObject (environments [i]), true);
			// Only missing files are filled in, so existing saves are never overwritten. Each copy
			// is encrypted the same way CreateSaveFile would write it, so LoadGame's first pass
			// can read it.
			if (!File.Exists (targetPath)) {
				// load from resources and save into
				TextAsset loadedFile = Resources.Load<TextAsset> ("DefaultSaveGames/cns2_" + GetFileNameForSpecificObject (environments [i]));
				if (loadedFile != null) {
					using (FileStream file = File.Create (targetPath)) {
						byte[] data = Encoding.UTF8.GetBytes(loadedFile.text);
						if(enableEncryption)
						{
							using (CryptoStream cs = new CryptoStream(file, SaveGameManager.GetEncryptionKey(), CryptoStreamMode.Write)) {
								cs.Write(data, 0, data.Length);
							}
						}
						else
						{
							file.Write(data, 0, data.Length);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Decrypts to file.
	/// </summary>
	/// <returns>The path of the decrypted file</returns>
	/// <param name="filepath">Filename of source file to decrypt.</param>
	public string DecryptToFile (string filepath)
	{
		// Only the exact empty string is rejected here; a null path throws inside the try and ends
		// in the catch, which also returns an empty string.
		if (filepath == string.Empty) {
			Debug.LogError ("Error during deserialization:\n" + "Empty filepath");
			return string.Empty;
		}
		
		try {
			// The output sits beside the source, so a.xml becomes a_plain.xml. Bytes are copied
			// one by one through the decrypting stream until ReadByte returns -1.
			string newFileName = filepath.Replace (".xml", "_plain.xml");
			using (FileStream fsread = new FileStream (filepath, FileMode.Open)) {
				using (CryptoStream cs_read = new CryptoStream (fsread, SaveGameManager.GetDecryptionKey (), CryptoStreamMode.Read)) {
					using (FileStream fsdecrypted = File.Create (newFileName)) {
						int data = cs_read.ReadByte ();
						while (data != -1) {
							fsdecrypted.WriteByte ((byte)data);
							data = cs_read.ReadByte ();
						}
					}
				}
			}
			Debug.Log ("Save decrypted file to: " + newFileName);
			return newFileName;
		} catch (Exception ex) {
			Debug.LogError ("Error during deserialization:\n" + ex.Message);
			return string.Empty;
		}
	}

	IEnumerator StartLoadingAnimation (float progress)
	{
		// save progress of loaded scene (logo animation)
		float progressOnStart = mLoadingScreen.GetProgress ();
		
		// Wait for loading the scene
		yield return null;
		yield return null;
		
		float delay = mLoadingScreen.StartAnimation ();
		yield return StartCoroutine (Helper.WaitForRealSeconds (delay));

		mLoadingScreen.SetProgress (progressOnStart + progress);
	}

	IEnumerator LoadAssetBundles ()
	{
		AssetBundleManager.instance.SetDefinition("hd");
		AssetBundleManager.instance.SetBundleType(GlobalGameObjects.EnvironmentsManager.GetCurrentEnvironmentData().assetBundleType);
		yield return AssetBundleManager.instance.Initialze();
		yield return AssetBundleManager.instance.LoadBundle("prefabs");
		yield return AssetBundleManager.instance.LoadBundle("particles.hd_default");
	}

	IEnumerator InitObjectPool (float progress)
	{
		float progressOnStart = mLoadingScreen.GetProgress ();
		// An existing pool is reset first. The second check enters initialization only if the pool
		// is then uninitialized, calling Initialize once per frame until it reports 1 or more.
		if (ObjectPool.isInitialized) {
			ObjectPool.GetInstance ().Reset ();
		}
		if (!ObjectPool.isInitialized) {
			float objectPoolProgress = 0.0f;
			while (objectPoolProgress < 1f) {
				objectPoolProgress = ObjectPool.GetInstance ().Initialize (false);
				mLoadingScreen.SetProgress (progressOnStart + progress * objectPoolProgress);
				yield return null;
			}
		}
		yield return null;
	}
	
	IEnumerator LoadLevel (float progress)
	{ 
		// save progress of loaded scene (logo animation)
		float progressOnStart = mLoadingScreen.GetProgress ();
		
		string levelName = "Pasture";
		// Pasture is added on top of the current scene, and each frame the step's share is scaled
		// by asyncLevelLoad.progress until the load is done.
		AsyncOperation asyncLevelLoad = SceneManager.LoadSceneAdditiveAsync (levelName);
		while (!asyncLevelLoad.isDone) {			
			mLoadingScreen.SetProgress (progressOnStart + progress * asyncLevelLoad.progress);
			yield return null;
		}
		yield return null;
	}
	
	IEnumerator LoadAnimations (float progress)
	{
		// save progress of loaded scene (logo animation)
		float progressOnStart = mLoadingScreen.GetProgress ();

		Animations.Init ();
		
		yield return null;
		
		mLoadingScreen.SetProgress (progressOnStart + progress);
	}
	
	IEnumerator LoadPrefabsAndSaveGame (float progress)
	{
		// save progress of loaded scene (logo animation)
		float progressOnStart = mLoadingScreen.GetProgress ();

		SaveGameDeserializer deserializer = new SaveGameDeserializer ();
		// Without a custom path the order is fixed: local and manager data, then asset bundles and
		// the reloaded pool, then global objects, and finally the specific file of the environment
		// EnvironmentsManager reports after those files are applied.
		if (string.IsNullOrEmpty(mCustomSaveGamePath))
		{
			if (loadedFromSavegame) {

				deserializer.LoadGame (GetFilePath (FILENAME_LOCAL_DATA, false));
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.01f);

				deserializer.LoadGame (GetFilePath (FILENAME_MANAGER, false));
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.05f);
				
				yield return StartCoroutine (LoadAssetBundles ());
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.50f);
				
				yield return StartCoroutine (ObjectPool.GetInstance ().ReloadObjectPool ());
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.90f);

				deserializer.LoadGame (GetFilePath (FILENAME_GLOBAL_OBJECTS, false));
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.95f);
				
			} else {
				
				yield return StartCoroutine (LoadAssetBundles ());
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.45f);
				
				yield return StartCoroutine (ObjectPool.GetInstance ().ReloadObjectPool ());
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.90f);					
				
				// A new game has no file to read, so every ISavegameSerializeable in the scene
				// gets OnLoad with every SaveGameValueBase subclass in this assembly.
				List<Type> attributes = new List<Type>();
				Type[] exportedTypes = this.GetType().Assembly.GetTypes();
				for(int i=0; i<exportedTypes.Length; i++)
				{
					if(exportedTypes[i].IsSubclassOf(typeof(SaveGameValueBase)))
					{
						attributes.Add(exportedTypes[i]);
					}
				}
				MonoBehaviour[] mOBehaviours = FindObjectsOfType<MonoBehaviour>();
				for(int i=0; i<mOBehaviours.Length; i++)
				{
					ISavegameSerializeable iss = mOBehaviours[i] as ISavegameSerializeable;
					if(iss != null)
					{						
						iss.OnLoad(attributes);
					}
				}
				mLoadingScreen.SetProgress (progressOnStart + progress * 0.95f);
			}
			Environments currentEnvironment =  GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
			deserializer.LoadGame (GetFilePath (GetFileNameForSpecificObject (currentEnvironment), false));
		}
		else
		{
			// A custom file is loaded on its own, with no asset bundle or pool reload.
			deserializer.LoadGame (mCustomSaveGamePath);
		}
		
		yield return null;
		
		mLoadingScreen.SetProgress (progressOnStart + progress);
	}

	/// <summary>
	/// This method is for reload all global objects. First of all disable all, then load all changes from xml.
	/// </summary>
	public void ReloadGlobalObjects()
	{
		// Saving is blocked only for this synchronous load. It is then set to true, not to its
		// earlier value.
		allowSave = false;
		SaveGameDeserializer deserializer = new SaveGameDeserializer ();
		deserializer.LoadGame (GetFilePath (FILENAME_GLOBAL_OBJECTS, false));
		allowSave = true;
	}

	/// <summary>
	/// This method is for loading specific objects of an enviroment.
	/// First of all disable all, then load all changes from xml.
	/// </summary>
	/// <param name="currentEnvironment">Enum describing the new environment</param>
	public void ReloadSpecificObjectsForEnvironment(Environments currentEnvironment)
	{
		allowSave = false;
		SaveGameDeserializer deserializer = new SaveGameDeserializer ();
		deserializer.LoadGame (GetFilePath (GetFileNameForSpecificObject (currentEnvironment), false));
		allowSave = true;
	}

	public bool FinishedLoading ()
	{
		return mFinishedLoading;
	}
	
	void OnApplicationPause (bool isPaused)
	{
		if (isPaused) {
			// Pausing and quitting both go through Save, so they obey the same allowSave, loaded
			// and authorizer checks as any other save.
			Save (SaveEventType.kEnterBackground, true);
		}
	}

	void OnApplicationQuit ()
	{
		Save (SaveEventType.kEnterBackground, true);
	}

	public enum SaveEventType : int
	{
		kAutoSave = 0,
		kEnterBackground,
		kTriggeredByUser,
		kEnvironmentChange,
	};
	
	/// <summary>
	/// Saves all game objects unencrypted into a custom file on the external storage.
	/// </summary>
	/// <param name="fileName">File name, the extension .xml is added if missing.</param>
	/// <param name="attributes">Attributes of the values to save.</param>
	public void SaveCustomFile(string fileName, params Type[] attributes)
	{
		if (!fileName.EndsWith(".xml"))
		{
			fileName += ".xml";
		}
		// Custom files go to a fixed folder on external storage, created if missing, and are
		// always written unencrypted with every SaveGameObject type. allowSave and mGameLoaded are
		// not checked here.
		string targetPath = Framework.GetExternalStorageDirectory () + "/TalriTia/";
		if (!targetPath.EndsWith ("/"))
			targetPath += '/';
		Directory.CreateDirectory(targetPath);
		
		allowSave = false;
		
		SaveGameSerializer serializer = new SaveGameSerializer();
		
		CreateSaveFile(serializer, targetPath + fileName, ALL_CLASS_TYPES, false, attributes);
		
		allowSave = true;
	}

	public void SaveLocalSavegame(SaveEventType saveType, bool encrypt)
	{
		if (allowSave && mGameLoaded) {
			for (int i=0; i < mObserver.Count; i++) {
				mObserver [i].PreSaveGame (saveType);
			}
			
			for (int j=0; j < mAuthorizer.Count; j++) {
				// Observers are told before any authorizer is asked. A false answer blocks this
				// save only, because allowSave is set back to true below.
				allowSave &= mAuthorizer [j].AllowSaveGame ();
			}
			
			if (allowSave) {
				allowSave = false;
				SaveGameSerializer serializer = new SaveGameSerializer ();
				
				CreateSaveFile (serializer, GetFilePath (FILENAME_LOCAL_DATA, true), LOCAL_CLASS_TYPES, enableEncryption && encrypt, new Type[] { typeof(LocalSaveGameValue) });
			}
			allowSave = true;
		}
	}

	/// <summary>
	/// This method save the game using all save game attributes. The game manager first check if the save is allowed by all observer and authorizer.
	/// If yes, save game like described above.
	/// </summary>
	/// <param name="saveType">Save type.</param>
	public void Save(SaveEventType saveType, bool encrypt)
	{
		Save (saveType, encrypt, new Type[] { typeof(SaveGameValue) });
	}

	void Save (SaveEventType saveType, bool encrypt, params Type[] attributes)
	{
		// Nothing is written when no attribute types are given.
		if(attributes == null || attributes.Length == 0)
		{
			Debug.LogWarning("No attributes specified, that should be saved. Abort saving.");
			return;
		}
		
		if (allowSave && mGameLoaded) {
			for (int i=0; i < mObserver.Count; i++) {
				mObserver [i].PreSaveGame (saveType);
			}
			
			for (int j=0; j < mAuthorizer.Count; j++) {
				allowSave &= mAuthorizer [j].AllowSaveGame ();
			}
			
			if (allowSave) {
				allowSave = false;
				
				Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
				
				SaveGameSerializer serializer = new SaveGameSerializer ();
					
				// Four files are written in turn with one serializer: manager, global and specific
				// use the caller's attribute types, and local always uses LocalSaveGameValue.
				// CreateSaveFile catches and logs its own errors, so one failed file does not stop
				// the rest.
				CreateSaveFile (serializer, GetFilePath (FILENAME_MANAGER, true), MANAGER_CLASS_TYPES, enableEncryption && encrypt, attributes); 
				
				CreateSaveFile (serializer, GetFilePath (FILENAME_GLOBAL_OBJECTS, true), GLOBAL_CLASS_TYPES, enableEncryption && encrypt, attributes);

				CreateSaveFile (serializer, GetFilePath (GetFileNameForSpecificObject (currentEnvironment), true), SPECIFIC_CLASS_TYPES, enableEncryption && encrypt, attributes);

				CreateSaveFile (serializer, GetFilePath (FILENAME_LOCAL_DATA, true), LOCAL_CLASS_TYPES, enableEncryption && encrypt, new Type[] { typeof(LocalSaveGameValue) });
			}
			allowSave = true;
		}
	}

	/// <summary>
	/// Gets the encryption key.
	/// </summary>
	/// <returns>The encryption key.</returns>
	public static ICryptoTransform GetEncryptionKey ()
	{
		InitializeEncryption ();
		// A new transform is created on every call, so each CryptoStream gets its own.
		return key.CreateEncryptor (rgbKey, rgbIV);
	}

	public static ICryptoTransform GetDecryptionKey()
	{
		InitializeEncryption();
		return key.CreateDecryptor (rgbKey, rgbIV);
	}

	public static void CreateSaveFile (SaveGameSerializer serializer, string filename, Type[] types, bool encrypt, params Type[] attributes)
	{
		try {
			// Writes to a _tmp sibling first, so cns2_Manager.xml is staged as
			// cns2_Manager_tmp.xml. Only after the stream is closed is the old file deleted and
			// the temp moved into place, so if serializing or writing throws, the previous save
			// stays as it was.
			string tempPath = filename.Replace (".xml", "_tmp.xml");
			byte[] data = Encoding.UTF8.GetBytes (serializer.SaveGame (types, attributes));
			using (FileStream file = File.Create (tempPath)) {
				if (encrypt) {
					// Disposing the CryptoStream writes the final padded block, which must happen
					// before the outer file stream closes.
					using (CryptoStream cs = new CryptoStream (file, GetEncryptionKey (), CryptoStreamMode.Write)) {
						cs.Write (data, 0, data.Length);
					}
				} else {
					file.Write (data, 0, data.Length);
				}
			}
			File.Delete (filename);
			File.Move (tempPath, filename);
			Debug.Log ("saved to " + filename);
		} catch (Exception e) {
			Debug.LogError ("Error saving game at path: " + filename + "\n" + e.Message);
		}
	}

	/// <summary>
	/// Deletes the manager, global and every environment's specific file from internal storage; the
	/// local data file and any external copies are left in place.
	/// </summary>
	public void DeleteSavegame()
	{
		File.Delete (GetFilePath (FILENAME_MANAGER, true));
		File.Delete (GetFilePath (FILENAME_GLOBAL_OBJECTS, true));
		
		Environments[] environments = (Environments[])Enum.GetValues (typeof(Environments));
		for (int i = 0; i < environments.Length; i++) {
			File.Delete (GetFilePath (GetFileNameForSpecificObject (environments [i]), true));
		}
	}

	#endregion
	
	#region List_Handling

	public void AddObserver(ISaveGameObserver observer)
	{
		// Adding the same observer twice has no effect, so each one is notified once per save.
		if(!mObserver.Contains(observer))
		{
			mObserver.Add(observer);
		}
	}
	public void RemoveObserver(ISaveGameObserver observer)
	{
		if(mObserver.Contains(observer))
		{
			mObserver.Remove(observer);
		}
	}
	public void AddAuthorizer(ISaveGameAuthorizer authorizer)
	{
		// Duplicates are ignored here too, so each authorizer is asked once per save.
		if(!mAuthorizer.Contains(authorizer))
		{
			mAuthorizer.Add(authorizer);
		}
	}
	public void RemoveAuthorizer(ISaveGameAuthorizer authorizer)
	{
		if(mAuthorizer.Contains(authorizer))
		{
			mAuthorizer.Remove(authorizer);
		}
	}
	
	public void LoadCustomSaveGame(string fileName)
	{
		if (!fileName.EndsWith(".xml"))
		{
			fileName += ".xml";
		}
		
		string sourcePath = Framework.GetExternalStorageDirectory () + "/TalriTia/";
		if (!sourcePath.EndsWith ("/"))
			sourcePath += '/';

		// Kept in a static field so it survives loading LoadingScene, and it is used the next time
		// LoadScene runs.
		mCustomSaveGamePath = sourcePath + fileName;

        SceneManager.LoadScene("LoadingScene");
	}
	#endregion
}
