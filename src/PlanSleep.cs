using UnityEngine;

/// <summary>
/// A tired sheep lies down where it is and sleeps until it is rested.
/// </summary>
public class PlanSleep : PlanSingleState
{
	public override void ExecutePlan()
	{
		stateType = typeof(StateSleeping);
		base.ExecutePlan();
	}
}
