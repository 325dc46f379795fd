using System;
using UnityEngine;

/// <summary>
/// Base of the toys a sheep can ride (swing, sledge, seesaw, trampoline). A toy is an Item: a
/// sheep dropped on it starts UseAction, the state named by the toy's defaultState asset (e.g.
/// StateUseSwing). A toy can be used while it is enabled, not worn out and on the pasture;
/// subclasses add that it has no rider. OnToyFree fires when a toy that could not be used becomes
/// usable again, e.g. when its rider has left.
///
/// For analytics a ride records the taps the player made (SetTapState) and snapshots of the ride
/// (CaptureAnalyticsState); LogAnalyticsEvents sends them when the ride ends and starts over.
/// </summary>
[AddComponentMenu("")]
public abstract class Toy : Item
{
	public enum TapState
	{
		kSuccess,
		kFail
	}

	public const string ANALYTICS_CATEGORY = "TOYS";

	public event Action OnToyFree;

	protected ToyDecayHandler mDecayHandler;

	private bool mWasUsable = true;
	private int mSuccessfulTaps;
	private int mFailedTaps;
	private int mCapturedStates;

	/// <summary>
	/// The state a sheep uses this toy with.
	/// </summary>
	public Type UseAction
	{
		get { return GetDefaultAction(false); }
	}

	/// <summary>
	/// Starts the toy's lesson (swing, seesaw, trampoline) once the pasture grows over the toy
	/// (PastureLimitCheck).
	/// </summary>
	protected void ShowTutorialOnUnlock<T>() where T : Tutorial
	{
		PastureLimitCheck pastureLimit = GetComponent<PastureLimitCheck>();
		if (pastureLimit != null)
		{
			pastureLimit.OnUnlock += () => TutorialSystem.GetInstance().ShowTutorial<T>(gameObject);
		}
	}

	protected virtual void Start()
	{
		if (mDecayHandler == null)
		{
			mDecayHandler = GetComponent<ToyDecayHandler>();
		}
	}

	protected virtual void LateUpdate()
	{
		bool usable = CanBeUsed(transform.position);
		if (usable && !mWasUsable && OnToyFree != null)
		{
			OnToyFree();
		}
		mWasUsable = usable;
	}

	/// <summary>
	/// Whether a sheep at position may use the toy now.
	/// </summary>
	public virtual bool CanBeUsed(Vector3 position)
	{
		if (!isActiveAndEnabled)
		{
			return false;
		}
		if (mDecayHandler != null && mDecayHandler.isDecayed)
		{
			return false;
		}
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		return constraints == null || constraints.IsInWorldBounds(transform.position);
	}

	/// <summary>
	/// Where a sheep at userPosition goes to start playing; by default the toy's own spot on the
	/// ground.
	/// </summary>
	public virtual Vector3 GetPositionToPlay(Vector3 userPosition)
	{
		Vector3 position = transform.position;
		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;
		if (worldGenerator != null)
		{
			position.y = worldGenerator.GetGroundHeight(position);
		}
		return position;
	}

	/// <summary>
	/// Records a tap of the player during the ride: well timed or not.
	/// </summary>
	public void SetTapState(TapState state)
	{
		if (state == TapState.kSuccess)
		{
			mSuccessfulTaps++;
		}
		else
		{
			mFailedTaps++;
		}
	}

	/// <summary>
	/// Records one step of the ride, e.g. a swing changing direction or looping.
	/// </summary>
	public void CaptureAnalyticsState()
	{
		mCapturedStates++;
	}

	/// <summary>
	/// Sends the ride's figures under eventName (aborted rides get "_ABORTED") and starts a new
	/// record.
	/// </summary>
	public void LogAnalyticsEvents(string eventName, bool aborted)
	{
		string action = aborted ? eventName + "_ABORTED" : eventName;
		GoogleAnalyticsHandler.LogEvent(ANALYTICS_CATEGORY, action, 1);
		GoogleAnalyticsHandler.LogEvent(ANALYTICS_CATEGORY, action + "_TAPS_SUCCESS", mSuccessfulTaps);
		GoogleAnalyticsHandler.LogEvent(ANALYTICS_CATEGORY, action + "_TAPS_FAIL", mFailedTaps);
		GoogleAnalyticsHandler.LogEvent(ANALYTICS_CATEGORY, action + "_STATES", mCapturedStates);
		mSuccessfulTaps = 0;
		mFailedTaps = 0;
		mCapturedStates = 0;
	}
}
