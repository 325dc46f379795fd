using UnityEngine;

/// <summary>
/// Points at an object, by default the tutorial's target, with an arrow and a text, or with a
/// plain dot. While it is shown the tutorial is in its highlight state; a tap on the object makes
/// the tutorial active (its target got clicked), without taking the tap from the object's own
/// handlers, and with endOnTap moves on to the next element. Without endOnTap the arrow stays on
/// the object while the tutorial waits, active, for its game event (TutorialWell). An object that
/// takes no taps (a cloud) is not waited on: with endOnTap the arrow on it ends once shown
/// (TutorialLightning).
/// </summary>
public class TutorialElementArrow : TutorialElement, IActivatableOnTap
{
	public enum Direction
	{
		kDown,
		kUp,
		kDownLeft,
		kRight,
		kUpRight,
		kUpLeft
	}

	private string mTextKey;
	private Direction mDirection;
	private GameObject mTarget;
	private bool mEndOnTap;
	private float mOffset;
	private bool mDot;
	private bool mUiTarget;
	private Vector3 mScreenOffset;

	private int mHighlightIndex = -1;
	private GameObject mShownTarget;
	private ActivateOnTap mActivateOnTap;
	private ButtonInputHandler mButton;

	/// <param name="target">The object pointed at; null means the tutorial's target.</param>
	/// <param name="endOnTap">A tap on the object ends the element; on an object that takes no taps, it ends once shown.</param>
	/// <param name="offset">Distance of the arrow from the object.</param>
	/// <param name="dot">A dot without text instead of an arrow.</param>
	/// <param name="uiTarget">The object belongs to the user interface (shop, resource bar).</param>
	/// <param name="screenOffset">Further shift of the arrow on the screen.</param>
	public TutorialElementArrow(Tutorial tutorial, string textKey, Direction direction, GameObject target,
		bool endOnTap = true, float offset = 1f, bool dot = false, bool uiTarget = false,
		Vector3 screenOffset = default(Vector3))
		: base(tutorial)
	{
		mTextKey = textKey;
		mDirection = direction;
		mTarget = target;
		mEndOnTap = endOnTap;
		mOffset = offset;
		mDot = dot;
		mUiTarget = uiTarget;
		mScreenOffset = screenOffset;
	}

	public Direction direction { get { return mDirection; } }

	public bool isDot { get { return mDot; } }

	public bool isUiTarget { get { return mUiTarget; } }

	public Vector3 screenOffset { get { return mScreenOffset; } }

	public string textKey { get { return mTextKey; } }

	protected override void OnShow()
	{
		mShownTarget = mTarget != null ? mTarget : mTutorial.GetTarget();
		if (mTutorial.GetState() != Tutorial.TutorialState.kStateActive)
		{
			mTutorial.SetState(Tutorial.TutorialState.kStateHighlight);
		}
		if (mShownTarget == null)
		{
			return;
		}

		string text = mDot ? string.Empty : galrerel.Language.Get(mTextKey);
		TutorialDisplay display = TutorialSystem.GetInstance().GetTutorialDisplay();
		if (display != null)
		{
			mHighlightIndex = display.ShowHighlight(mShownTarget, text, mDirection, mOffset);
		}

		mActivateOnTap = mShownTarget.GetComponent<ActivateOnTap>();
		if (mActivateOnTap != null)
		{
			mActivateOnTap.RegisterActivatable(this);
		}
		else
		{
			mButton = mShownTarget.GetComponent<ButtonInputHandler>();
			if (mButton != null)
			{
				mButton.OnInputEnd += OnTargetTapped;
			}
			else if (mEndOnTap)
			{
				End();
			}
		}
	}

	protected override void OnHide()
	{
		if (mActivateOnTap != null)
		{
			mActivateOnTap.UnregisterActivatable(this);
			mActivateOnTap = null;
		}
		if (mButton != null)
		{
			mButton.OnInputEnd -= OnTargetTapped;
			mButton = null;
		}
		if (mHighlightIndex >= 0)
		{
			TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
			if (tutorialSystem != null && tutorialSystem.GetTutorialDisplay() != null)
			{
				tutorialSystem.GetTutorialDisplay().HideHighlight(mHighlightIndex);
			}
			mHighlightIndex = -1;
		}
		mShownTarget = null;
	}

	private void OnTargetTapped()
	{
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		if (mEndOnTap)
		{
			End();
		}
	}

	#region IActivatableOnTap implementation

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// A pickup is taken by the press itself (its CollectableInputHandler claims it, so no tap
		// follows): the arrow on it ends with the press.
		CollectableInputHandler collectable = mShownTarget != null ? mShownTarget.GetComponent<CollectableInputHandler>() : null;
		if (IsShown && collectable != null && collectable.WantsToClaim())
		{
			OnTargetTapped();
		}
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (!justCleanUp && IsShown)
		{
			OnTargetTapped();
		}
		// The tap still reaches the object's own handlers.
		return false;
	}

	public int GetPriority()
	{
		return int.MaxValue - 1;
	}

	public bool ReceiveHitEvents()
	{
		return false;
	}

	#endregion
}
