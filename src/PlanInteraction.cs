using UnityEngine;

/// <summary>
/// Base of the plans two sheep carry out together (talking, making love). Their connector links
/// both plans: each sheep walks to its side of the meeting point and reports there
/// (connector.AdvancePlan); the connector then tells both, turn by turn, what to do (Wait, Act)
/// until it lets both finish. If one of them fails (e.g. the user picks it up), the connector
/// aborts both.
/// </summary>
public abstract class PlanInteraction : PlanSingleState
{
	private const float MEETING_DISTANCE = 0.6f;

	public bool interacting = false;
	public InteractionConnector connector;

	private bool mAborted = false;
	private bool mFinished = false;
	private bool mAdvanceWhenStateSucceeds = false;
	private float mActTimer = -1f;

	public override void ExecutePlan()
	{
		Init();
		if (connector == null)
		{
			// Interactions only run with a partner.
			FailPlan();
			return;
		}

		GameObject partner = connector.GetOtherPartner(this);
		Vector3 destination = connector.target;
		float side = (partner != null && partner.transform.position.x > transform.position.x) ? -1f : 1f;
		destination.x += side * MEETING_DISTANCE;
		destination.y = transform.position.y;

		StateMove move = gameObject.AddComponent<StateMove>();
		move.target = destination;
		mAdvanceWhenStateSucceeds = true;
		StartState(move);
	}

	/// <summary>
	/// Waits for the partner; the connector ends the wait with its next step.
	/// </summary>
	public void Wait()
	{
		if (mAborted || mFinished)
		{
			return;
		}
		FacePartner();
		mAdvanceWhenStateSucceeds = false;
		mActTimer = -1f;
		StateWaiting waiting = gameObject.AddComponent<StateWaiting>();
		StartState(waiting);
	}

	/// <summary>
	/// Plays the given state as this sheep's turn; when it succeeds, the connector goes on.
	/// </summary>
	public void Act(ISheepState state)
	{
		if (mAborted || mFinished)
		{
			Destroy(state);
			return;
		}
		FacePartner();
		mAdvanceWhenStateSucceeds = true;
		mActTimer = -1f;
		StartState(state);
	}

	/// <summary>
	/// Talks (head animation) for duration seconds as this sheep's turn.
	/// </summary>
	public void Talk(AnimationData headAnimation, float duration)
	{
		Wait();
		BaseAnimationController animationController = GetComponent<BaseAnimationController>();
		if (animationController != null)
		{
			animationController.PlayHeadAnimation(headAnimation);
		}
		mActTimer = duration;
	}

	/// <summary>
	/// The interaction is over for this sheep: the plan succeeds.
	/// </summary>
	public void Finish()
	{
		if (mAborted || mFinished)
		{
			return;
		}
		mFinished = true;
		interacting = false;
		SucceedPlan();
		mSheepStateMachine.EndState();
	}

	/// <summary>
	/// Ends the plan as failed (the connector aborts both partners this way).
	/// </summary>
	public void AbortPlan()
	{
		if (mAborted || mFinished)
		{
			return;
		}
		mAborted = true;
		interacting = false;
		FailPlan();
		if (mSheepStateMachine != null && this != null)
		{
			mSheepStateMachine.EndState();
		}
	}

	private void FacePartner()
	{
		GameObject partner = connector.GetOtherPartner(this);
		if (partner != null)
		{
			GetComponent<SheepMover>().TurnAround(partner.transform.position.x > transform.position.x, true);
		}
	}

	private void Update()
	{
		if (mActTimer < 0f || mAborted || mFinished)
		{
			return;
		}
		mActTimer -= Time.deltaTime;
		if (mActTimer < 0f)
		{
			connector.AdvancePlan(this);
		}
	}

	protected override void OnPlanStateSucceded()
	{
		if (mAdvanceWhenStateSucceeds && !mAborted && !mFinished)
		{
			mAdvanceWhenStateSucceeds = false;
			connector.AdvancePlan(this);
		}
	}

	protected override void OnPlanStateFailed()
	{
		if (mAborted || mFinished)
		{
			return;
		}
		// One partner failing ends the interaction for both.
		connector.OnFail();
	}

	public override void DestroyPlan()
	{
		bool wasRunning = !mAborted && !mFinished;
		mFinished = true;
		interacting = false;
		base.DestroyPlan();
		if (connector != null)
		{
			if (wasRunning)
			{
				// The partner cannot go on alone.
				connector.OnFail();
			}
			connector.DestroyConnector();
		}
	}
}
