using UnityEngine;

/// <summary>
/// A curious sheep walks to a random item within its search radius and sniffs at it.
/// </summary>
public class PlanInvestigateObject : PlanGuessIntention
{
	protected override Item FindTarget()
	{
		TargetedItem<Item>[] items = Item.Find<Item>(mPlanController.searchRadius, transform.position, mPlanController, ~0);
		if (items == null || items.Length == 0)
		{
			return null;
		}
		return items[Random.Range(0, items.Length)].targetObject;
	}

	protected override System.Type GetAction(Item item)
	{
		return typeof(StateInvestigateObject);
	}
}
