/*
 * Moves a transform along one axis under mouse or touch drags and lets it keep gliding after
 * release. The input callbacks route to InputBegin, InputUpdate and InputEnd, which set the
 * per-frame step mDelta and record recent samples in a ring buffer. LateUpdate slows that step
 * down, advances mTarget, clamps overshoot, springs back toward the ends of the range and writes
 * mTarget to the transform. Init supplies the transform and the rest position that LateUpdate and
 * the bounds checks work from. ForcePosition and PauseUpdate let other code override the motion
 * for one frame or stop it.
 */
using UnityEngine;

public class ScrollAreaModule : IInputModule
{
	public enum ScrollDirection
	{
		kScrollHorizontal,
		kScrollVertical
	};

	private Transform mScrollTransform = null;
	private ScrollDirection mScrollDirection = ScrollDirection.kScrollHorizontal;
	/// <summary>
	/// Length of the scroll range from the rest position: horizontal content runs from default x
	/// down to default x - mSize, vertical content from default y up to default y + mSize.
	/// </summary>
	private float mSize = 0;
	private Vector3 mDelta = Vector3.zero;
	private Vector3 mTarget = Vector3.zero;
	private Vector3 mDefaultPosition = Vector3.zero;
	/// <summary>
	/// How far past either end of the range mTarget may go before it is hard-clamped.
	/// </summary>
	private float mMaxOvershoot = 1.0f;
	private ModularInputHandler mInputHandler = null;
	private bool mHasInput = false;
	/// <summary>
	/// Ring buffer of the last 50 drag samples; InputEnd sums the newest ones, back to about 0.2
	/// seconds, to get the release speed.
	/// </summary>
	private TrackDelta[] mTrackedDelta = new TrackDelta[50];
	private int mTrackedIndex = 0;

	/// <summary>
	/// Scales how quickly the gliding step shrinks per second in LateUpdate.
	/// </summary>
	private float mScrollReduceFactor = 0.065f;
	/// <summary>
	/// Turns the summed release movement into the first gliding step.
	/// </summary>
	private float mScrollStartFactor = 0.025f;
	/// <summary>
	/// Set by ForcePosition for a single LateUpdate, which then skips the motion and bounds logic,
	/// ignores the pause and writes mTarget as is.
	/// </summary>
	private bool mForced = false;
	private bool mPauseUpdate = false;
	private Scrollbar mScrollbar;
	private bool mUseLocalPosition = false;

	protected override void Start()
	{
		base.Start();
		mInputHandler = gameObject.GetComponent<ModularInputHandler>();
		mInputHandler.SetPriority(12000);
	}

	public void Init(Transform scrollTransform, ScrollDirection scrollDirection, float maxOvershoot, float size, GameObject sBar = null, bool useLocalPosition = false)
	{
		mScrollTransform = scrollTransform;
		mScrollDirection = scrollDirection;
		mMaxOvershoot = maxOvershoot;
		mSize = size;
		mUseLocalPosition = useLocalPosition;

		if (sBar != null)
		{
			mScrollbar = sBar.GetComponent<Scrollbar>();
		}

		// The rest position is read in the same space (local or world) that LateUpdate later
		// writes.
		mDefaultPosition = mUseLocalPosition ? mScrollTransform.localPosition : mScrollTransform.position;
		mTarget = mDefaultPosition;
	}

	public void SetDefaultPosition(Vector3 defaultPosition)
	{
		mDefaultPosition = defaultPosition;
		mTarget = defaultPosition;
	}

	public override bool WantsToClaim()
	{
		return true;
	}

	public override bool ContinueOnPause()
	{
		return true;
	}

	public override float GetInputValue(Vector3 screenPosition)
	{
		return 1.0f;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		InputBegin();
		return base.MouseBegin(mouseBtn);
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		InputUpdate(movement);
		return base.MouseUpdate(btnId, movement);
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		InputEnd();
		return base.MouseEnded(mouseBtn, justCleanUp);
	}

	public override bool TouchBegin(int fingerId)
	{
		InputBegin();
		return base.TouchBegin(fingerId);
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		InputUpdate(movement);
		return base.TouchUpdate(fingerId, movement, touch);
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		InputEnd();
		return base.TouchEnded(fingerId, t, justCleanUp);
	}

	private void InputBegin()
	{
		mHasInput = true;
		mPauseUpdate = false;
		mDelta = Vector3.zero;
		// Starts from where the transform really is, so a new drag picks up wherever gliding or
		// spring-back left it.
		mTarget = mUseLocalPosition ? mScrollTransform.localPosition : mScrollTransform.position;
		mTrackedIndex = 0;
	}

	private void InputUpdate(Vector3 movement)
	{
		if (mUseLocalPosition)
		{
			// Local positions are divided by the world scale so the content follows the pointer;
			// for example, lossyScale.x of 2 turns a 0.4 drag into 0.2 local units. The Max guards
			// against dividing by zero.
			movement.x /= Mathf.Max(mScrollTransform.lossyScale.x, 0.0001f);
			movement.y /= Mathf.Max(mScrollTransform.lossyScale.y, 0.0001f);
		}

		TrackDelta delta = new TrackDelta(movement, RealTimesystem.RealDeltaTime, true);
		mDelta = delta.worldDelta;
		ClampDelta();

		mTrackedDelta[mTrackedIndex] = delta;
		// Wraps to slot 0 after the last slot.
		mTrackedIndex = ((mTrackedIndex == mTrackedDelta.Length - 1) ? 0 : mTrackedIndex + 1);
	}

	private void InputEnd()
	{
		mHasInput = false;
		mDelta = Vector3.zero;

		float sumTime = 0;

		for (int i = 0; i < mTrackedDelta.Length; ++i)
		{
			// Walks backwards from mTrackedIndex with wrap-around; with mTrackedIndex 3 and i 5
			// this gives 50 - (5 - 3) = 48. Summing stops once 0.2 seconds have been covered, but
			// every slot is still reset, so the next drag starts with an empty history.
			int trackedIndexCorrect = ((mTrackedIndex - i) < 0 ? mTrackedDelta.Length - (i - mTrackedIndex) : (mTrackedIndex - i));
			if (sumTime < 0.2f)
			{
				mDelta += mTrackedDelta[trackedIndexCorrect].worldDelta;
				sumTime += mTrackedDelta[trackedIndexCorrect].deltaTime;
			}
			mTrackedDelta[trackedIndexCorrect] = new TrackDelta();
		}

		// Example: 4 units summed over the last 0.2 seconds × 0.025 gives a starting glide step of
		// 0.1.
		mDelta *= mScrollStartFactor;

		ClampDelta();
	}

	private void ClampDelta()
	{
		// Removes the off-axis and depth parts so the motion stays on the scroll axis.
		if (mScrollDirection == ScrollDirection.kScrollVertical)
		{
			mDelta.x = 0f;
		}
		else if (mScrollDirection == ScrollDirection.kScrollHorizontal)
		{
			mDelta.y = 0f;
		}
		mDelta.z = 0f;
	}

	private void LateUpdate()
	{
		// While paused, the transform is left alone unless ForcePosition asked for a write this
		// frame.
		if (mPauseUpdate && !mForced) return;

		if (!mForced)
		{
			if (!mHasInput)
			{
				if (mScrollDirection == ScrollDirection.kScrollHorizontal)
				{
					if (mDelta.x > 0)
					{
						// Slows the step by cos(1 - min(1, 10·dx)) × dt × factor. The cosine rises
						// from about 0.54 for tiny steps to 1 once dx reaches 0.1. The result is
						// clamped at zero, so the glide never reverses. For example, dx 0.05 and
						// dt 0.016 subtract about 0.878 × 0.016 × 0.065 ≈ 0.0009.
						mDelta.x = Mathf.Max(0, mDelta.x - (Mathf.Cos(1-Mathf.Min(1, mDelta.x * 10))) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}
					else if (mDelta.x < 0)
					{
						mDelta.x = Mathf.Min(0, mDelta.x + (Mathf.Cos(1-Mathf.Min(1, mDelta.x * -10))) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}

				}
				else
				{
					if (mDelta.y > 0)
					{
						mDelta.y = Mathf.Max(0, mDelta.y - (Mathf.Cos(1-Mathf.Min(1, mDelta.y * 10))) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}
					else if (mDelta.y < 0)
					{
						mDelta.y = Mathf.Min(0, mDelta.y + (Mathf.Cos(1-Mathf.Min(1, mDelta.y * -10))) * RealTimesystem.RealDeltaTime * mScrollReduceFactor);
					}
				}
				// The glide step is scaled by frame time; at 60 fps each step moves five times its
				// value.
				mTarget += mDelta * RealTimesystem.RealDeltaTime * 300;

			}
			else
			{
				// While dragging, the latest drag movement is applied unscaled.
				mTarget += mDelta;
			}

			if (mScrollDirection == ScrollDirection.kScrollHorizontal)
			{
				CheckHorizontalBounds();
			}
			else
			{
				CheckVerticalBounds();
			}

			if (mScrollbar)
			{
				// Maps the y offset to the scrollbar: rest y gives 1 and rest y + mSize gives 0.
				mScrollbar.SetValue(1.0f-((mTarget.y - mDefaultPosition.y) / Mathf.Max(mSize, 0.0001f)), true);
			}
		}

		if (mUseLocalPosition)
		{
			mScrollTransform.localPosition = mTarget;
		}
		else
		{
			mScrollTransform.position = mTarget;
		}
		// A forced write lasts only for this frame.
		mForced = false;
	}

	/// <summary>
	/// Hard-clamps to the overshoot limit at either end, snapping y and z back to rest and stopping
	/// the glide. Without input, Lerp with dt × 8 closes part of the gap each frame; for example,
	/// dt 0.016 closes about 12.8%.
	/// </summary>
	private void CheckHorizontalBounds()
	{
		if (mTarget.x > (mDefaultPosition.x + mMaxOvershoot))
		{
			mTarget = new Vector3(mDefaultPosition.x + mMaxOvershoot, mDefaultPosition.y, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}

		if (!mHasInput && mTarget.x > mDefaultPosition.x)
		{
			mTarget = Vector3.Lerp(mTarget, mDefaultPosition, RealTimesystem.RealDeltaTime * 8);
		}

		if (mTarget.x < (mDefaultPosition.x - mSize - mMaxOvershoot))
		{
			mTarget = new Vector3(mDefaultPosition.x - mSize - mMaxOvershoot, mDefaultPosition.y, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}

		if (!mHasInput && mTarget.x < (mDefaultPosition.x - mSize))
		{
			mTarget = Vector3.Lerp(mTarget, new Vector3(mDefaultPosition.x - mSize, mDefaultPosition.y, mDefaultPosition.z), RealTimesystem.RealDeltaTime * 8);
		}
	}

	/// <summary>
	/// Mirror of CheckHorizontalBounds for the range default y up to default y + mSize.
	/// </summary>
	private void CheckVerticalBounds()
	{
		if (mTarget.y < (mDefaultPosition.y - mMaxOvershoot))
		{
			mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y - mMaxOvershoot, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}

		if (!mHasInput && mTarget.y < mDefaultPosition.y)
		{
			mTarget = Vector3.Lerp(mTarget, mDefaultPosition, RealTimesystem.RealDeltaTime * 8);
		}

		if (mTarget.y > (mDefaultPosition.y + mSize + mMaxOvershoot))
		{
			mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize + mMaxOvershoot, mDefaultPosition.z);
			mDelta = Vector3.zero;
		}

		if (!mHasInput && mTarget.y > (mDefaultPosition.y + mSize))
		{
			mTarget = Vector3.Lerp(mTarget, new Vector3(mDefaultPosition.x, mDefaultPosition.y + mSize, mDefaultPosition.z), RealTimesystem.RealDeltaTime * 8);
		}
	}

	// Moves so the hand is on screen more or less.
	public void MoveOnScreen(InputHandler handler, float paddingTop, float paddingBottom, float paddingLeft, float paddingRight)
	{
		// The collider centre's x is mirrored when the handler is flipped by a negative x scale.
		float cancelX = (handler.transform.localScale.x > 0.0f) ? handler.averageColliderCenter.x : -handler.averageColliderCenter.x;
		float cancelY = handler.averageColliderCenter.y;

		Vector3 worldHandPosition = handler.transform.position + new Vector3(cancelX, cancelY, 0);
		Vector3 localHandSize = handler.colliderSize;

		// See if we are outside padding for the scroll area.
		Collider collider = GetComponent<Collider>();
		Vector3 boundsExtent = collider.bounds.extents;
		Vector3 boundsCenter = collider.bounds.center;
		Vector3 minBounds = boundsCenter - boundsExtent;
		Vector3 maxBounds = boundsCenter + boundsExtent;
	
		if (mScrollDirection == ScrollDirection.kScrollHorizontal)
		{
			if (worldHandPosition.x + (localHandSize.x * 0.5f) + paddingRight > maxBounds.x)
			{
				// Shifts the content by the excess; for example, a padded right edge at 5.5
				// against a bound of 5 moves mTarget.x by -0.5.
				mTarget.x += maxBounds.x - (worldHandPosition.x + (localHandSize.x * 0.5f) + paddingRight);
			}
			else if (worldHandPosition.x - (localHandSize.x * 0.5f) - paddingLeft < minBounds.x)
			{
				mTarget.x += minBounds.x - (worldHandPosition.x - (localHandSize.x * 0.5f) - paddingLeft);
			}
		}
		else
		{
			if (worldHandPosition.y + (localHandSize.y * 0.5f) + paddingTop > maxBounds.y)
			{
				mTarget.y += maxBounds.y - (worldHandPosition.y + (localHandSize.y * 0.5f) + paddingTop);
			}
			else if (worldHandPosition.y - (localHandSize.y * 0.5f) - paddingBottom < minBounds.y)
			{
				mTarget.y += minBounds.y - (worldHandPosition.y - (localHandSize.y * 0.5f) - paddingBottom);
			}
		}

		// Applied at once; the next LateUpdate continues from this mTarget, still subject to the
		// bounds checks.
		mScrollTransform.position = mTarget;
	}

	public void ForcePosition(float percent)
	{
		if (mScrollTransform != null)
		{
			mForced = true;
			// Percent 1 puts y at rest and 0 puts it at rest + mSize; for example, percent 0.25
			// with mSize 8 gives rest + 6.
			mTarget = new Vector3(mDefaultPosition.x, mDefaultPosition.y + (mSize * (1 - percent)), mDefaultPosition.z);
		}
	}

	public void PauseUpdate(bool pause)
	{
		this.mPauseUpdate = pause;
	}

	public Transform GetScrollTransform()
	{
		return mScrollTransform;
	}

	public bool IsValidInputPosition(Vector3 screenPosition)
	{
		Collider collider = GetComponent<Collider>();
		Vector3 boundsExtent = collider.bounds.extents;
		Vector3 boundsCenter = collider.bounds.center;
		
		// Projects the collider's corner points through the UI camera and accepts only screen
		// positions inside that rectangle.
		Vector3 minScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(boundsCenter - boundsExtent);
		Vector3 maxScreen = GlobalGameObjects.UICamera.WorldToScreenPoint(boundsCenter + boundsExtent);
	
		if (screenPosition.x < minScreen.x) { return false; }
		if (screenPosition.x > maxScreen.x) { return false; }
		if (screenPosition.y < minScreen.y) { return false; }
		if (screenPosition.y > maxScreen.y) { return false; }
		return true;
	}
	
	/// <summary>
	/// Each claim or release on the handler is paired with the same call on the global input
	/// master.
	/// </summary>
	public void ClaimMouse(int mouseBtn)
	{
		mInputHandler.ClaimMouseInput(mouseBtn);
		GlobalGameObjects.InputMaster.ClaimInputHandler(mInputHandler);
	}
	
	public void ReleaseMouse(int mouseBtn)
	{
		mInputHandler.ReleaseMouseInput(mouseBtn);	
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
	}
	
	public void ClaimTouch(Touch touch)
	{
		mInputHandler.ClaimTouch(touch);	
		GlobalGameObjects.InputMaster.ClaimInputHandler(mInputHandler);
	}
	
	public void ReleaseTouch(int fingerId)
	{
		mInputHandler.ReleaseTouchInput(fingerId);	
		GlobalGameObjects.InputMaster.ReleaseClaimedInput(mInputHandler);
	}
}
