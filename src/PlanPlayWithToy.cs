using UnityEngine;

/// <summary>
/// A bored sheep looks for the nearest toy it can use within its search radius, walks to it and
/// plays with it (the toy's UseAction).
/// </summary>
public class PlanPlayWithToy : PlanGuessIntention
{
	protected override Item FindTarget()
	{
		TargetedItem<Toy>[] toys = Item.Find<Toy>(mPlanController.searchRadius, transform.position, mPlanController, ~0);
		Toy closest = null;
		float closestDistanceSqr = float.MaxValue;
		for (int i = 0; i < toys.Length; i++)
		{
			Toy toy = toys[i].targetObject;
			float distanceSqr = (toy.transform.position - transform.position).sqrMagnitude;
			if (toy.CanBeUsed(toy.transform.position) && distanceSqr < closestDistanceSqr)
			{
				closest = toy;
				closestDistanceSqr = distanceSqr;
			}
		}
		return closest;
	}

	protected override System.Type GetAction(Item item)
	{
		return ((Toy)item).UseAction;
	}
}
