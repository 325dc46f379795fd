using UnityEngine;

/// <summary>
/// A thirsty sheep looks for the nearest water within its search radius, walks to it and drinks.
/// </summary>
public class PlanDrinkWater : PlanGuessIntention
{
	protected override Item FindTarget()
	{
		TargetedItem<Consumable>[] water = Consumable.FindWater(mPlanController.searchRadius, transform.position, mPlanController);
		return (water != null && water.Length > 0) ? water[0].targetObject : null;
	}

	protected override System.Type GetAction(Item item)
	{
		if (item.poolType == ObjectPool.ObjectType.kDefaultWaterBucket)
		{
			return typeof(StateDrinkFromWaterbucket);
		}
		return typeof(StateDrinking);
	}
}
