using UnityEngine;

/// <summary>
/// The sheep goes to its item and does with it what the item suggests (PlanTarget's default
/// action: eat, drink, investigate, play ...). Started when the user drops a sheep near an item;
/// the need plans find their item first (FindTarget).
/// </summary>
public class PlanGuessIntention : PlanSingleState
{
	private bool mWalking = false;

	public override void ExecutePlan()
	{
		Init();
		if (targetedItem != null && targetedItem.targetObject != null)
		{
			target = targetedItem.targetObject;
		}
		else
		{
			target = FindTarget();
			if (target != null)
			{
				targetedItem = new TargetedItem<Item>(target);
			}
		}

		if (target == null)
		{
			FailPlan();
			return;
		}

		if (stateType == null)
		{
			stateType = GetAction(target);
		}

		Vector3 position = GetWalkTarget(target);
		if (position == Vector3.zero)
		{
			// Both sides of the item are blocked.
			FailPlan();
			return;
		}

		StateMove move = gameObject.AddComponent<StateMove>();
		move.target = position;
		mWalking = true;
		StartState(move);
	}

	/// <summary>
	/// The item to go for when the plan was started without one.
	/// </summary>
	protected virtual Item FindTarget()
	{
		return null;
	}

	protected virtual System.Type GetAction(Item item)
	{
		BaseAnimationController animationController = GetComponent<BaseAnimationController>();
		bool isBaby = animationController != null && animationController.isBaby;
		return item.GetDefaultAction(isBaby);
	}

	private Vector3 GetWalkTarget(Item item)
	{
		Toy toy = item as Toy;
		if (toy != null)
		{
			return toy.GetPositionToPlay(transform.position);
		}
		return GetTargetPosition(item);
	}

	protected override void OnPlanStateSucceded()
	{
		if (mWalking)
		{
			mWalking = false;
			if (target == null)
			{
				// The item went away while the sheep walked.
				FailPlan();
				return;
			}
			StartPlanState();
			return;
		}
		base.OnPlanStateSucceded();
	}
}
