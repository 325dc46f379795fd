using UnityEngine;

/// <summary>
/// Input module of an object that can be picked up and tossed (fruit, eggs, snowballs): a press
/// grabs it, dragging carries it under the finger, the mouse or the gamepad cursor at its depth,
/// and letting go throws it with the speed of the last part of the drag. A press that does not
/// move far is a tap. While held, the object asks the ObjectHighlightHandler for the nearest
/// object of highlightMask, e.g. a snowball to stack on. Subclasses react through the
/// OnObject* hooks.
/// </summary>
public class TossableItem : IInputModule, IHighlightRequester
{
	/// <summary>
	/// Only the drag steps of the last THROW_INPUT_TIME seconds give the throw speed.
	/// </summary>
	private const int PAST_ENTRIES = 30;
	private const float THROW_INPUT_TIME = 0.15f;
	private const float THROW_POWER = 1.3f;
	private const float MAX_THROW_FORCE_X = 8.0f;
	private const float MAX_THROW_FORCE_Y = 10.0f;

	public ItemEnum itemType = ItemEnum.PlaceHolder;

	/// <summary>
	/// Kinds of objects (HighlightProperties.HIGHLIGHT_*) highlighted as targets while held.
	/// </summary>
	public int highlightMask = 0;

	protected PhysicObject mPhysicObject;
	protected ModularInputHandler mInputHandler;

	private struct MoveDelta
	{
		public Vector3 vector;
		public float time;
	}

	private MoveDelta[] mPastMoves = new MoveDelta[PAST_ENTRIES];
	private int mPastIndex = 0;
	private bool mIsHeld = false;
	private bool mIsDragged = false;
	private Vector3 mInputStart;
	private Vector3 mTouchOffset;
	private float mDepth;

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	protected override void Start()
	{
		base.Start();

		mPhysicObject = GetComponent<PhysicObject>();
		mInputHandler = GetComponent<ModularInputHandler>();
	}

	void OnDisable()
	{
		if (mIsHeld)
		{
			EndInput(true);
		}
	}

	public override bool WantsToClaim()
	{
		return isActiveAndEnabled;
	}

	//===================================================================================
	//HOOKS
	//===================================================================================
	/// <summary>
	/// The object was let go after a drag; the base throws it.
	/// </summary>
	protected virtual void OnObjectReleased()
	{
		GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

		if (mPhysicObject != null)
		{
			mPhysicObject.PerformUpdate(true);
			mPhysicObject.WakeUp();
			mPhysicObject.AddForce(GetThrowForce());
		}
	}

	protected virtual void OnObjectGrabbed()
	{
	}

	/// <summary>
	/// The object is carried: physics waits until it is let go.
	/// </summary>
	protected virtual void OnObjectDragged()
	{
		if (mPhysicObject != null)
		{
			mPhysicObject.PerformUpdate(false);
		}
	}

	protected virtual void OnObjectTapped()
	{
		GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
	}

	//===================================================================================
	//INPUT
	//===================================================================================
	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			return BeginInput(new Vector3(touch.position.x, touch.position.y, 0.0f));
		}
		return false;
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return UpdateInput(new Vector3(touch.position.x, touch.position.y, 0.0f));
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return EndInput(justCleanUp);
	}

	public override bool MouseBegin(int mouseBtn)
	{
		return BeginInput(Input.mousePosition);
	}

	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		return UpdateInput(Input.mousePosition);
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return EndInput(justCleanUp);
	}

	/// <summary>
	/// A gamepad grabs the object where it is; the stick then carries it.
	/// </summary>
	public override bool GamePadBegin(int index)
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return false;
		}
		return BeginInput(camera.WorldToScreenPoint(transform.position));
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		if (!mIsHeld || movement == Vector3.zero)
		{
			return mIsHeld;
		}
		Camera camera = Camera.main;
		Vector3 screenPosition = camera.WorldToScreenPoint(transform.position) - mTouchOffset + movement;
		return UpdateInput(screenPosition);
	}

	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		return EndInput(justCleanUp);
	}

	private bool BeginInput(Vector3 screenPosition)
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return false;
		}

		mIsHeld = true;
		mIsDragged = false;
		mInputStart = screenPosition;
		Vector3 objectScreen = camera.WorldToScreenPoint(transform.position);
		mDepth = objectScreen.z;
		mTouchOffset = objectScreen - screenPosition;
		mTouchOffset.z = 0.0f;

		for (int i = 0; i < PAST_ENTRIES; ++i)
		{
			mPastMoves[i].time = 0.0f;
			mPastMoves[i].vector = Vector3.zero;
		}
		mPastIndex = 0;

		GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
		OnObjectGrabbed();
		return true;
	}

	private bool UpdateInput(Vector3 screenPosition)
	{
		if (!mIsHeld)
		{
			return false;
		}

		if (!mIsDragged)
		{
			Vector2 moved = new Vector2(screenPosition.x - mInputStart.x, screenPosition.y - mInputStart.y);
			if (moved.magnitude < LongPressable.maxMovementDelta)
			{
				return true;
			}
			mIsDragged = true;
		}

		Camera camera = Camera.main;
		Vector3 target = screenPosition + mTouchOffset;
		target.z = mDepth;
		Vector3 worldTarget = camera.ScreenToWorldPoint(target);
		if (mInputHandler != null)
		{
			worldTarget = mInputHandler.ClampInScreenBounds(worldTarget);
		}

		mPastMoves[mPastIndex].vector = worldTarget - transform.position;
		mPastMoves[mPastIndex].time = Time.deltaTime;
		mPastIndex = (mPastIndex + 1) % PAST_ENTRIES;

		transform.position = worldTarget;
		OnObjectDragged();
		return true;
	}

	private bool EndInput(bool justCleanUp)
	{
		if (!mIsHeld)
		{
			return false;
		}
		mIsHeld = false;

		if (mIsDragged)
		{
			OnObjectReleased();
		}
		else if (justCleanUp)
		{
			GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
		}
		else
		{
			OnObjectTapped();
		}
		return true;
	}

	/// <summary>
	/// Speed of the last THROW_INPUT_TIME seconds of the drag, scaled and capped.
	/// </summary>
	private Vector3 GetThrowForce()
	{
		Vector3 distance = Vector3.zero;
		float time = 0.0f;
		for (int i = 1; i <= PAST_ENTRIES && time < THROW_INPUT_TIME; ++i)
		{
			MoveDelta move = mPastMoves[(mPastIndex - i + PAST_ENTRIES) % PAST_ENTRIES];
			if (move.time <= 0.0f)
			{
				break;
			}
			distance += move.vector;
			time += move.time;
		}
		if (time <= 0.0f)
		{
			return Vector3.zero;
		}

		Vector3 velocity = distance / time * THROW_POWER;
		velocity.x = Mathf.Clamp(velocity.x, -MAX_THROW_FORCE_X, MAX_THROW_FORCE_X);
		velocity.y = Mathf.Clamp(velocity.y, -MAX_THROW_FORCE_Y, MAX_THROW_FORCE_Y);
		velocity.z = Mathf.Clamp(velocity.z, -MAX_THROW_FORCE_X, MAX_THROW_FORCE_X);
		return velocity;
	}

	//===================================================================================
	//HIGHLIGHT
	//===================================================================================
	public bool IsHeld()
	{
		return mIsHeld;
	}

	public HighlightProperties GetHighlightProperties()
	{
		return new HighlightProperties(gameObject, highlightMask, transform.position, false);
	}
}
