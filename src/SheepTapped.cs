/*
 * Turns a finished tap on a grounded sheep into a delayed turn-around, then a random short move
 * once the turn succeeds. The component registers with its sibling ActivateOnTap in Start and
 * unregisters in OnDestroy. A successful tap starts a 0.25 second coroutine. A new tap, mouse
 * press, touch or gamepad A press arriving before it fires cancels it. When it fires it forces
 * StateTurnAround, reports the turn challenges and finishes the turn tutorial.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SheepMover))]
[RequireComponent(typeof(ActivateOnTap))]
public class SheepTapped : IInputModule, IActivatableOnTap
{
	private SheepStateMachine mStateMachine;
	private SheepMover mMover;
	private SheepPartHead mHead;
	/// <summary>
	/// Non-null only while a delayed turn is waiting; every input-begin handler below stops and
	/// clears it.
	/// </summary>
	private IEnumerator mDelayCoroutine;

	protected override void Start()
	{
		base.Start();
		mStateMachine = GetComponent<SheepStateMachine>();
		mMover = GetComponent<SheepMover>();
		ActivateOnTap activate = GetComponent<ActivateOnTap>();
		if (activate != null)
		{
			activate.RegisterActivatable(this);
		}
		// May be null; StartTurnStateWithDelay then falls back to the root position.
		mHead = GetComponentInChildren<SheepPartHead>();
	}

	private void OnDestroy()
	{
		ActivateOnTap activate = GetComponent<ActivateOnTap>();
		if (activate != null)
		{
			activate.UnregisterActivatable(this);
		}
	}

	private bool OnSheepTapped(Vector3 screenPosition)
	{
		// The sheep counts as grounded when the mover's ground distance is under 0.01.
		bool groundDistance = mMover.groundDistance < 0.01f;
		// A roll is replaced by the look state on any tap, even when no turn follows.
		if(mStateMachine.GetCurrentState() as StateUserInputRoll != null)
		{
			mStateMachine.ForceState(base.gameObject.AddComponent<StateUserInputLook>());
		}

		// Returns true only when a turn was scheduled, which is the value OnTapSuccess reports.
		if(groundDistance && !IsBlockedByState())
		{
			mDelayCoroutine = StartTurnStateWithDelay(0.25f);
			StartCoroutine(mDelayCoroutine);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only exact type matches block, so subclasses of these two states do not.
	/// </summary>
	private bool IsBlockedByState()
	{
		ISheepState state = mStateMachine.GetCurrentState();
		return state != null && (
		    state.GetType() == typeof(StateTutorialTalk) ||
		    state.GetType() == typeof(StateFlashed)
		);
	}

	private IEnumerator StartTurnStateWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);

		// The state is checked again because it may have changed during the delay.
		if (!IsBlockedByState())
		{
			var state = gameObject.AddComponent<StateTurnAround>();
			// The move is queued only if the turn state reports success.
			state.OnStateSucceded += MoveSheep;
			mStateMachine.ForceState(state);

			// The head position, when present, places the challenge and tutorial feedback.
			Vector3 position = mHead != null ? mHead.transform.position : transform.position;

            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeTurnSheep>(1, true, ItemEnum.PlaceHolder, position);

            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeTurnSheepSingle>(1, true, ItemEnum.PlaceHolder, position);

			TutorialSystem.GetInstance().FinishTutorial<TutorialTurnSheep>(0, true, position);
		}

		mDelayCoroutine = null;
	}

	/// <summary>
	/// Facing is the negated sign of scale.x. The target is 0 to 2 units ahead in x and -1 to 1 in
	/// z. For example, scale.x -1 with random values 0.5 and 0.25 gives an offset of (1, 0, -0.5).
	/// </summary>
	private void MoveSheep()
	{
		var state = gameObject.AddComponent<StateMove>();
		float maxValue = 2.0f;
		float sheepFacingDirection = -Mathf.Sign(base.transform.localScale.x);
		state.target = base.gameObject.transform.position + new Vector3(sheepFacingDirection * Random.value * maxValue, 0, Random.value * maxValue - maxValue * 0.5f);
		mStateMachine.ForceState(state);
	}

	/// <summary>
	/// Cancels any pending turn and returns false, so the tap is not claimed at its start.
	/// </summary>
	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}

		return false;
	}

	/// <summary>
	/// A clean-up call skips the tap logic and returns false.
	/// </summary>
	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		bool find = false;
		if(!justCleanUp)
		{
			// activate sheep
			find = OnSheepTapped(screenPosition);
		}

		return find;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}

	// IInput
	public override bool MouseBegin(int mouseBtn)
	{
		if (mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}

		return false;
	}

	public override bool TouchBegin(int fingerId)
	{
		if (mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}

		return false;
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		// Only a fresh A press cancels the pending turn; other gamepad input leaves it running.
		if (gamePad.GetButtonDown(GamePadButton.kButtonA) && mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}

		return false;
	}
}
