using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game camera. It scrolls sideways over the pasture: dragged by the player (as an input module
/// of the camera's own input handler, which takes the presses that hit nothing), at the screen
/// edge while something is dragged there, and by scripted moves (ScrollToPoint, FocusTarget). It
/// flies between the game position and the main menu shot, zooms during environment changes and
/// hides the ad banner strip. Sideways scrolling keeps the pasture edge at least at a fifth of the
/// screen width.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraController : IInputModule
{
	public enum CameraState
	{
		kDefault,
		kBlockUserInputs
	}

	/// <summary>
	/// Where the main menu shot is, relative to the game position.
	/// </summary>
	public Vector3 menuOffset = new Vector3(0.0f, 2.0f, -2.0f);

	/// <summary>
	/// Width of the left and right screen edge zones, as a fraction of the screen width.
	/// </summary>
	public float edgeScrollBorder = 0.1f;

	/// <summary>
	/// Scroll speed in world units per second with a drag at the very screen edge.
	/// </summary>
	public float edgeScrollSpeed = 6.0f;

	/// <summary>
	/// Field of view while zoomed in, as a fraction of the normal one.
	/// </summary>
	public float zoomFactor = 0.8f;

	private const float FOCUS_DURATION = 0.5f;
	private const float PASTURE_EDGE_ON_SCREEN = 0.2f;
	private const float FLING_SAMPLE_TIME = 0.15f;
	private const float FLING_DAMPING = 4.0f;

	private Camera mCamera;
	private CameraState mState = CameraState.kDefault;
	private Vector3 mGamePosition;
	private bool mHasPositionBeforeFocus = false;
	private Vector3 mPositionBeforeFocus;
	private float mDefaultFieldOfView = 60.0f;

	private IEnumerator mMoveAction;
	private IEnumerator mZoomAction;

	private bool mIsDragging = false;
	private float mFlingVelocity = 0.0f;
	private List<TrackDelta> mDragDeltas = new List<TrackDelta>();

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	private void Awake()
	{
		mCamera = GetComponent<Camera>();
		mGamePosition = transform.position;
		if (mCamera != null)
		{
			mDefaultFieldOfView = mCamera.fieldOfView;
		}
	}

	private void Update()
	{
		// After a drag the camera glides on and slows down.
		if (mIsDragging || Mathf.Abs(mFlingVelocity) < 0.01f)
		{
			mFlingVelocity = mIsDragging ? mFlingVelocity : 0.0f;
			return;
		}

		if (!UserInputAllowed())
		{
			mFlingVelocity = 0.0f;
			return;
		}

		float deltaTime = RealTimesystem.RealDeltaTime;
		Vector3 moved = ScrollBy(mFlingVelocity * deltaTime);
		mFlingVelocity = moved.x == 0.0f ? 0.0f : Mathf.Lerp(mFlingVelocity, 0.0f, Mathf.Clamp01(FLING_DAMPING * deltaTime));
	}

	//===================================================================================
	//STATE
	//===================================================================================
	/// <summary>
	/// kBlockUserInputs stops the player from scrolling, e.g. while a popup pauses the game.
	/// </summary>
	public void SetState(CameraState state)
	{
		mState = state;
		if (state == CameraState.kBlockUserInputs)
		{
			mIsDragging = false;
			mFlingVelocity = 0.0f;
		}
	}

	private bool UserInputAllowed()
	{
		StateHandler stateHandler = GlobalGameObjects.StateHandler;
		return mState == CameraState.kDefault && mMoveAction == null
		       && stateHandler != null && stateHandler.GetState() == StateHandler.State.Game;
	}

	//===================================================================================
	//MENU AND GAME POSITION
	//===================================================================================
	/// <summary>
	/// Flies to the main menu shot or back to the game position in duration seconds.
	/// </summary>
	public void MoveCamera(float duration, bool toMenu)
	{
		mHasPositionBeforeFocus = false;
		mIsDragging = false;
		mFlingVelocity = 0.0f;

		Vector3 target = toMenu ? mGamePosition + menuOffset : mGamePosition;
		StartMove(target, duration);
	}

	/// <summary>
	/// Takes the camera's place as the game position, so the game resumes there after the menu.
	/// </summary>
	public void UpdateGamePosition()
	{
		mGamePosition = mHasPositionBeforeFocus ? mPositionBeforeFocus : transform.position;
	}

	public Vector3 GetGamePosition()
	{
		return mGamePosition;
	}

	//===================================================================================
	//SCRIPTED MOVES
	//===================================================================================
	/// <summary>
	/// Scrolls sideways in duration seconds so that worldPoint appears at the x of screenPoint.
	/// </summary>
	public void ScrollToPoint(Vector3 worldPoint, Vector3 screenPoint, float duration)
	{
		if (mCamera == null)
		{
			return;
		}

		Vector3 current = mCamera.WorldToScreenPoint(worldPoint);
		if (current.z <= 0.0f)
		{
			return;
		}

		Vector3 worldAtTarget = mCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, current.y, current.z));
		Vector3 target = transform.position;
		target.x = ClampX(target.x + worldPoint.x - worldAtTarget.x);

		mFlingVelocity = 0.0f;
		StartMove(target, duration);
	}

	/// <summary>
	/// Scrolls just far enough that the world area from min to min + size is on screen, away from
	/// the edge zones. ResetFocus goes back.
	/// </summary>
	public void FocusTarget(Vector3 min, Vector3 size)
	{
		if (mCamera == null)
		{
			return;
		}

		if (!mHasPositionBeforeFocus)
		{
			mPositionBeforeFocus = transform.position;
			mHasPositionBeforeFocus = true;
		}

		Vector3 left = mCamera.WorldToScreenPoint(min);
		Vector3 right = mCamera.WorldToScreenPoint(min + size);
		if (left.z <= 0.0f || right.z <= 0.0f)
		{
			return;
		}

		float margin = Screen.width * edgeScrollBorder;
		float shift = 0.0f;
		if (right.x - left.x > Screen.width - 2.0f * margin)
		{
			shift = (left.x + right.x) * 0.5f - Screen.width * 0.5f;
		}
		else if (left.x < margin)
		{
			shift = left.x - margin;
		}
		else if (right.x > Screen.width - margin)
		{
			shift = right.x - (Screen.width - margin);
		}

		if (shift == 0.0f)
		{
			return;
		}

		Vector3 middle = min + size * 0.5f;
		Vector3 screenMiddle = mCamera.WorldToScreenPoint(middle);
		ScrollToPoint(middle, new Vector3(screenMiddle.x - shift, screenMiddle.y, screenMiddle.z), FOCUS_DURATION);
	}

	public void ResetFocus()
	{
		if (!mHasPositionBeforeFocus)
		{
			return;
		}
		mHasPositionBeforeFocus = false;
		StartMove(mPositionBeforeFocus, FOCUS_DURATION);
	}

	private void StartMove(Vector3 target, float duration)
	{
		if (mMoveAction != null)
		{
			StopCoroutine(mMoveAction);
			mMoveAction = null;
		}

		if (duration <= 0.0f || !gameObject.activeInHierarchy)
		{
			transform.position = target;
			return;
		}

		mMoveAction = MoveTo(target, duration);
		StartCoroutine(mMoveAction);
	}

	/// <summary>
	/// Eases in and out, in real time so scripted moves also run while the game is paused.
	/// </summary>
	private IEnumerator MoveTo(Vector3 target, float duration)
	{
		Vector3 start = transform.position;
		float timer = 0.0f;
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			float t = Mathf.Clamp01(timer / duration);
			transform.position = Vector3.Lerp(start, target, 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI));
			yield return null;
		}
		transform.position = target;
		mMoveAction = null;
	}

	//===================================================================================
	//ZOOM AND AD BANNER
	//===================================================================================
	/// <summary>
	/// Narrows the field of view by zoomFactor (zoomIn) or widens it back, in duration seconds.
	/// </summary>
	public void ZoomFieldOfView(float duration, bool zoomIn)
	{
		if (mCamera == null)
		{
			return;
		}

		if (mZoomAction != null)
		{
			StopCoroutine(mZoomAction);
			mZoomAction = null;
		}

		float target = zoomIn ? mDefaultFieldOfView * zoomFactor : mDefaultFieldOfView;
		if (duration <= 0.0f || !gameObject.activeInHierarchy)
		{
			mCamera.fieldOfView = target;
			return;
		}

		mZoomAction = Zoom(target, duration);
		StartCoroutine(mZoomAction);
	}

	private IEnumerator Zoom(float target, float duration)
	{
		float start = mCamera.fieldOfView;
		float timer = 0.0f;
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			mCamera.fieldOfView = Mathf.Lerp(start, target, timer / duration);
			yield return null;
		}
		mCamera.fieldOfView = target;
		mZoomAction = null;
	}

	/// <summary>
	/// Gives the ad banner strip to the game view (hide) or leaves room for it again.
	/// </summary>
	public void HideAdBanner(bool hide)
	{
		ScreenSizeController screenSizeController = GetComponent<ScreenSizeController>();
		if (screenSizeController != null)
		{
			screenSizeController.CheckForResize(hide);
		}
	}

	//===================================================================================
	//EDGE SCROLLING
	//===================================================================================
	public bool PointIsCloseToScreenEdge(Vector3 screenPosition)
	{
		float margin = Screen.width * edgeScrollBorder;
		return screenPosition.x < margin || screenPosition.x > Screen.width - margin;
	}

	/// <summary>
	/// Scrolls for this frame towards the edge zone screenPosition lies in, faster the closer it
	/// is to the edge. Returns how far the camera moved.
	/// </summary>
	public Vector3 ScrollAtScreenEdge(Vector3 screenPosition)
	{
		if (mState != CameraState.kDefault || mMoveAction != null)
		{
			return Vector3.zero;
		}

		float margin = Mathf.Max(Screen.width * edgeScrollBorder, 1.0f);
		float direction = 0.0f;
		float depth = 0.0f;
		if (screenPosition.x < margin)
		{
			direction = -1.0f;
			depth = (margin - screenPosition.x) / margin;
		}
		else if (screenPosition.x > Screen.width - margin)
		{
			direction = 1.0f;
			depth = (screenPosition.x - (Screen.width - margin)) / margin;
		}

		if (direction == 0.0f)
		{
			return Vector3.zero;
		}

		return ScrollBy(direction * edgeScrollSpeed * Mathf.Clamp01(depth) * RealTimesystem.RealDeltaTime);
	}

	private Vector3 ScrollBy(float deltaX)
	{
		Vector3 position = transform.position;
		float x = ClampX(position.x + deltaX);
		Vector3 moved = new Vector3(x - position.x, 0.0f, 0.0f);
		if (moved.x != 0.0f)
		{
			transform.position = position + moved;
		}
		return moved;
	}

	/// <summary>
	/// Keeps the pasture edges at least PASTURE_EDGE_ON_SCREEN of the screen width inside the
	/// screen, measured at the pasture's front (worldMin.y), where they come nearest the screen
	/// edges and near which the signs stand; a pasture narrower than that stays centred.
	/// </summary>
	private float ClampX(float x)
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		if (constraints == null || mCamera == null)
		{
			return x;
		}

		float depth = Mathf.Max(constraints.worldMin.y - transform.position.z, mCamera.nearClipPlane);
		float halfScreen = mCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.5f, depth)).x
		                   - mCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, depth)).x;
		float inset = Mathf.Abs(halfScreen) * (1.0f - 2.0f * PASTURE_EDGE_ON_SCREEN);

		float min = constraints.worldMin.x + inset;
		float max = constraints.worldMax.x - inset;
		if (min > max)
		{
			return (constraints.worldMin.x + constraints.worldMax.x) * 0.5f;
		}
		return Mathf.Clamp(x, min, max);
	}

	//===================================================================================
	//PLAYER DRAGS
	//===================================================================================
	public override bool MouseBegin(int mouseBtn)
	{
		if (mouseBtn == 0)
		{
			BeginDrag();
		}
		return false;
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		if (btnId == 0)
		{
			Drag(movement);
		}
		return false;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		if (mouseBtn == 0)
		{
			EndDrag();
		}
		return false;
	}

	public override bool TouchBegin(int fingerId)
	{
		BeginDrag();
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		Drag(movement);
		return false;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		EndDrag();
		return false;
	}

	private void BeginDrag()
	{
		mIsDragging = UserInputAllowed();
		mFlingVelocity = 0.0f;
		mDragDeltas.Clear();
	}

	/// <summary>
	/// Moves the camera against the finger, so the pasture under the finger follows it.
	/// </summary>
	private void Drag(Vector3 screenMovement)
	{
		if (!mIsDragging)
		{
			return;
		}
		if (!UserInputAllowed())
		{
			mIsDragging = false;
			return;
		}

		TrackDelta delta = new TrackDelta(new Vector3(screenMovement.x, 0.0f, 0.0f), RealTimesystem.RealDeltaTime, false);
		// The record keeps the way the camera really moved, which the bounds may have cut short.
		delta.worldDelta = ScrollBy(-delta.worldDelta.x);
		mDragDeltas.Add(delta);
	}

	/// <summary>
	/// The speed of the last moments of the drag carries on as a glide.
	/// </summary>
	private void EndDrag()
	{
		if (!mIsDragging)
		{
			return;
		}
		mIsDragging = false;

		float time = 0.0f;
		float distance = 0.0f;
		for (int i = mDragDeltas.Count - 1; i >= 0 && time < FLING_SAMPLE_TIME; --i)
		{
			time += mDragDeltas[i].deltaTime;
			distance += mDragDeltas[i].worldDelta.x;
		}
		mDragDeltas.Clear();

		mFlingVelocity = time > 0.0f ? distance / time : 0.0f;
	}
}
