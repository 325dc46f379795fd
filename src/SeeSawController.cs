using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Seesaw toy with a seat at each end. Sheep sit down on the free seats (AddRider) and stay on
/// them. A tap tips the board towards the other side: the seat that goes up throws its rider into
/// the air, which ends that sheep's ride (it falls back to the ground), and every throw wears the
/// seesaw a little. The toy can be used while a seat is free.
/// </summary>
public class SeeSawController : Toy, Highlightable
{
	public const float MAX_ANGLE = 20f;
	public const float TILT_DURATION = 0.3f;
	public const float THROW_FORCE = 4f;

	public float seatDistance = 1f;
	public float seatHeight = 0.5f;

	/// <summary>
	/// The board that tilts; the seesaw itself when not set.
	/// </summary>
	public Transform board;

	private GameObject mLeftRider;
	private GameObject mRightRider;
	private float mAngle;
	private IEnumerator mTiltAction;

	private void Awake()
	{
		ShowTutorialOnUnlock<TutorialSeesaw>();
	}

	public override bool CanBeUsed(Vector3 position)
	{
		return base.CanBeUsed(position) && (mLeftRider == null || mRightRider == null);
	}

	/// <summary>
	/// Seats a sheep on the free seat on its side (or the other one). Returns false when both are
	/// taken or the seesaw cannot be used.
	/// </summary>
	public bool AddRider(GameObject sheep)
	{
		if (sheep == null || !CanBeUsed(sheep.transform.position) || IsRider(sheep))
		{
			return false;
		}
		bool left = sheep.transform.position.x < transform.position.x;
		if (left ? mLeftRider != null : mRightRider != null)
		{
			left = !left;
		}
		if (left)
		{
			mLeftRider = sheep;
		}
		else
		{
			mRightRider = sheep;
		}
		UpdateRiders();
		return true;
	}

	public void RemoveRider(GameObject sheep)
	{
		if (sheep == null)
		{
			return;
		}
		if (mLeftRider == sheep)
		{
			mLeftRider = null;
		}
		if (mRightRider == sheep)
		{
			mRightRider = null;
		}
	}

	public bool IsRider(GameObject sheep)
	{
		return sheep != null && (mLeftRider == sheep || mRightRider == sheep);
	}

	/// <summary>
	/// A carried sheep is offered the seesaw (ObjectHighlightHandler) while a seat is free.
	/// </summary>
	public int GetHighlightMask()
	{
		return CanBeUsed(transform.position) ? HighlightProperties.HIGHLIGHT_TOYS : 0;
	}

	/// <summary>
	/// Tips the board to the side that is up now (left first from level); the rider on the side
	/// that rises is thrown off.
	/// </summary>
	public void OnTapped(Vector3 screenPosition, bool showHitFeedback)
	{
		if (!isActiveAndEnabled || (mDecayHandler != null && mDecayHandler.isDecayed))
		{
			return;
		}
		// A positive angle has the left end down.
		float target = mAngle > 0f ? -MAX_ANGLE : MAX_ANGLE;
		GameObject thrown = target > 0f ? mRightRider : mLeftRider;

		if (mTiltAction != null)
		{
			StopCoroutine(mTiltAction);
		}
		mTiltAction = Tilt(target);
		StartCoroutine(mTiltAction);

		if (thrown != null)
		{
			RemoveRider(thrown);
			Throw(thrown, target > 0f ? 1f : -1f);
			TutorialSystem.GetInstance().FinishTutorial<TutorialSeesaw>(0, true, thrown.transform.position + Checkmark.OFFSET_SHEEP);
			if (mDecayHandler != null)
			{
				mDecayHandler.OnObjectUse();
			}
		}
	}

	private void Throw(GameObject sheep, float direction)
	{
		SheepStateMachine stateMachine = sheep.GetComponent<SheepStateMachine>();
		if (stateMachine == null)
		{
			return;
		}
		StateFalling falling = sheep.AddComponent<StateFalling>();
		falling.force = new Vector3(direction * 0.5f, THROW_FORCE, 0f);
		falling.guessIntentionWhenLanded = true;
		stateMachine.ForceState(falling);
	}

	private IEnumerator Tilt(float targetAngle)
	{
		float start = mAngle;
		float timer = 0f;
		while (timer < TILT_DURATION)
		{
			timer += Time.deltaTime;
			mAngle = Mathf.Lerp(start, targetAngle, Mathf.Clamp01(timer / TILT_DURATION));
			ApplyAngle();
			yield return null;
		}
		mAngle = targetAngle;
		ApplyAngle();
		mTiltAction = null;
	}

	private void ApplyAngle()
	{
		Transform target = board != null ? board : transform;
		target.localRotation = Quaternion.Euler(0f, 0f, mAngle);
		UpdateRiders();
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		// Riders that went away (pooled, dead) free their seats.
		if (mLeftRider != null && !mLeftRider.activeInHierarchy) mLeftRider = null;
		if (mRightRider != null && !mRightRider.activeInHierarchy) mRightRider = null;
		UpdateRiders();
	}

	/// <summary>
	/// Keeps the riders on the ends of the board.
	/// </summary>
	private void UpdateRiders()
	{
		float rad = mAngle * Mathf.Deg2Rad;
		Vector3 center = transform.position + Vector3.up * seatHeight;
		Vector3 offset = new Vector3(Mathf.Cos(rad) * seatDistance, Mathf.Sin(rad) * seatDistance, 0f);
		if (mLeftRider != null)
		{
			mLeftRider.transform.position = center - offset;
		}
		if (mRightRider != null)
		{
			mRightRider.transform.position = center + offset;
		}
	}
}
