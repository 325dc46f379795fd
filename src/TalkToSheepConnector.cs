using UnityEngine;

/// <summary>
/// The talk of two sheep: the first to arrive waits for the other; then they talk in turns, one
/// talking while the other listens, TURNS times. Talking cheers both up.
/// </summary>
public class TalkToSheepConnector : InteractionConnector
{
	private const int TURNS = 4;
	private const float TALK_DURATION = 1.5f;
	private const float MOOD_GAIN = 5f;

	private int mArrived = 0;
	private int mTurns = 0;

	public TalkToSheepConnector()
	{
		NextTask = OnNextTask;
	}

	private void OnNextTask(PlanInteraction sender)
	{
		PlanInteraction other = (sender == mPlanA) ? mPlanB : mPlanA;

		if (mArrived < 2)
		{
			mArrived++;
			if (mArrived == 1)
			{
				sender.Wait();
				return;
			}

			mPlanA.interacting = true;
			mPlanB.interacting = true;
			TalkTurn(sender, other);
			return;
		}

		// The sender's turn is over.
		mTurns++;
		if (mTurns >= TURNS)
		{
			Cheer(sender);
			Cheer(other);
			sender.Finish();
			other.Finish();
			return;
		}
		TalkTurn(other, sender);
	}

	private void TalkTurn(PlanInteraction speaker, PlanInteraction listener)
	{
		listener.Wait();
		speaker.Talk(Animations.HeadTalk, TALK_DURATION);
	}

	private void Cheer(PlanInteraction plan)
	{
		FlockSheep sheep = plan.GetComponent<FlockSheep>();
		if (sheep != null)
		{
			sheep.mood += MOOD_GAIN;
		}
		SheepNeedHandler needHandler = plan.GetComponent<SheepNeedHandler>();
		if (needHandler != null)
		{
			needHandler.OnNeedSolved(SheepNeedSolution.Solution.kTalk);
		}
	}
}
