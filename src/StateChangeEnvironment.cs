using UnityEngine;

/// <summary>
/// A sheep's part in an environment switch. EnvironmentsManager gives every sheep this state with
/// staggered times: after timeToMoveUp seconds the sheep flies up out of the picture while the
/// camera fades to the new environment. Once the switch is over (the game has left the
/// EnvironmentChange state) it waits timeUntilFalling seconds more and drops back onto the
/// pasture, which hands it to StateFalling. Real time is used throughout, as the switch itself
/// runs on real time.
/// </summary>
public class StateChangeEnvironment : ISheepState
{
	/// <summary>
	/// Seconds between the end of the switch and the sheep's fall back onto the pasture.
	/// </summary>
	public float timeUntilFalling;

	/// <summary>
	/// Seconds from the start of the state until the sheep starts flying up.
	/// </summary>
	public float timeToMoveUp;

	public const float RISE_ACCELERATION = 30f;
	public const float RISE_HEIGHT = 15f;

	private float mTimer;
	private float mRiseSpeed;
	private float mStartHeight;
	private bool mRisen;
	private float mFallTimer;

	public override bool CanBeAborted(AbortType abortType)
	{
		// Only a forced state (the fall it hands over to, a reload) ends it.
		return abortType == AbortType.kAbortForced;
	}

	public override bool CanBeFlashed()
	{
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}

	protected override void BeginState(ISheepState previousState)
	{
		mTimer = 0f;
		mRiseSpeed = 0f;
		mFallTimer = 0f;
		mRisen = false;
		mStartHeight = transform.position.y;
		if (mSheepAnimationController != null)
		{
			mSheepAnimationController.PlayAnimation(Animations.FullFalling);
		}
	}

	private void Update()
	{
		if (!mStarted || mEnded)
		{
			return;
		}

		float dt = Time.unscaledDeltaTime;
		mTimer += dt;

		if (!mRisen)
		{
			if (mTimer < timeToMoveUp)
			{
				return;
			}
			mRiseSpeed += RISE_ACCELERATION * dt;
			transform.position += Vector3.up * mRiseSpeed * dt;
			if (transform.position.y - mStartHeight >= RISE_HEIGHT)
			{
				mRisen = true;
			}
			return;
		}

		StateHandler stateHandler = GlobalGameObjects.StateHandler;
		if (stateHandler != null && stateHandler.GetState() == StateHandler.State.EnvironmentChange)
		{
			return;
		}

		mFallTimer += dt;
		if (mFallTimer < timeUntilFalling)
		{
			return;
		}

		StateFalling falling = gameObject.AddComponent<StateFalling>();
		falling.force = Vector3.down;
		falling.guessIntentionWhenLanded = true;
		mSheepStateMachine.ForceState(falling);
	}
}
