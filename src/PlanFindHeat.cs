using UnityEngine;

/// <summary>
/// A cold sheep looks for the nearest warm place (a zone that gives heat, e.g. around a camp
/// fire) within its search radius, walks into it and stays there until it is warm again.
/// </summary>
public class PlanFindHeat : PlanSingleState
{
	private const float WARM_ENOUGH = 0f;
	private const float MAX_WARMING_TIME = 30f;

	private FlockSheep mSheep;
	private ColorZone mZone;
	private StateWaiting mWarming;
	private float mWarmingTime;

	public override void ExecutePlan()
	{
		Init();
		mSheep = GetComponent<FlockSheep>();
		mZone = FindHeatZone();
		if (mZone == null)
		{
			FailPlan();
			return;
		}

		Collider zoneCollider = mZone.GetComponent<Collider>();
		Vector3 destination = (zoneCollider != null) ? zoneCollider.bounds.center : mZone.transform.position;
		destination.y = transform.position.y;

		StateMove move = gameObject.AddComponent<StateMove>();
		move.target = destination;
		StartState(move);
	}

	private ColorZone FindHeatZone()
	{
		ColorZone[] zones = FindObjectsOfType<ColorZone>();
		ColorZone closest = null;
		float radius = mPlanController.searchRadius;
		float closestDistanceSqr = radius * radius;
		for (int i = 0; i < zones.Length; i++)
		{
			if (zones[i].heat <= 0f || !zones[i].IsZoneEnabled())
			{
				continue;
			}
			Vector3 way = zones[i].transform.position - transform.position;
			way.y = 0f;
			if (way.sqrMagnitude < closestDistanceSqr)
			{
				closest = zones[i];
				closestDistanceSqr = way.sqrMagnitude;
			}
		}
		return closest;
	}

	protected override void OnPlanStateSucceded()
	{
		if (mWarming == null)
		{
			// Arrived: stay in the warmth.
			mWarming = gameObject.AddComponent<StateWaiting>();
			mWarmingTime = 0f;
			StartState(mWarming);
			return;
		}
		base.OnPlanStateSucceded();
	}

	private void Update()
	{
		if (mWarming == null || mSheep == null)
		{
			return;
		}

		mWarmingTime += Time.deltaTime;
		if (mSheep.heat.value >= WARM_ENOUGH || mWarmingTime >= MAX_WARMING_TIME || mZone == null || !mZone.IsZoneEnabled())
		{
			StateWaiting warming = mWarming;
			if (mSheep.heat.value < WARM_ENOUGH)
			{
				// The warmth went away or did not help in time.
				FailPlan();
				mSheepStateMachine.EndState();
				return;
			}
			warming.SetSuccessful();
		}
	}
}
