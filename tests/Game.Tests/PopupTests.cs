using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Popups, HUD, messages, settings and levels, in a scene composed as the Pasture scene holds
/// them: cameras, the game object with its managers, the saved managers and the HUD.
/// </summary>
public partial class PopupTests : GameTest
{
	private Camera mUiCamera;
	private bool mPoolStarted;

	/// <summary>The Pasture scene's popup and HUD part, with the serialized values a scene holds.</summary>
	private void BuildScene(StateHandler.State state)
	{
		GlobalGameObjects.ResetAllGameObjects();
		if (ObjectPool.isInitialized) ObjectPool.GetInstance().Reset();
		GameObject holder = Prefab("prefabShopItemHolder", typeof(ShopItemHolder));
		foreach (ShopItem.ShopItemCategory category in Enum.GetValues(typeof(ShopItem.ShopItemCategory)))
			holder.GetComponent<ShopItemHolder>().categoryIcons.Add(new ShopItemHolder.CategoryIcon(category, Resources.Load<Sprite>("Art/Category" + category),
				Resources.Load<Sprite>("Art/CategoryBack" + category), "T_SHOP_CATEGORY", "T_SHOP_CATEGORY", Environments.kUndefined));
		StandIn.AddAsset("Prefabs/prefabShopItemHolder", holder);
		StandIn.Compose(() =>
		{
			int ui = LayerMask.NameToLayer("UI");
			mUiCamera = NewCamera("UICamera", GlobalGameObjects.UI_CAMERA_TAG, new Vector3(0f, 100f, -10f), true);
			mUiCamera.gameObject.layer = ui;
			// Popups are placed 0.75 in front of the UI camera and their parts stand out towards it,
			// so the UI camera's near plane lies behind it.
			mUiCamera.nearClipPlane = -10f;
			Camera game = NewCamera("GameCamera", "MainCamera", new Vector3(0f, 3.5f, -10f), false);
			Add<ModularInputHandler>(game.gameObject);
			Add<CameraController>(game.gameObject);

			GameObject root = new GameObject("Game");
			Add<Config>(root);
			Add<StateHandler>(root);
			Add<InputMaster>(root).defaultGameObject = game.gameObject;
			Add<PopupProvider>(root);
			PopupConfiguration popups = Add<PopupConfiguration>(root);
			typeof(PopupConfiguration).GetField("highlightFrames", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
				.SetValue(popups, new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" }.Select(c => Resources.Load<Sprite>("Art/HighlightFrame" + c)).ToArray());
			MessageSystem messages = Add<MessageSystem>(root);
			messages.displayDuration = 2f;
			messages.fadeDuration = 0.3f;
			Add<OnScreenWindowManager>(root);
			Add<InAppPurchaseManager>(root);
			Add<ScreenshotManager>(root);
			Add<FlockManager>(root);
			Add<GamePadHints>(root);

			Transform managers = new GameObject("GlobalManager").transform;
			Add<PlayerStats>(Child("PlayerStats", managers)).MaxLevel = 50;
			GameObject resourceManager = Child("ResourceManager", managers);
			Add<ResourceManager>(resourceManager);
			ResourceDisplay display = Add<ResourceDisplay>(resourceManager);
			display.resourceGraphics = ((Resource[])Enum.GetValues(typeof(Resource))).Select(r =>
			{
				ResourceDisplay.ResourceGraphics g = Data<ResourceDisplay.ResourceGraphics>();
				g.type = r;
				g.resourceDisplayPrefab = Prefab(r + "Display", typeof(Animator), typeof(SpriteRenderer));
				g.resourceObjectPrefab = Prefab(r + "Object", typeof(SpriteRenderer));
				return g;
			}).ToArray();

			EnvironmentsManager environments = Add<EnvironmentsManager>(Child("EnvironmentsManager", managers));
			environments.startEnvironment = Environments.kFarm;
			environments.environments = new[] { Environments.kFarm, Environments.kWinter, Environments.kPirate, Environments.kWildWest }.Select(e =>
			{
				EnvironmentData data = Data<EnvironmentData>();
				data.environmentType = e;
				data.unlockedFromStart = e == Environments.kFarm;
				return data;
			}).ToArray();
			Add<DiscountManager>(Child("DiscountManager", managers));
			Add<StatisticsManager>(Child("StatisticsManager", managers));
			Add<AchievementManager>(Child("AchievementManager", managers));
			Add<LeaderboardManager>(Child("LeaderboardManager", managers));

			Transform hud = Child("HUD", null).transform;
			hud.position = new Vector3(0f, 100f, 0f);
			hud.gameObject.layer = ui;
			ShopHud shop = Add<ShopHud>(Child("ShopHud", hud));
			shop.chestPrefab = Prefab("Chest", typeof(Animator), typeof(SpriteRenderer));
			Prefab("BandBack", typeof(ShopPartBandBack), typeof(SpriteRenderer)).transform.parent = shop.chestPrefab.transform;
			GameObject big = Prefab("chest_big"), band = Prefab("band_front"), bandSprite = Prefab("band_front_sprite", typeof(SpriteRenderer));
			big.transform.parent = shop.chestPrefab.transform; band.transform.parent = big.transform; bandSprite.transform.parent = band.transform;
			ExperienceDisplay experience = Add<ExperienceDisplay>(Child("ExperienceDisplay", hud));
			experience.bubblePrefab = Prefab("ExpBubble", typeof(Animator), typeof(ExperienceDisplayAnimation));
			Prefab("ExpBubbleFront", typeof(SpriteRenderer)).transform.parent = experience.bubblePrefab.transform;
			Prefab("LevelText", typeof(CCText)).transform.parent = experience.bubblePrefab.transform;
			Add<FlockSizeDisplay>(Child("FlockSizeDisplay", hud));
			GameObject pause = Child("PauseButton", hud);
			pause.AddComponent<BoxCollider>();
			Add<ModularInputHandler>(pause);
			Add<PauseButtonController>(pause);
			Add<PauseHandler>(Child("PauseHandler", hud));
			Add<ScreenshotDisplay>(Child("ScreenshotDisplay", hud));
		});
		// The pool's dictionaries, as its loading steps make them; the pooled art is not needed here.
		for (int i = 0; i < 4; i++) ObjectPool.GetInstance().Initialize(false);
		mPoolStarted = true;
		StandIn.Step(0.1f);
		GlobalGameObjects.StateHandler.SetState(state);
		StandIn.Step(0.1f);
	}

	// ---- tests ----

	[Fact]
	public void YesNoPopupOpensThroughTheQueueAndYesRunsConfirm()
	{
		BuildScene(StateHandler.State.Game);
		bool confirmed = false, cancelled = false;
		PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SKIP_CHALLENGE", CallbackConfirm = () => confirmed = true, CallbackCancel = () => cancelled = true });
		StandIn.Run(1f);
		Assert.True(GlobalGameObjects.PopupManager.IsPopupOpen());
		Tap(Find("ButtonYes"));
		StandIn.Run(1f);
		Assert.True(confirmed);
		Assert.False(cancelled);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		Assert.Null(Find("PopupRoot"));
		AssertNoExceptions();
	}

	[Fact]
	public void QueueOpensOnlyInGameOrMenuAndHigherPriorityClosesTheOpenPopup()
	{
		BuildScene(StateHandler.State.Loading);
		List<string> closed = new List<string>();
		PopupQueue.CreatePopup<PopupYesNo>(YesNo("A", closed, 0));
		StandIn.Run(0.5f);
		Assert.Null(PopupQueue.GetCurrentPopup());

		GlobalGameObjects.StateHandler.SetState(StateHandler.State.Game);
		StandIn.Run(0.5f);
		Assert.Equal("A", OpenTitle());
		PopupQueue.CreatePopup<PopupYesNo>(YesNo("C", closed, (int)PopupQueue.PopupPriorities.kHigh));
		StandIn.Run(1f);
		Assert.Equal("C", OpenTitle());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PopupYesNo>());
		PopupQueue.CreatePopup<PopupYesNo>(YesNo("B", closed, 0));
		StandIn.Run(0.5f);
		Assert.Equal("C", OpenTitle());

		// the back key cancels the open popup; the waiting one opens after it
		StandIn.PressKey(KeyCode.Escape);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.ReleaseKey(KeyCode.Escape);
		StandIn.Run(1f);
		Assert.Equal(new[] { "C" }, closed);
		Assert.Equal("B", OpenTitle());
		AssertNoExceptions();
	}

	private static string OpenTitle() { return ((PopupQueue.PopupYesNoParameters)PopupQueue.currentlyOpenPopupParameters).Title; }

	private static PopupQueue.PopupYesNoParameters YesNo(string title, List<string> cancelled, int priority)
	{
		return new PopupQueue.PopupYesNoParameters { Title = title, PopupPriority = priority, CallbackCancel = () => cancelled.Add(title) };
	}

	[Fact]
	public void MissingResourcesShowsTheShortfallAndYesPaysWithGems()
	{
		BuildScene(StateHandler.State.Game);
		ResourceManager resources = GlobalGameObjects.ResourceManager;
		resources.ResourceAmounts = new Dictionary<Resource, int> { { Resource.Gem, 50 }, { Resource.Wool, 2 } };
		ShopItem.CurrencyPrices[] price = { new ShopItem.CurrencyPrices(Resource.Wool, 7) };
		int gems = ResourceManager.GetGemCostForMissingResources(price);
		bool bought = false;
		ResourceManager.CreatePayWithGemsPopup(() => bought = true, null, gems, ResourceManager.GetMissingResources(price));
		StandIn.Run(1f);
		List<string> texts = StandIn.AllGameObjects.SelectMany(g => g.GetComponents<CCText>()).Where(t => t.gameObject.activeInHierarchy).Select(t => t.Text).ToList();
		Assert.Contains("5", texts);
		Assert.Contains(gems.ToString(), texts);

		Tap(Find("ButtonYes"));
		StandIn.Run(1f);
		Assert.True(bought);
		Assert.Equal(50 - gems, resources.ResourceAmounts[Resource.Gem]);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		AssertNoExceptions();
	}

	[Fact]
	public void MessagesShowOneAfterAnotherWhileNotPausedAndDropDuplicates()
	{
		BuildScene(StateHandler.State.Game);
		MessageSystem messages = GlobalGameObjects.MessageSystem;
		messages.Pause();
		TextOnlyMessage first = MessageSystem.ShowMessage<TextOnlyMessage>("first");
		Assert.Null(MessageSystem.ShowMessage<TextOnlyMessage>("first"));
		TextOnlyMessage second = MessageSystem.ShowMessage<TextOnlyMessage>("second");
		StandIn.Run(3f);
		Assert.False(first.gameObject.activeSelf);

		messages.Unpause();
		StandIn.Run(0.5f);
		Assert.True(first.gameObject.activeSelf);
		Assert.False(second.gameObject.activeSelf);
		StandIn.Run(3f);
		Assert.True(first == null);
		Assert.True(second != null && second.gameObject.activeSelf);
		AssertNoExceptions();
	}

	[Fact]
	public void ExperiencePastTheThresholdRaisesTheLevelAndShowsTheLevelUpMessage()
	{
		BuildScene(StateHandler.State.Game);
		PlayerStats stats = GlobalGameObjects.PlayerStats;
		stats.Experience = 19;
		StandIn.Run(0.5f);
		Assert.Equal(1, stats.Level);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<LevelUpMessage>());

		stats.Experience = 25;
		StandIn.Run(0.5f);
		Assert.Equal(2, stats.Level);
		Assert.Equal(5, stats.Experience);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelUpMessage>());
		AssertNoExceptions();
	}

	[Fact]
	public void SettingsSlidersSetTheVolumes()
	{
		BuildScene(StateHandler.State.Game);
		// what the pause button's OpenSettingsMenu(false, false) asks the queue for
		PopupQueue.CreatePopup<PopupSettings>(new PopupQueue.PopupSettingsParameters { Headline = "T_SETTINGS_TITLE", Target = Find("PauseButton"), ShouldPause = true, AddBackgroundPlane = true,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide, ShopVisibility = PopupQueue.Visibility.kHide });
		StandIn.Run(1f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupSettings>());

		Renderer track = Find("MusicSlider").transform.Find("Track").GetComponent<Renderer>();
		Vector3 at = mUiCamera.WorldToScreenPoint(new Vector3(Mathf.Lerp(track.bounds.min.x, track.bounds.max.x, 0.25f), track.bounds.center.y, track.bounds.center.z));
		TapScreen(new Vector2(at.x, at.y));
		Assert.InRange(Config.musicVolume, 0.2f, 0.3f);
		AssertNoExceptions();
	}

	[Fact]
	public void ResourceBarShowsAChangedAmountAndHidesAgain()
	{
		BuildScene(StateHandler.State.Game);
		ResourceDisplay display = GlobalGameObjects.ResourceDisplay;
		StandIn.Run(1f);
		Assert.False(display.IsVisible());
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wool, 3, true);
		StandIn.Run(1f);
		Assert.True(display.IsVisible());
		StandIn.Run(8f);
		Assert.False(display.IsVisible());
		AssertNoExceptions();
	}

	[Fact]
	public void OpeningHidesTheHudPartsItsParametersSayAndATapOutsideClosesIt()
	{
		BuildScene(StateHandler.State.Game);
		StandIn.Run(2f);
		Vector3 xpBar = GlobalGameObjects.ExperienceDisplay.transform.position;
		Assert.False(GlobalGameObjects.ResourceDisplay.IsVisible());
		bool cancelled = false;
		PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SKIP_CHALLENGE", CallbackCancel = () => cancelled = true,
			XpBarVisibility = PopupQueue.Visibility.kHide, ShopVisibility = PopupQueue.Visibility.kHide, ResourceDisplayVisibility = PopupQueue.Visibility.kOpen });
		StandIn.Run(2f);
		Assert.NotEqual(xpBar, GlobalGameObjects.ExperienceDisplay.transform.position);
		Assert.True(GlobalGameObjects.ShopHud.IsShopMovedOutOfScreen());
		Assert.True(GlobalGameObjects.ResourceDisplay.IsVisible());

		TapScreen(new Vector2(Screen.width * 0.05f, Screen.height * 0.05f));
		StandIn.Run(2f);
		Assert.True(cancelled);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		Assert.Equal(xpBar, GlobalGameObjects.ExperienceDisplay.transform.position);
		AssertNoExceptions();
	}

	[Fact]
	public void PricePopupShowsThePriceAndYesRunsTheConfirmThatPays()
	{
		BuildScene(StateHandler.State.Game);
		GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood] = 8;
		// as the stove asks for its rebuild: the confirm pays the price
		PopupQueue.CreatePopup<PopupYesNoPrice>(new PopupQueue.PopupYesNoPriceParameters { Title = "T_POPUP_PILE_UP_STOVE",
			Prices = new[] { new ShopItem.CurrencyPrices(Resource.Wood, 5) }, ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
			CallbackConfirm = () => GlobalGameObjects.ResourceManager.UseResource(Resource.Wood, 5, true) });
		StandIn.Run(1f);
		Assert.Equal("5", Find("Price_Wood").GetComponentInChildren<CCText>().Text);
		Tap(Find("ButtonYes"));
		StandIn.Run(1f);
		Assert.Equal(3, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wood]);
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
		AssertNoExceptions();
	}

	// ---- helpers ----

	public override void Dispose()
	{
		if (mPoolStarted) ObjectPool.GetInstance().Reset();
		base.Dispose();
	}

	private void AssertNoExceptions()
	{
		Assert.Empty(Log.Where(l => l.Key == LogType.Exception || l.Key == LogType.Error).Select(l => l.Value));
	}

	private static List<string> ActiveTexts()
	{
		return StandIn.AllGameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<CCText>()).Select(t => t.Text).ToList();
	}

	private static GameObject Find(string name)
	{
		return StandIn.AllGameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	}

	/// <summary>A finger tap on an object's collider as the UI camera sees it: down one frame, up the next.</summary>
	private void Tap(GameObject target)
	{
		Assert.NotNull(target);
		Collider collider = target.GetComponent<Collider>();
		Vector3 at = collider != null ? collider.bounds.center : target.transform.position;
		Vector3 screen = mUiCamera.WorldToScreenPoint(at);
		TapScreen(new Vector2(screen.x, screen.y));
	}

	private static void TapScreen(Vector2 screen)
	{
		StandIn.SetMousePosition(screen);
		StandIn.FeedTouch(0, screen, TouchPhase.Began);
		StandIn.PressMouse(0);
		StandIn.Step(StandIn.DefaultFrame);
		StandIn.FeedTouch(0, screen, TouchPhase.Ended);
		StandIn.ReleaseMouse(0);
		StandIn.Step(StandIn.DefaultFrame);
	}

	private static Camera NewCamera(string name, string tag, Vector3 position, bool orthographic)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = position;
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = orthographic;
		camera.orthographicSize = 1f;
		return camera;
	}

	private static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null) { go.transform.parent = parent; go.layer = parent.gameObject.layer; go.transform.localPosition = Vector3.zero; }
		return go;
	}

	private static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = StandIn.CreatePrefab(name);
		foreach (Type t in components) Serialized(prefab.AddComponent(t), t.Name, 0);
		return prefab;
	}

	/// <summary>A component with its serialized fields as Unity reads them: arrays empty, serializable classes made, art a blank placeholder.</summary>
	private static T Add<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>() ?? go.AddComponent<T>();
		Serialized(c, typeof(T).Name, 0);
		return c;
	}

	private static T Data<T>() where T : class { return (T)Default(typeof(T), typeof(T).Name, 0); }

	private static void Serialized(object target, string path, int depth)
	{
		for (Type t = target.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null) continue;
				object value = Default(f.FieldType, path + "/" + f.Name, depth);
				if (value != null) f.SetValue(target, value);
			}
	}

	private static object Default(Type type, string path, int depth)
	{
		if (type == typeof(string)) return string.Empty;
		if ((typeof(Sprite).IsAssignableFrom(type) || typeof(Material).IsAssignableFrom(type) || typeof(Texture).IsAssignableFrom(type)
			|| typeof(Font).IsAssignableFrom(type) || typeof(Mesh).IsAssignableFrom(type) || typeof(CCFont).IsAssignableFrom(type)) && !type.IsAbstract)
			return Resources.Load("Art/" + path, type);
		if (type == typeof(AnimationCurve) || type == typeof(Gradient)) return Activator.CreateInstance(type);
		if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
		if (depth < 7 && type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type)
			&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type))
		{
			object o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			Serialized(o, path, depth + 1);
			return o;
		}
		return null;
	}
}
