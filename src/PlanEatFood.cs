using UnityEngine;

/// <summary>
/// A hungry sheep looks for the nearest food within its search radius, walks to it and eats.
/// </summary>
public class PlanEatFood : PlanGuessIntention
{
	protected override Item FindTarget()
	{
		TargetedItem<Consumable>[] food = Consumable.FindFood(mPlanController.searchRadius, transform.position, mPlanController);
		return (food != null && food.Length > 0) ? food[0].targetObject : null;
	}

	protected override System.Type GetAction(Item item)
	{
		return typeof(StateEating);
	}
}
