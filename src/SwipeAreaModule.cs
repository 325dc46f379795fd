using UnityEngine;

/// <summary>
/// Input module on the help board's frame: a horizontal swipe drags the current slide along and,
/// when released far enough from where it started, pages to the next topic (swipe left) or the
/// previous one (swipe right); a shorter swipe eases the slide back.
/// </summary>
public class SwipeAreaModule : IInputModule
{
	/// <summary>How far, in the board's units, a swipe must go to turn the page.</summary>
	public float pageThreshold = 1.5f;

	private PopupHelpBoard mBoard;
	private Vector3 mStartPosition;
	private float mOffset;
	private bool mSwiping;

	protected override void Start()
	{
		base.Start();
		mBoard = GetComponentInParent<PopupHelpBoard>();
	}

	public override bool WantsToClaim()
	{
		return isActiveAndEnabled;
	}

	public override bool ContinueOnPause()
	{
		return true;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		return Begin(Input.mousePosition);
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		return Drag(Input.mousePosition);
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return End(justCleanUp);
	}

	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			return Begin(new Vector3(touch.position.x, touch.position.y, 0f));
		}
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return Drag(new Vector3(touch.position.x, touch.position.y, 0f));
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return End(justCleanUp);
	}

	private bool Begin(Vector3 screenPosition)
	{
		if (mBoard == null)
		{
			mBoard = GetComponentInParent<PopupHelpBoard>();
		}
		if (mBoard == null || !mBoard.CanProcessInputs())
		{
			return false;
		}
		mStartPosition = ToBoardSpace(screenPosition);
		mOffset = 0f;
		mSwiping = true;
		return true;
	}

	private bool Drag(Vector3 screenPosition)
	{
		if (!mSwiping || mBoard == null)
		{
			return false;
		}
		mOffset = ToBoardSpace(screenPosition).x - mStartPosition.x;
		mBoard.UpdatePosition(new Vector3(mOffset, 0f, 0f));
		return true;
	}

	private bool End(bool justCleanUp)
	{
		if (!mSwiping || mBoard == null)
		{
			return false;
		}
		mSwiping = false;
		if (!justCleanUp && mOffset <= -pageThreshold)
		{
			mBoard.ArrowRight();
		}
		else if (!justCleanUp && mOffset >= pageThreshold)
		{
			mBoard.ArrowLeft();
		}
		else
		{
			mBoard.ResetPosition();
		}
		mOffset = 0f;
		return true;
	}

	/// <summary>A screen position in the local space of the board the slides move in.</summary>
	private Vector3 ToBoardSpace(Vector3 screenPosition)
	{
		Camera camera = GlobalGameObjects.UICamera;
		Vector3 world = camera != null ? camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f)) : screenPosition;
		Transform board = transform.parent != null ? transform.parent : transform;
		return board.InverseTransformPoint(world);
	}
}
