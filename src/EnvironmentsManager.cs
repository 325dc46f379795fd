/*
 * Keeps per-environment settings and unlock state, and runs the switch from one environment to
 * another. EnvironmentData walks each environment through Locked, then Buyable or Available, then
 * Active, and tracks whether a new unlock has been shown yet. EnvironmentsManager looks those
 * records up by environment type and writes their states and unseen flags to the save game as text
 * lines. A change runs as one coroutine: fade out, swap active states and per-environment
 * components, reload pools and bundles, set the ground material and background, then fade back.
 * Saving stays disabled until the coroutine ends.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using galrerel;


using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Serialized environment settings plus runtime unlock state, and the icon shown when the
/// environment unlocks.
/// </summary>
[Serializable]
public class EnvironmentData : IIconSupplier
{
	/// <summary>
	/// Each transition method acts only from one state: Unlock from Locked, Buy from Buyable,
	/// Activate from Available, Deactivate from Active. From any other state they do nothing.
	/// </summary>
	public enum State
	{
		kStateLocked,
		kStateBuyable,
		kStateAvailable,
		kStateActive,
	};
	
	public Environments		environmentType;
	public string			materialName = string.Empty;
	public Color			grassColor = Color.white;
	public Color			stoneColor = Color.white;
	public Color			menuGroundColor = Color.white;
	public Gradient			skyGradientTop;
	public Gradient			skyGradientBottom;
	
	public string			resourceName = string.Empty;
	public string			assetBundleType = "default";
	public List<string>		environmentSpecificObjects = new List<string>();
	public Sprite			icon;
	public Sprite			iconSmall;
	public Color			iconBackgroundColor = Color.white;

	// Shop
	public int				priceToBuy;
	public bool				unlockedFromStart;
	
	// Information about the state
	bool				mHasUnseenUnlock;
	/// <summary>
	/// Not serialized, so each run starts Locked until save data or CheckUnlock moves it on.
	/// </summary>
	[NonSerialized] State mState = State.kStateLocked;
	
	LevelRequirement	levelRequirement;
	/// <summary>
	/// Kept apart from levelRequirement so that a null lookup result is not fetched again on every
	/// call.
	/// </summary>
	bool				mIsLevelRequirementInitialized = false;
	
	[SerializeField]
	private string		mEnumIdentifier = string.Empty;
	/// <summary>
	/// Filled only by GetName(); Buy sends it to analytics as it stands at that moment.
	/// </summary>
	private string		mName = string.Empty;
	
	/// <summary>
	/// Shared by all instances and filled on the first GetName call.
	/// </summary>
	static Dictionary<Environments, string> sNameMap = null;

	public EnvironmentData(string enumIdentifier)
	{
		mEnumIdentifier = enumIdentifier;
	}

	/// <summary>
	/// Integer math truncates. With priceToBuy 75 and this environment highlighted, (100 - 50) * 75
	/// / 100 = 37; otherwise the full price is returned.
	/// </summary>
	public int GetFinalPrice()
	{
		int discountage = 0;
		
		if(environmentType == EnvironmentsManager.GetHighlightedEnvironment())
		{
			discountage = 50; // 50% discount
		}
		
		return ((100 - discountage) * priceToBuy) / 100;
	}
	
	public string GetEnumIdentifier()
	{
		return mEnumIdentifier;
	}

	public State GetState()
	{
		return mState;
	}
	
	public void SetState(State state)
	{
		mState = state;
	}
	
	/// <summary>
	/// A null requirement counts as none, so the environment unlocks at once. Returns true only
	/// when Unlock reports a new, shown unlock.
	/// </summary>
	public bool CheckUnlock()
	{
	    InitializeLevelRequirements();
	    
		// check for level first
		if(levelRequirement == null || levelRequirement.IsFulfilled())
		{
			return Unlock();
		}
		return false;
	}
	
	/// <summary>
	/// Buyable or Available depends on the price at this moment. With priceToBuy 1 during the
	/// winter discount, (50 * 1) / 100 = 0, so the environment becomes Available with no purchase.
	/// Environments that start unlocked change state but return false and get no unseen flag.
	/// </summary>
	public bool Unlock()
	{
		if(mState == State.kStateLocked)
		{
			if(GetFinalPrice() > 0)
			{
				mState = State.kStateBuyable;
			}
			else
			{
				mState = State.kStateAvailable;
			}
			
			// if it was unlocked at the start we don't need to mark it as unseen of course
			if(unlockedFromStart)
			{
				return false;
			}
			
			SetUnseenUnlock();
			return true;
		}
		return false; // it was already unlocked
	}
	
	/// <summary>
	/// Only a Buyable environment can be bought. After the purchase, items newly unlocked in the
	/// shop are gathered, and their icons appear in one ItemUnlockMessage, only when the list is
	/// not empty.
	/// </summary>
	public void Buy()
	{
		if(mState == State.kStateBuyable)
		{
			mState = State.kStateAvailable;
			GoogleAnalyticsHandler.LogEvent("ENVIRONMENT_PURCHASED", mName, GetFinalPrice());
			
			List<IIconSupplier> list = new List<IIconSupplier>();
			//Items
			list.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());
			if (list.Count > 0) {
				List<GameObject> TmpListReturn = new List<GameObject>();
				for(int i = 0; i < list.Count;i++) {
					TmpListReturn.Add(list[i].SupplyIcon());
				}
				MessageSystem.ShowMessage<ItemUnlockMessage>(TmpListReturn);
			}
		}
	}
	
	public void Activate()
	{
		if(mState == State.kStateAvailable)
		{
			mState = State.kStateActive;
		}
	}
	public void Deactivate()
	{
		if(mState == State.kStateActive)
		{
			mState = State.kStateAvailable;
		}
	}

    public void InitializeLevelRequirements()
    {
        // The flag is set before the lookup, so the lookup runs once even when it yields null.
        if (!mIsLevelRequirementInitialized)
        {
            mIsLevelRequirementInitialized = true;
            levelRequirement = LevelRequirement.GetLevelRequirement(environmentType);
        }
	}
    
	/// <summary>
	/// Returns an empty string when no level requirement exists.
	/// </summary>
	public string GetUnlockText()
	{
		InitializeLevelRequirements();
		
		if(levelRequirement != null)
		{
			return levelRequirement.GetEnvironmentUnlockMessage();
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Builds a new GameObject on every call on the UI layer, showing the small icon; the caller
	/// keeps the object.
	/// </summary>
	public GameObject SupplyIcon()
	{
		GameObject holder = new GameObject("icon");
		int TmpLayer = LayerMask.NameToLayer("UI");
		holder.AddComponent<SpriteRenderer>().sprite = iconSmall;
		holder.layer = TmpLayer;
		return holder;
	}
	
	/// <summary>
	/// TryGetValue leaves returnString null for types missing from the map, such as kUndefined, and
	/// that null is what is passed to Language.Get.
	/// </summary>
	static public string GetName(Environments environment)
	{
		string returnString = string.Empty;

		// Initialize the string translation map
		if(sNameMap == null)
		{
			sNameMap = new Dictionary<Environments, string>();
			sNameMap.Add(Environments.kFarm, "T_SCENARIO_FARM");
			sNameMap.Add(Environments.kPirate, "T_SCENARIO_PIRATE");
			sNameMap.Add(Environments.kWildWest, "T_SCENARIO_COWBOY");
			sNameMap.Add(Environments.kWinter, "T_SCENARIO_WINTER");
		}
		
		// Bring it to the screen
		sNameMap.TryGetValue(environment, out returnString);	
		return galrerel.Language.Get(returnString);
	}
	
	/// <summary>
	/// Caches the translated name; an empty translation is looked up again on the next call.
	/// </summary>
	public string GetName()
	{
		if(string.IsNullOrEmpty(mName))
			mName = GetName(environmentType);
		
		return mName;
	}
	
	public bool HasUnseenUnlock()
	{
		return mHasUnseenUnlock;
	}
	
	/// <summary>
	/// The shop HUD is told only on a true-to-false change, so repeated calls stay silent.
	/// </summary>
	public void UnlockSeen()
	{
		if(mHasUnseenUnlock)
		{
			mHasUnseenUnlock = false;
			GlobalGameObjects.ShopHud.OnUnlockedEnvironmentSeen();
		}
	}
	
	/// <summary>
	/// Sets the flag without notifying the shop HUD; UnlockSeen is the only path that clears it.
	/// </summary>
	public void SetUnseenUnlock()
	{
		mHasUnseenUnlock = true;
	}
}

/// <summary>
/// Scene component that owns every EnvironmentData, saves their state and runs the environment
/// change.
/// </summary>
public class EnvironmentsManager : MonoBehaviour, ISaveGameAuthorizer, ISavegameSerializeable {
	public delegate void AnimationDelegate();
    
	Environments				mCurrentEnvironment;
	/// <summary>
	/// Minutes from the save game; MinutesInEnvironment adds the time since mEnvironmentStartTime.
	/// </summary>
	int							_minutesInEnvironment;
	int							mTimesEnvironmentWasChanged;
	DateTime					mEnvironmentStartTime = DateTime.Now;	
	
	[SaveGameValue]
	public Environments			CurrentEnvironment 
	{
		get { return mCurrentEnvironment; }
		set { mCurrentEnvironment = value; }
	}
	
	/// <summary>
	/// One line per dictionary entry, such as "kFarm,kStateActive". Enum.Parse throws on unknown
	/// names. Lines for types missing from the dictionary are skipped. Environments missing from
	/// the string keep their current state.
	/// </summary>
	[SaveGameValue]
	public string				EnvironmentStates
	{
		get
		{
			InitDictionary();
			string ret = string.Empty;
			foreach (KeyValuePair<Environments, EnvironmentData> pair in mDict)
			{
				ret += pair.Key + "," + pair.Value.GetState() + "\n";
			}
			return ret;
		}
		set
		{
			InitDictionary();
			string[] lines = value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i=0; i<lines.Length; ++i)
			{
				string[] parts = lines[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				Environments e = (Environments)Enum.Parse(typeof(Environments), parts[0]);
				if (mDict.ContainsKey(e))
				{
					EnvironmentData.State s = (EnvironmentData.State)Enum.Parse(typeof(EnvironmentData.State), parts[1]);
					mDict[e].SetState(s);
				}
			}
		}
	}
	
	/// <summary>
	/// Same line format with True or False. Only True is applied, so a False entry never clears a
	/// flag that is already set.
	/// </summary>
	[SaveGameValue]
	public string				EnvironmentUnseenUnlocks
	{
		get
		{
			InitDictionary();
			string ret = string.Empty;
			foreach (KeyValuePair<Environments, EnvironmentData> pair in mDict)
			{
				ret += pair.Key + "," + pair.Value.HasUnseenUnlock() + "\n";
			}
			return ret;
		}
		set
		{
			InitDictionary();
			string[] lines = value.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i=0; i<lines.Length; ++i)
			{
				string[] parts = lines[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				Environments e = (Environments)Enum.Parse(typeof(Environments), parts[0]);
				if (mDict.ContainsKey(e))
				{
					bool s = bool.Parse(parts[1]);
					if (s)
					{
						mDict[e].SetUnseenUnlock();
					}
				}
			}
		}
	}
	
	[SaveGameValue]
	public int					MinutesInEnvironment
	{
		// Convert.ToInt32 rounds half to even. With 10 saved minutes and 90 seconds elapsed, 1.5
		// rounds to 2, giving 12.
		get { return _minutesInEnvironment + Convert.ToInt32((DateTime.Now - mEnvironmentStartTime).TotalMinutes); }
		set { _minutesInEnvironment = value; }
	}

	[SaveGameValue]
	public int					TimesEnvironmentWasChanged
	{
		get { return mTimesEnvironmentWasChanged; }
		set { mTimesEnvironmentWasChanged = value; }
	}
	
	public Environments			startEnvironment;
	/// <summary>
	/// Source of mDict; two entries with the same environmentType make Dictionary.Add throw in
	/// InitDictionary.
	/// </summary>
	public EnvironmentData[]	environments;

	Dictionary<Environments, EnvironmentData>	mDict;
    
	public Action<bool>					OnEnvironmentChanged;
    public Action 						OnEnvironmentUnlocked;

	/// <summary>
	/// Non-null while a change coroutine runs; SetEnvironment ignores calls until it is cleared
	/// again.
	/// </summary>
	IEnumerator				mEnvironmentChangeAction;
	
	/// <summary>
	/// Objects made by SpawnBackground; they are destroyed at the next change away from a defined
	/// environment.
	/// </summary>
	List<GameObject>		mBackground = new List<GameObject>();
	Material				mGroundMaterial;
	
	AnimationDelegate		FadeInFinished;
	AnimationDelegate		FadeOutFinished;

	/// <summary>
	/// Winter in December and January. kUndefined in other months matches no real environment, so
	/// no discount applies.
	/// </summary>
	public static Environments GetHighlightedEnvironment()
	{
		int TmpEnvironmentMonth = DateTime.Today.Month;
		if ((TmpEnvironmentMonth==12)||(TmpEnvironmentMonth==1)){
			return Environments.kWinter;
		}
		return Environments.kUndefined;
	}
    
	/// <summary>
	/// Built once from environments; later edits to the array do not reach mDict.
	/// </summary>
	void InitDictionary()
	{
		if (mDict == null)
		{
			mDict = new Dictionary<Environments, EnvironmentData>();
			for (int i=0; i<environments.Length; ++i)
				mDict.Add(environments[i].environmentType, environments[i]);
		}
	}
    
	public EnvironmentData GetEnvironmentData(Environments environment)
	{
		InitDictionary();
		// The indexer throws KeyNotFoundException for a type not in environments.
		return mDict[environment];
	}
	
	public EnvironmentData GetCurrentEnvironmentData()
	{
		InitDictionary();
		return mDict[CurrentEnvironment];
	}
    
	void Awake() {
		// A new game starts in the start environment; a save game sets its own when it loads.
		mCurrentEnvironment = startEnvironment;
	}

	void Start() {
		// Registering as an authorizer lets the save manager ask AllowSaveGame, which is false
		// during a change.
		SaveGameManager saveGame = GlobalGameObjects.SaveGameManager;
		if (saveGame != null)
			saveGame.AddAuthorizer(this);

	}
    
	void OnDestroy()
	{
		SaveGameManager saveGame = GlobalGameObjects.SaveGameManager;
		if (saveGame != null)
			saveGame.RemoveAuthorizer(this);
	}

	public void SetEnvironment(Environments environment, bool forced = false)
	{
		if (mEnvironmentChangeAction == null)
		{
			// && binds tighter than ||, so forced skips both the same-environment check and the
			// kUndefined check. OnLoad relies on this to rebuild the environment that is already
			// current.
			if (forced || CurrentEnvironment != environment && environment != Environments.kUndefined)
			{
				InitDictionary();

				// Menu buttons are hidden only for animated changes; the coroutine shows them
				// again at its end.
				if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu && !forced)
				{
					GlobalGameObjects.MainMenuController.HideButtons(true);
				}
				
				mEnvironmentChangeAction = EnvironmentChangeAnimation(environment, forced);
				StartCoroutine(mEnvironmentChangeAction);
			}
		}
	}
	
	/// <summary>
	/// previous is read before CurrentEnvironment changes. On the forced path CurrentEnvironment is
	/// never reassigned, so previous equals it, and the same environment is deactivated and then
	/// activated again.
	/// </summary>
	IEnumerator EnvironmentChangeAnimation(Environments environment, bool forced = false)
	{
			Environments previous = CurrentEnvironment;

		float fadeDuration = 1.5f;
		float textFadeDuration = 0.5f;

		StateHandler.State previousState = GlobalGameObjects.StateHandler.GetState();
		// The discount timer is paused for the whole change and resumed in the final cleanup.
		GlobalGameObjects.DiscountManager.UpdateDiscountTimer(false);
		if (!forced)
 	   	{
			GlobalGameObjects.StateHandler.SetState(StateHandler.State.EnvironmentChange);
			
			if(GlobalGameObjects.SaveGameManager != null)
			{
				// Saves the pre-change state, then blocks further saves until the change has
				// finished.
				GlobalGameObjects.SaveGameManager.Save(SaveGameManager.SaveEventType.kEnvironmentChange, true);
			}
			
			allowSaveGame = false;
			
			GlobalGameObjects.MessageSystem.Pause();
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(false);

			TimesEnvironmentWasChanged++;

			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeChangeEnvironment>(1, true);
			GoogleAnalyticsHandler.LogEvent("ENVIRONMENT", "" + environment.ToString(), MinutesInEnvironment);
			
			// Restarts minute counting for the new environment after logging the minutes spent in
			// the old one.
			mEnvironmentStartTime = DateTime.Now;
			CurrentEnvironment = environment;
			
			mDict[CurrentEnvironment].UnlockSeen();
	    
			GlobalGameObjects.InputMaster.BlockAllInputs(true);
			
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));
			// The sheep animation and the camera zoom run only when the change starts from
			// gameplay.
			if (previousState == StateHandler.State.Game)
			{
				yield return StartCoroutine(AnimateSheepOnEnvironmentChange());
			}
		
			GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToColor(Color.white, fadeDuration);
			
			if(previousState == StateHandler.State.Game)
			{
				GlobalGameObjects.CameraController.ZoomFieldOfView(fadeDuration + 0.2f, true);
			}
			
			yield return StartCoroutine(Helper.WaitForRealSeconds(fadeDuration));
			
			GlobalGameObjects.UICamera.GetComponent<CameraEffect>().ShowLoadingText(textFadeDuration);
			yield return StartCoroutine(Helper.WaitForRealSeconds(textFadeDuration));
		}
		else
		{
			allowSaveGame = false;
		}
		
		// Runs at full white on the animated path, or at once on the forced path.
		if (FadeInFinished != null)
		{
			FadeInFinished();
		}

		DayController dayController = GlobalGameObjects.DayController;
		if(dayController != null)
		{
			dayController.ForceSkyColorUpdate();
		}

		// No previous environment means nothing to deactivate and no background to remove.
		if (previous != Environments.kUndefined)
		{
			mDict[previous].Deactivate();
			
			if (mBackground != null)
			{
				for (int i=0; i<mBackground.Count; ++i)
					DestroyImmediate(mBackground[i]);
				
				mBackground.Clear();
			}
		}
		mDict[CurrentEnvironment].Activate();

		// Remove the environment specific objects of the previous environment
		for(int i = 0; mDict.ContainsKey(previous) && i < mDict[previous].environmentSpecificObjects.Count; ++i)
		{
			// Components are found by the type-name strings of the previous environment. The
			// ContainsKey check in the loop condition skips this when previous is kUndefined.
			EnvironmentSpecificObject comp = GetComponent(mDict[previous].environmentSpecificObjects[i]) as EnvironmentSpecificObject;
			if(comp) 
			{
				comp.OnChanged();
				Destroy(comp);
			}
		}
		
		// Order matters: pooled objects are put away and the bundle type is switched before unused
		// objects are dropped, bundles reloaded and the pool refilled. Listeners and saved
		// environment objects then see the new content.
		if (!forced)
		{
			GlobalGameObjects.ShopHud.ResetItemSelection();
		
			ObjectPool.GetInstance().PoolAllObjects<SaveGameObjectPoolSpecific>();
		
			AssetBundleManager.instance.SetBundleType(mDict[mCurrentEnvironment].assetBundleType);
			yield return StartCoroutine(ObjectPool.GetInstance().RemovedUnusedObjects());
			yield return StartCoroutine(AssetBundleManager.instance.ReloadBundles());
			yield return StartCoroutine(ObjectPool.GetInstance().ReloadObjectPool());

			if (OnEnvironmentChanged != null) OnEnvironmentChanged(forced);
		
			if(GlobalGameObjects.SaveGameManager != null)
			{
				GlobalGameObjects.SaveGameManager.ReloadSpecificObjectsForEnvironment(CurrentEnvironment);
			}
		}
		else if (OnEnvironmentChanged != null)
		{
			OnEnvironmentChanged(forced);
		}
		
		// Generate new environment specific objects
		for(int i = 0; i < mDict[CurrentEnvironment].environmentSpecificObjects.Count; ++i)
		{
			// Type names come from environmentSpecificObjects; each becomes a new component on
			// this GameObject, initialised with the forced flag.
			System.Type specificType = System.Type.GetType(mDict[CurrentEnvironment].environmentSpecificObjects[i]);
			EnvironmentSpecificObject specificObject = gameObject.AddComponent(specificType) as EnvironmentSpecificObject;
			specificObject.Initialze(forced);
		}
		
		// update so template objects also change color
		ColorizableObject[] colorizableObjects = FindObjectsOfType<ColorizableObject>();
		// Recolours every ColorizableObject in the scene, template objects included, for the new
		// environment.
		for(int i = 0; i < colorizableObjects.Length; ++i)
		{	
			colorizableObjects[i].UpdateColorTypes();
		}
		
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if(worldGenerator != null)
		{
			// The ground material is loaded from Resources using the environment's materialName.
			string materialPath = "Prefabs/Backgrounds/Materials/" + mDict[CurrentEnvironment].materialName;
			mGroundMaterial = Resources.Load<Material>(materialPath);
			worldGenerator.SetGroundMaterial(mGroundMaterial);
		}
		
		Resources.UnloadUnusedAssets();
		
		// While a save is still loading, spawning the background waits for OnFinishedLoading. A
		// forced change after loading has finished spawns no background.
		if(GlobalGameObjects.SaveGameManager != null && !GlobalGameObjects.SaveGameManager.FinishedLoading())
		{
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += SpawnBackground;
		}
		else if(!forced)
		{
			SpawnBackground();
		}
		
		if (!forced)
 	   	{
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.4f));
			
			// The explanatory popup appears only when the counter is exactly 1.
			if (TimesEnvironmentWasChanged == 1) {
				PopupQueue.CreatePopup<PopupOKText>(new PopupQueue.PopupOKTextParameters()
	            {
					Title = Language.Get("T_ENVIRONMENT_CHANGED_TITLE"),
					Text = Language.Get("T_ENVIRONMENT_CHANGED_TEXT"),
					ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
					ShopVisibility = PopupQueue.Visibility.kHide,
					XpBarVisibility = PopupQueue.Visibility.kHide,
					TextBoxHeight = 0.8f,
					size = new Vector2(2.5f, 1f),
					align = CCText.AlignmentMode.Center
				});
			}
			
			// The previous state is restored before the fade back, so gameplay or the menu resumes
			// under the fading overlay.
			GlobalGameObjects.StateHandler.SetState(previousState);

			GlobalGameObjects.UICamera.GetComponent<CameraEffect>().HideLoadingText(textFadeDuration);	
			yield return StartCoroutine(Helper.WaitForRealSeconds(textFadeDuration));
			
			GlobalGameObjects.UICamera.GetComponent<CameraEffect>().FadeToNormal(fadeDuration);

			if(previousState == StateHandler.State.Game)
			{
				GlobalGameObjects.CameraController.ZoomFieldOfView(fadeDuration + 0.2f, false);
			}
			
			GlobalGameObjects.MessageSystem.Unpause();
			GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));
			
			if (FadeOutFinished != null)
				FadeOutFinished();

			GlobalGameObjects.InputMaster.BlockAllInputs(false);
		}
		
		// Fade callbacks are cleared, so a registration lasts for a single change only.
		FadeInFinished = null;
		FadeOutFinished = null;
		mEnvironmentChangeAction = null;
		GlobalGameObjects.DiscountManager.UpdateDiscountTimer(true);
		allowSaveGame = true;
		
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu)
		{
			GlobalGameObjects.MainMenuController.HideButtons(false);
		}
	}
	
	/// <summary>
	/// Both the bundle prefab and the Resources prefab with the same resourceName are instantiated
	/// when both exist; a warning is logged only when neither does.
	/// </summary>
	public void SpawnBackground()
	{
		GameObject prefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", mDict[mCurrentEnvironment].resourceName);
			
		if(prefab != null)
			mBackground.Add(Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject);
	
		GameObject lgObject = Resources.Load<GameObject>("Prefabs/Backgrounds/" + mDict[mCurrentEnvironment].resourceName);
		if (lgObject != null)
			mBackground.Add(Instantiate(lgObject, Vector3.zero, Quaternion.identity) as GameObject);
			
		if (prefab == null && lgObject == null)
			Debug.LogWarning("Couldn't load environment background: " + mDict[mCurrentEnvironment].resourceName);
	}
	
	/// <summary>
	/// Counts environments whose unlock has not been shown yet, as a badge number.
	/// </summary>
	public int GetAmountOfNewUnlockedEnvironments()
	{
		int amount = 0;
		
		for (int i=0; i<environments.Length; ++i)
		{
			if(environments[i].HasUnseenUnlock())
			{
				amount++;
			}
		}
		return amount;
	}
	
	/// <summary>
	/// Every unseen flag is cleared before the popup opens. The XP bar shows only when it opens
	/// from the menu.
	/// </summary>
	public void ShowEnvironmentSelectionPopup(Action callback = null)
	{
		// We won't see the unlocks anymore
		for(int i = 0; i < environments.Length; ++i)
			environments[i].UnlockSeen();
		
		PopupQueue.CreatePopup<PopupEnvironmentSelection>(new PopupQueue.PopupEnvironmentSelectionParameters()
		{
			CategoryIcon = ShopItemHolder.GetInstance().GetCategoryIcon(ShopItem.ShopItemCategory.kBackground),
			BackButton = ShopItemHolder.GetInstance().GetBackIcon(ShopItem.ShopItemCategory.kBackground),
			ButtonBackground = GlobalGameObjects.ShopHud.categoryBackgroundBig,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			XpBarVisibility = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu ? PopupQueue.Visibility.kShow : PopupQueue.Visibility.kHide,
			Callback = callback,
			AddBackgroundPlane = true
		});
	}
	
	IEnumerator AnimateSheepOnEnvironmentChange()
	{
		List<FlockSheep> sheep = GlobalGameObjects.FlockManager.mSheeps;
		// The base step is capped at 0.125 s: 4 sheep give min(0.2, 0.125) = 0.125, and 10 sheep
		// give 0.08. With no sheep, 0.8 / 0 is infinity, so the cap applies, the loop is skipped
		// and the wait is 0.
		float defaultDelay = Mathf.Min(0.8f / sheep.Count, 0.125f);
		float delay = 0.0f;
		
		for (int i=0; i<sheep.Count; ++i)
		{
			// Cumulative start times with ±0.05 s jitter; the final total is how long the
			// coroutine waits.
			delay += defaultDelay + UnityEngine.Random.Range(-0.05f, 0.05f);

			StateChangeEnvironment state = sheep[i].gameObject.AddComponent<StateChangeEnvironment>();
			// Falling delay grows with the index, so sheep drop one after another.
			state.timeUntilFalling = i * UnityEngine.Random.Range(0.25f, 0.5f);
			state.timeToMoveUp = delay;
		
			SheepStateMachine stateMachine = sheep[i].GetComponent<SheepStateMachine>();
			stateMachine.ForceState(state);
		}
		yield return StartCoroutine(Helper.WaitForRealSeconds(delay));
	}
	
	/// <summary>
	/// Callbacks are added to any already registered and are removed by the cleanup at the end of
	/// the next change.
	/// </summary>
	public void RegisterToFadeAnimations(AnimationDelegate fadeInFinished, AnimationDelegate fadeOutFinished)
	{
		FadeInFinished += fadeInFinished;
		FadeOutFinished += fadeOutFinished;
	}
	
	public void UnRegisterFromFadeAnimations(AnimationDelegate fadeInFinished, AnimationDelegate fadeOutFinished)
	{
		FadeInFinished -= fadeInFinished;
		FadeOutFinished -= fadeOutFinished;
	}
	
	void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			// Logs the minutes spent so far whenever the app is paused.
			GoogleAnalyticsHandler.LogEvent("ENVIRONMENT", "" + CurrentEnvironment.ToString(), MinutesInEnvironment);
		}
	}
	
	/// <summary>
	/// Each environment newly unlocked fires OnEnvironmentUnlocked once and adds its own icon to
	/// the result.
	/// </summary>
	public List<IIconSupplier> CheckUnlocks()
	{
		List<IIconSupplier> unlockedIcons = new List<IIconSupplier>();
		for(int i = 0; i < environments.Length; ++i)
		{
			if(environments[i].CheckUnlock())
			{
				unlockedIcons.Add(environments[i]);
				if (OnEnvironmentUnlocked != null)
					OnEnvironmentUnlocked();
			}
		}
		return unlockedIcons;
	}
	
	public void OnLoad(List<Type> attributes)
	{
		// After a save loads, rebuilds the saved environment on the forced path, with no fade or
		// save.
		SetEnvironment(mCurrentEnvironment, true);
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Cleared at the start of each change coroutine and set again in its cleanup.
	/// </summary>
	private bool allowSaveGame = true;
	public bool AllowSaveGame()
	{
		return allowSaveGame;
	}
}
