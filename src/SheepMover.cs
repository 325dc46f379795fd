using UnityEngine;

/// <summary>
/// Moves the sheep: direction is the velocity in units of speed (a state sets it, e.g. a throw or
/// a roll; its y only as an impulse), gravity pulls it down while useGravity is on, and the
/// terrain of the WorldGenerator stops it. The user's drag moves the sheep directly through SetUserMovement. Facing: a negative
/// localScale.x faces +X; TurnAround flips the scale, at once or over TURN_DURATION.
/// </summary>
public class SheepMover : MonoBehaviour
{
	private const float GRAVITY = 9.81f;
	private const float GROUNDED_DISTANCE = 0.01f;
	private const float TURN_DURATION = 0.25f;

	public float speed = 1f;
	public bool useGravity = true;

	public Vector3 direction { get; private set; }
	public bool isGrounded { get; private set; }
	public float groundHeight { get; private set; }
	public float groundDistance { get; private set; }

	private float mGravityModifier = 1f;
	private bool mUserMoved = false;

	private bool mTurning = false;
	private float mTurnTimer = 0f;
	private float mTurnStartScaleX;
	private float mTurnTargetScaleX;

	private void Start()
	{
		UpdateGround();
	}

	private void Update()
	{
		float dt = Time.deltaTime;

		if (mUserMoved)
		{
			// The user holds the sheep this frame: no velocity and no gravity.
			mUserMoved = false;
		}
		else
		{
			Vector3 dir = direction;
			if (useGravity && !isGrounded && speed > 0f)
			{
				dir.y -= GRAVITY * mGravityModifier * dt / speed;
			}
			direction = dir;

			if (direction != Vector3.zero)
			{
				transform.position += direction * speed * dt;
			}
		}

		UpdateGround();
		UpdateTurn(dt);
	}

	/// <summary>
	/// Reads the terrain below the sheep; a sheep below it is put onto the ground and loses its
	/// downward velocity.
	/// </summary>
	private void UpdateGround()
	{
		Vector3 position = transform.position;
		groundHeight = (GlobalGameObjects.WorldGenerator != null) ? GlobalGameObjects.WorldGenerator.GetGroundHeight(position) : 0f;

		if (position.y < groundHeight)
		{
			position.y = groundHeight;
			transform.position = position;
			if (direction.y < 0f)
			{
				direction = new Vector3(direction.x, 0f, direction.z);
			}
		}

		groundDistance = transform.position.y - groundHeight;
		isGrounded = groundDistance <= GROUNDED_DISTANCE && direction.y <= 0f;
	}

	/// <summary>
	/// Sets the horizontal velocity; a non-zero y is a vertical impulse that replaces the vertical
	/// velocity, while y = 0 leaves the fall (or rise) as gravity has made it.
	/// </summary>
	public void SetDirection(Vector3 newDirection)
	{
		Vector3 dir = direction;
		dir.x = newDirection.x;
		dir.z = newDirection.z;
		if (newDirection.y != 0f)
		{
			dir.y = newDirection.y;
			if (newDirection.y > 0f)
			{
				isGrounded = false;
			}
		}
		direction = dir;
	}

	public void StopMovement()
	{
		direction = Vector3.zero;
	}

	/// <summary>
	/// Drops the horizontal velocity; the vertical speed stays readable in direction.y (e.g. to
	/// bounce off with a part of the impact speed).
	/// </summary>
	public void ResetVelocity()
	{
		direction = new Vector3(0f, direction.y, 0f);
	}

	public void SetGravityModifier(float modifier)
	{
		mGravityModifier = modifier;
	}

	/// <summary>
	/// Moves the sheep by the user's drag; the velocity is dropped, so the sheep hangs at the
	/// finger until it is released.
	/// </summary>
	public void SetUserMovement(Vector3 delta)
	{
		direction = Vector3.zero;
		transform.position += delta;
		mUserMoved = true;
	}

	/// <summary>
	/// faceRight turns the sheep to +X (negative localScale.x), otherwise to -X.
	/// </summary>
	public void TurnAround(bool faceRight, bool instant)
	{
		Vector3 scale = transform.localScale;
		float target = faceRight ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		if (instant)
		{
			mTurning = false;
			scale.x = target;
			transform.localScale = scale;
			return;
		}

		if (Mathf.Approximately(scale.x, target) && !mTurning)
		{
			return;
		}

		mTurning = true;
		mTurnTimer = 0f;
		mTurnStartScaleX = scale.x;
		mTurnTargetScaleX = target;
	}

	public bool IsTurning()
	{
		return mTurning;
	}

	/// <summary>
	/// Ends a running turn at once, facing the turn's direction.
	/// </summary>
	public void StopTurn()
	{
		if (!mTurning)
		{
			return;
		}
		mTurning = false;
		Vector3 scale = transform.localScale;
		scale.x = mTurnTargetScaleX;
		transform.localScale = scale;
	}

	private void UpdateTurn(float dt)
	{
		if (!mTurning)
		{
			return;
		}

		mTurnTimer += dt;
		float t = Mathf.Clamp01(mTurnTimer / TURN_DURATION);
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Lerp(mTurnStartScaleX, mTurnTargetScaleX, t);
		// A scale of exactly zero would make the sprites vanish for a frame.
		if (Mathf.Abs(scale.x) < 0.01f)
		{
			scale.x = Mathf.Sign(mTurnTargetScaleX) * 0.01f;
		}
		transform.localScale = scale;
		if (t >= 1f)
		{
			mTurning = false;
		}
	}
}
