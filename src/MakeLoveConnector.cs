using UnityEngine;

/// <summary>
/// Two sheep in love: the first to arrive waits for the other; then they flirt in turns
/// (StateFlirting). Afterwards their love is fulfilled and, if the flock has room, a lamb is born
/// from a cloud above them, coloured like one of its parents.
/// </summary>
public class MakeLoveConnector : InteractionConnector
{
	private const int FLIRT_TURNS = 2;
	private const float BIRTH_HEIGHT = 3f;

	private int mArrived = 0;
	private int mTurns = 0;

	public MakeLoveConnector()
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
			FlirtTurn(sender, other);
			return;
		}

		// The sender has flirted.
		mTurns++;
		if (mTurns >= FLIRT_TURNS)
		{
			// The lamb's colour and place are taken while both plans still exist; the lamb comes
			// after both have finished, so nothing in its birth can hold them up.
			SheepColor lambColor = ChooseLambColor();
			Vector3 birthPosition = target + Vector3.up * BIRTH_HEIGHT;
			FulfillLove(sender);
			FulfillLove(other);
			sender.Finish();
			other.Finish();
			CreateLamb(lambColor, birthPosition);
			return;
		}
		FlirtTurn(other, sender);
	}

	private void FlirtTurn(PlanInteraction flirting, PlanInteraction listening)
	{
		listening.Wait();
		flirting.Act(flirting.gameObject.AddComponent<StateFlirting>());
	}

	private void FulfillLove(PlanInteraction plan)
	{
		FlockSheep sheep = plan.GetComponent<FlockSheep>();
		if (sheep != null)
		{
			sheep.love.value = SheepValue.LIMIT_MAX;
		}
	}

	private SheepColor ChooseLambColor()
	{
		SheepColor colorA = mPlanA.GetComponent<BaseAnimationController>().GetWoolColorType();
		SheepColor colorB = mPlanB.GetComponent<BaseAnimationController>().GetWoolColorType();
		return (colorA == colorB || Random.value < 0.5f) ? colorA : colorB;
	}

	private void CreateLamb(SheepColor lambColor, Vector3 position)
	{
		if (!GlobalGameObjects.FlockManager.IsNewSheepAllowed())
		{
			return;
		}

		GameObject birth = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepBabyBirth, 0, false, true, position, null);
		if (birth == null)
		{
			return;
		}

		SheepBirth sheepBirth = birth.GetComponent<SheepBirth>();
		if (sheepBirth != null)
		{
			sheepBirth.SetSheepColor(lambColor);
			sheepBirth.StartAnimation();
		}
	}
}
