/*
 * Queues popup requests and opens them one at a time, front first, by calling a public static
 * Create method found by reflection on each request's popup type. CreatePopup stamps the popup
 * type and provider onto a parameters object, may drop or reshuffle resource-bar popups, appends
 * the request and calls CheckCurrentPopupQueue. Once Init has run, CheckCurrentPopupQueue also
 * runs on every game state change. It opens the next request only in the Game or Menu state, and
 * only when nothing is open or the queue head outranks the open popup. When the queue is empty it
 * restores the HUD that popups hid. Static state shared across calls tracks the open request, the
 * previous request and the live Popup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class PopupQueue
{
	/// <summary>
	/// The request that was open when the latest one was dequeued; null when the latest popup
	/// opened with no popup before it in the chain.
	/// </summary>
	private static PopupQueue.PopupParameters mLastPopupParameters;

	/// <summary>
	/// Stays null until Init runs. CheckCurrentPopupQueue and CreatePopup call Init themselves, but
	/// GetNextPopupParameters indexes the list directly and needs Init to have run first.
	/// </summary>
	private static List<PopupQueue.PopupParameters> mPopupQueue = null;

	/// <summary>
	/// Set as each request is dequeued, even when Create yields no popup, and cleared only when the
	/// queue is found empty.
	/// </summary>
	public static PopupQueue.PopupParameters currentlyOpenPopupParameters
	{
		get;
		private set;
	}

	public static Action<Popup> OnPopupOpened;

	public static Action<Popup> OnPopupClosed;

	private static bool mInitialized;

	/// <summary>
	/// Records whether the resource display was visible before the first popup of a chain opened.
	/// It is consumed and reset when the queue empties in the Game state.
	/// </summary>
	private static bool mReenableResourceDisplay;

	/// <summary>
	/// The Popup returned by Create; null when the type has no such method or Create returned null.
	/// </summary>
	private static Popup mCurrentPopup;

	/// <summary>
	/// Guarded by mInitialized so the list is created, and the state handler subscribed, only once
	/// until Reset.
	/// </summary>
	private static void Init()
	{
		if (!PopupQueue.mInitialized)
		{
			PopupQueue.mPopupQueue = new List<PopupQueue.PopupParameters>();
			GlobalGameObjects.StateHandler.OnStateChanged += new Action<StateHandler.State, StateHandler.State>(PopupQueue.OnGameStateChanged);
			PopupQueue.mInitialized = true;
		}
	}

	public static void Clear()
	{
	}

	/// <summary>
	/// Compares the runtime class of the parameter objects, not PopupType. Two
	/// PopupOKTextParameters requests for different popup types therefore match, while
	/// PopupGemChallengeParameters and PopupChallengeParameters do not. The loop logs every match
	/// instead of stopping at the first, and it returns false before Init.
	/// </summary>
	public static bool PopupAlreadyInQueue(PopupQueue.PopupParameters param)
	{
		bool result = false;
		if (PopupQueue.mPopupQueue != null)
		{
			for (int i = 0; i < PopupQueue.mPopupQueue.Count; i++)
			{
				if (PopupQueue.mPopupQueue[i].GetType() == param.GetType())
				{
					Debug.Log(PopupQueue.mPopupQueue[i].GetType() + " | " + param.GetType());
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// T must expose a public static Create that accepts the parameters. Without one, a warning is
	/// logged and no popup appears, yet the request still becomes the open one.
	/// </summary>
	public static void CreatePopup<T>(PopupQueue.PopupParameters parameters) where T : Popup
	{
		PopupQueue.Init();
		parameters.PopupType = typeof(T);
		parameters.Provider = GlobalGameObjects.PopupProvider;
		// True means the request is dropped without being queued.
		if (PopupQueue.HandlePopupsWithResourceBarSupport(parameters))
		{
			return;
		}
		PopupQueue.mPopupQueue.Add(parameters);
		PopupQueue.CheckCurrentPopupQueue();
	}

	/// <summary>
	/// Acts only when the new popup type carries PopupSupportsResourceBarAttribute. A repeat of the
	/// open resource-bar popup, as judged by Compare, returns true. Otherwise, queued resource-bar
	/// requests are removed so the new one replaces them; if the queue was empty, the open
	/// resource-bar popup is backed out of instead.
	/// </summary>
	private static bool HandlePopupsWithResourceBarSupport(PopupQueue.PopupParameters param)
	{
		if (param.PopupType.HasCustomAttribute<PopupSupportsResourceBarAttribute>())
		{
			bool openSupportsResourceBar = false;
			if (PopupQueue.currentlyOpenPopupParameters != null)
			{
				openSupportsResourceBar = PopupQueue.currentlyOpenPopupParameters.PopupType.HasCustomAttribute<PopupSupportsResourceBarAttribute>();
			}
			// The && stops before Compare when openSupportsResourceBar is false, so a null
			// currentlyOpenPopupParameters is never dereferenced here.
			if (openSupportsResourceBar && PopupQueue.currentlyOpenPopupParameters.Compare(param))
			{
				return true;
			}
			if (PopupQueue.mPopupQueue.Count > 0)
			{
				// Walks backwards so RemoveAt does not shift an unvisited entry into the index
				// just checked.
				for (int i = PopupQueue.mPopupQueue.Count - 1; i >= 0; i--)
				{
					if (PopupQueue.mPopupQueue[i].PopupType.HasCustomAttribute<PopupSupportsResourceBarAttribute>())
					{
						PopupQueue.mPopupQueue.RemoveAt(i);
					}
				}
			}
			else if (openSupportsResourceBar && PopupQueue.GetCurrentPopup() != null)
			{
				// Reached only when nothing is queued; the new request is then queued behind the
				// popup being backed out of.
				PopupQueue.GetCurrentPopup().OnBackButtonPressed();
			}
		}
		return false;
	}

	public static bool PopupCurrentlyActive<T>() where T : Popup
	{
		// True only when a request is open and its PopupType is exactly T; a subclass of T does
		// not count.
		return !(PopupQueue.currentlyOpenPopupParameters == null) && !(PopupQueue.currentlyOpenPopupParameters.PopupType != typeof(T));
	}

	public static void CheckCurrentPopupQueue()
	{
		PopupQueue.Init();
		// With a popup open, processing continues only if the queue head outranks it. In that case
		// the open popup is asked to close and the head is opened right away, without waiting for
		// another call.
		if (GlobalGameObjects.PopupManager.IsPopupOpen() && !PopupQueue.ClosePopupWithLowerPriority())
		{
			return;
		}
		StateHandler.State state = GlobalGameObjects.StateHandler.GetState();
		// In any other state the queue is left untouched; OnGameStateChanged retries on the next
		// state change.
		if (state != StateHandler.State.Game && state != StateHandler.State.Menu)
		{
			return;
		}
		// An empty queue ends the chain: messages resume, the flock size display returns and the
		// resource display is restored. The resource display is restored only in the Game state.
		if (PopupQueue.mPopupQueue.Count < 1)
		{
			PopupQueue.currentlyOpenPopupParameters = null;
			GlobalGameObjects.MessageSystem.Unpause();
			GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
			if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
			{
				if (PopupQueue.mReenableResourceDisplay)
				{
					GlobalGameObjects.ResourceDisplay.ShowAllResources(false);
					PopupQueue.mReenableResourceDisplay = false;
				}
				else
				{
					GlobalGameObjects.ResourceDisplay.ShowFullResources();
				}
			}
			GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
		}
		else
		{
			PopupQueue.PopupParameters popupParameters = PopupQueue.mPopupQueue[0];
			// Remove matches by reference and takes the first occurrence, which is index 0, so
			// this dequeues the head.
			PopupQueue.mPopupQueue.Remove(popupParameters);
			PopupQueue.mCurrentPopup = null;
			// Snapshot of the outgoing request, taken before currentlyOpenPopupParameters is
			// overwritten further down.
			PopupQueue.mLastPopupParameters = PopupQueue.currentlyOpenPopupParameters;
			ShopHud shopHud = GlobalGameObjects.ShopHud;
			ResourceDisplay resourceDisplay = GlobalGameObjects.ResourceDisplay;
			// No previous request means this popup starts a chain. The visibility captured here is
			// what the empty-queue branch later restores.
			if (PopupQueue.mLastPopupParameters == null)
			{
				PopupQueue.mReenableResourceDisplay = resourceDisplay.IsVisible();
				GlobalGameObjects.MessageSystem.Pause();
			}
			// kOpen opens the shop only if it is not already visible, and kShow slides it in.
			// Every other case, kKeepState and kHide included, moves it out of the screen.
			if (popupParameters.ShopVisibility == PopupQueue.Visibility.kOpen && !shopHud.shopVisible)
			{
				shopHud.OpenShop(null);
			}
			else if (popupParameters.ShopVisibility == PopupQueue.Visibility.kShow)
			{
				shopHud.MoveShopIntoScreen(true);
			}
			else
			{
				shopHud.MoveShopIntoScreen(false);
			}
			if (popupParameters.XpBarVisibility == PopupQueue.Visibility.kHide)
			{
				GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(true);
			}
			if (popupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kOpen)
			{
				resourceDisplay.ShowAllResources(true);
			}
			else if (popupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kHide)
			{
				resourceDisplay.HideAllResources();
			}
			// Undoes the previous popup's flock size hide before the new setting is applied. With
			// kOpen or kKeepState, the display is left as this step leaves it.
			if (PopupQueue.mLastPopupParameters != null)
			{
				if (PopupQueue.mLastPopupParameters.FlockSizeVisibility == PopupQueue.Visibility.kHide)
				{
					GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
				}
			}
			if (popupParameters.FlockSizeVisibility == PopupQueue.Visibility.kShow)
			{
				GlobalGameObjects.FlockSizeDisplay.EnableFlocksizeDisplay();
			}
			else if (popupParameters.FlockSizeVisibility == PopupQueue.Visibility.kHide)
			{
				GlobalGameObjects.FlockSizeDisplay.DisableFlocksizeDisplay();
			}
			BindingFlags bindingAttr = BindingFlags.Static | BindingFlags.Public;
			// Looks up a public static method named Create on the popup type. It is invoked with
			// the parameters object as its only argument.
			MethodInfo method = popupParameters.PopupType.GetMethod("Create", bindingAttr);
			if (method != null)
			{
				// The returned object must be a Popup, or the cast throws InvalidCastException.
				PopupQueue.mCurrentPopup = (Popup)method.Invoke(null, new object[]
				{
					popupParameters
				});
			}
			if (PopupQueue.mCurrentPopup != null)
			{
				if (popupParameters.AddBackgroundPlane)
				{
					PopupQueue.mCurrentPopup.AddBackgroundPlane();
				}
				if (resourceDisplay.IsVisible())
				{
					PopupQueue.mCurrentPopup.KeepResourceDisplay();
				}
				if (PopupQueue.OnPopupOpened != null)
				{
					PopupQueue.OnPopupOpened(PopupQueue.mCurrentPopup);
				}
			}
			else
			{
				Debug.LogWarning("Tried to create popup \"" + popupParameters + "\", but the popup was not returned by the create function.");
			}
			// Set even when creation failed, so PopupCurrentlyActive and the priority check still
			// see this request as open.
			PopupQueue.currentlyOpenPopupParameters = popupParameters;
			GlobalGameObjects.PopupManager.PopupOpened();
		}
	}

	/// <summary>
	/// Only raises OnPopupClosed. It neither advances the queue nor clears
	/// currentlyOpenPopupParameters.
	/// </summary>
	public static void PopupClosed(Popup popup)
	{
		if (PopupQueue.OnPopupClosed != null)
		{
			PopupQueue.OnPopupClosed(popup);
		}
	}

	/// <summary>
	/// Peeks at the head without removing it; null when the queue is empty.
	/// </summary>
	public static PopupQueue.PopupParameters GetNextPopupParameters()
	{
		if (PopupQueue.mPopupQueue.Count > 0)
		{
			return PopupQueue.mPopupQueue[0];
		}
		return null;
	}

	public static PopupQueue.PopupParameters GetLastPopupParameters()
	{
		return PopupQueue.mLastPopupParameters;
	}

	/// <summary>
	/// Treats a missing open request as priority 0. Only a strictly higher queued priority
	/// preempts. For example, with kDefault (0) open and kHigh (1) at the head, 1 &gt; 0 closes the
	/// open popup; two kDefault requests never preempt each other. The preempted request is not
	/// re-queued.
	/// </summary>
	private static bool ClosePopupWithLowerPriority()
	{
		PopupManager popupManager = GlobalGameObjects.PopupManager;
		int openPriority = (PopupQueue.currentlyOpenPopupParameters == null) ? 0 : PopupQueue.currentlyOpenPopupParameters.PopupPriority;
		if (popupManager.IsPopupOpen() && PopupQueue.mPopupQueue.Count > 0 && PopupQueue.mPopupQueue[0].PopupPriority > openPriority)
		{
			if (PopupQueue.mCurrentPopup != null)
			{
				PopupQueue.mCurrentPopup.ClosePopup();
			}
			// Returns true even when mCurrentPopup is null and nothing was closed.
			return true;
		}
		return false;
	}

	public static Popup GetCurrentPopup()
	{
		return PopupQueue.mCurrentPopup;
	}

	public static void CloseCurrentPopup()
	{
		if (PopupQueue.mCurrentPopup != null)
		{
			PopupQueue.mCurrentPopup.ClosePopup();
		}
	}

	/// <summary>
	/// Both state arguments are ignored; any change re-evaluates the queue.
	/// </summary>
	private static void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
	{
		PopupQueue.CheckCurrentPopupQueue();
	}

	/// <summary>
	/// Drops all queued requests and event subscribers. Clearing mInitialized makes Init run its
	/// setup again on the next CreatePopup or CheckCurrentPopupQueue.
	/// </summary>
	public static void Reset()
	{
		PopupQueue.mInitialized = false;
		PopupQueue.mPopupQueue = new List<PopupQueue.PopupParameters>();
		PopupQueue.currentlyOpenPopupParameters = null;
		PopupQueue.mCurrentPopup = null;
		PopupQueue.OnPopupOpened = null;
		PopupQueue.OnPopupClosed = null;
	}

	/// <summary>
	/// Each visibility field reads these values differently in CheckCurrentPopupQueue. For example,
	/// the XP bar acts only on kHide, while the shop moves out for anything but kShow or an opening
	/// kOpen.
	/// </summary>
	public enum Visibility
	{
		kShow,
		kOpen,
		kHide,
		kKeepState
	}

	/// <summary>
	/// PopupPriority is a plain int, so these values are compared numerically against it, and
	/// values outside the enum compare the same way.
	/// </summary>
	public enum PopupPriorities
	{
		kLow = -1,
		kDefault,
		kHigh
	}

	/// <summary>
	/// Base for all queued requests. CreatePopup overwrites Provider and PopupType. The defaults
	/// keep the shop and resource display as they are and hide the XP bar and flock size display.
	/// </summary>
	public abstract class PopupParameters
	{
		public PopupProvider Provider;

		public Action Callback;

		public Type PopupType;

		public PopupQueue.Visibility ShopVisibility = PopupQueue.Visibility.kKeepState;

		public PopupQueue.Visibility ResourceDisplayVisibility = PopupQueue.Visibility.kKeepState;

		public bool ShouldPause = true;

		public PopupQueue.Visibility XpBarVisibility = PopupQueue.Visibility.kHide;

		public PopupQueue.Visibility FlockSizeVisibility = PopupQueue.Visibility.kHide;

		public bool AddBackgroundPlane;

		/// <summary>
		/// Defaults to 0, the same value as PopupPriorities.kDefault.
		/// </summary>
		public int PopupPriority;

		/// <summary>
		/// Equality used to drop a repeated resource-bar popup; the base version matches on popup
		/// type alone.
		/// </summary>
		public virtual bool Compare(PopupQueue.PopupParameters param)
		{
			return this.PopupType == param.PopupType;
		}
	}

	public class PopupYesNoTextParameters : PopupQueue.PopupYesNoParameters
	{
		public string Text = string.Empty;
	}

	public class PopupVideoBalloonParameters : PopupQueue.PopupYesNoTextParameters
	{
		public Sprite Spinner;
	}

	public class PopupOKParameters : PopupQueue.PopupParameters
	{
		public Action CallbackConfirm;

		public string Title = string.Empty;
	}

	public class PopupOKTextParameters : PopupQueue.PopupOKParameters
	{
		public string Text = string.Empty;

		public float TextBoxHeight = 0.3f;

		public Vector2 size = Popup.DEFAULT_SIZE;

		public CCText.HorizontalAnchorMode anchorHorizontal;

		public CCText.AlignmentMode align = CCText.AlignmentMode.Justify;
	}

	public class PopupYesNoParameters : PopupQueue.PopupOKParameters
	{
		public Action CallbackCancel;
	}

	public class PopupYesNoPriceParameters : PopupQueue.PopupYesNoParameters
	{
		public ShopItem.CurrencyPrices[] Prices;
	}

	public class PopupYesNoPriceTextParameters : PopupQueue.PopupYesNoPriceParameters
	{
		public string Text = string.Empty;
	}

	public class PopupMissingResourcesParameters : PopupQueue.PopupYesNoPriceTextParameters
	{
		public ShopItem.CurrencyPrices[] MissingResources;
	}

	public class PopupStorageIncreaseParameters : PopupQueue.PopupParameters
	{
		public ResourceInputHandler resourceInputHandler;

		public Resource resourceType = Resource.Gem;
	}

	public class PopupIncreasePastureParameters : PopupQueue.PopupYesNoPriceParameters
	{
		public int FlockSizeIncrease;
	}

	public class PopupPastureTooSmallParameters : PopupQueue.PopupIncreasePastureParameters
	{
		public Transform FollowedTransform;
	}

	public class PopupResourceShopParameters : PopupQueue.PopupParameters
	{
		public Resource Resource = global::Resource.Gem;

		public Dictionary<int, Vector2> cursorScreenPositions;

		public int cursorPosX = -1;

		public int cursorPosY = -1;

		/// <summary>
		/// Also requires the same Resource, so for example a Gem shop request does not replace an
		/// open Gem shop, while a request for another resource can.
		/// </summary>
		public override bool Compare(PopupQueue.PopupParameters param)
		{
			if (base.Compare(param))
			{
				PopupQueue.PopupResourceShopParameters popupResourceShopParameters = param as PopupQueue.PopupResourceShopParameters;
				if (popupResourceShopParameters != null)
				{
					return popupResourceShopParameters.Resource == this.Resource;
				}
			}
			return false;
		}
	}

	public class PopupGemsParameters : PopupQueue.PopupParameters
	{
		public Action CallbackCancel;

		public Action CallbackSuccess;
	}

	public class PopupSpeechbubbleParameters : PopupQueue.PopupParameters
	{
		public GameObject Target;

		public Action CallbackCancel;

		public Action CallbackConfirm;

		public string Description = string.Empty;

		public bool faceLeft = true;
	}

	public class PopupTutorialBoardParameters : PopupQueue.PopupParameters
	{
		public Action CallbackConfirm;

		public string Description = string.Empty;

		public string AnimationName = string.Empty;
	}

	public class PopupHelpBoardParameters : PopupQueue.PopupParameters
	{
		public bool isMainMenu;

		public Action CallbackConfirm;
	}

	public class PopupGemChallengeParametersCommon : PopupQueue.PopupParameters
	{
		public Action CallbackConfirm;

		public string Headline = "T_CHALLENGE_HEADLINE_NEW";

		public string Description = string.Empty;

		public Sprite TargetIcon;

		public Sprite OverlayIcon;

		public Color OverlayColor = Color.white;

		public Resource ResourceType;

		public int TargetAmount;

		public int SolvedResourceAmount;

		public int SolvedExpAmount;

		public int secondsLeft;

		public int secondsTotal;
	}

	/// <summary>
	/// Adds no fields, but as a distinct class it is told apart from PopupChallengeParameters by
	/// PopupAlreadyInQueue.
	/// </summary>
	public class PopupGemChallengeParameters : PopupQueue.PopupGemChallengeParametersCommon
	{
	}

	public class PopupChallengeParameters : PopupQueue.PopupGemChallengeParametersCommon
	{
		public Action CallbackRemove;
	}

	public class PopupEnvironmentSelectionParameters : PopupQueue.PopupParameters
	{
		public Sprite CategoryIcon;

		public Sprite BackButton;

		public Sprite ButtonBackground;
	}

	public class PopupSettingsParameters : PopupQueue.PopupParameters
	{
		public GameObject Target;

		public bool isMainmenu;

		public Action CallbackClose;

		public string Headline = string.Empty;

		public bool faceLeft = true;
	}

	public class PopupNotificationsParameters : PopupQueue.PopupParameters
	{
		public GameObject Target;

		public Action CallbackClose;

		public string Headline = string.Empty;

		public bool faceLeft = true;
	}

	public class PopupCloudStorageParameters : PopupQueue.PopupParameters
	{
		public bool firstStart;

		public GameObject Target;

		public Action CallbackClose;

		public string Headline = string.Empty;

		public bool faceLeft = true;
	}

	public class PopupCloudStorageExtendedParameters : PopupQueue.PopupParameters
	{
		public SnapshotData local;

		public SnapshotData remote;

		public GameObject Target;

		public Action<PopupCloudStorageExtended> CallbackClose;

		public CloudStorageManager.ConflictType conflictType = CloudStorageManager.ConflictType.None;

		public bool hasUnresolvedConflict;
	}

	public class PopupStatisticsParameters : PopupQueue.PopupParameters
	{
		public GameObject Target;

		public Action CallbackClose;

		public string Headline = string.Empty;

		public bool faceLeft = true;
	}

	public class PopupInfoParameters : PopupQueue.PopupParameters
	{
		public GameObject Target;

		public Action CallbackClose;

		public string Headline = string.Empty;

		public string Text = string.Empty;

		public bool faceLeft = true;
	}

	public class PopupDailyRewardParameters : PopupQueue.PopupParameters
	{
		public int maxDays;

		public int consecutiveDay;

		public int gemAmount;

		public bool doubledReward;
	}

	public class PopupUnlockedEnvironmentParameters : PopupQueue.PopupParameters
	{
		public Sprite environmentIcon;

		public string environmentName;

		public int percentage;

		public ShopItem.CurrencyPrices oldPrice;

		public ShopItem.CurrencyPrices newPrice;

		public Action successHandler;

		public Action failureHandler;
	}

	public class PopupScreenshotParameters : PopupQueue.PopupParameters
	{
		public Texture2D screenShot;
	}

	public class PopupGoogleAnalyticsParameters : PopupQueue.PopupYesNoTextParameters
	{
	}

	public class PoupupPressToContinueParameters : PopupQueue.PopupParameters
	{
		public bool pauseSoundAndMusic = true;
	}

	public class PopupSocialRequestParameters : PopupQueue.PopupParameters
	{
		/// <summary>
		/// Each amount is a byte, so values range from 0 to 255.
		/// </summary>
		public byte happyStarAmount;

		public byte woodAmount;

		public byte woolAmount;

		public byte petalAmount;
	}

	public class PopupGoogleGiftOverviewParameters : PopupQueue.PopupParameters
	{
		public Queue<RequestHandlerQueueItem> Queue;
	}
}
