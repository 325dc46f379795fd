/*
 * A destination is picked at a uniformly random bearing, between 1 and 3 units away on the ground
 * plane. It is then clamped to the world bounds and handed to a newly added StateMove.
 */
using UnityEngine;

/// <summary>
/// The sheep strolls to a random spot near it, inside the pasture.
/// </summary>
public class PlanMoveRandomly : PlanSingleState
{
	private const float MIN_DISTANCE = 1f;
	private const float MAX_DISTANCE = 3f;

	public override void ExecutePlan()
	{
		Init();

		float angle = Random.value * Mathf.PI * 2f;
		float distance = Random.Range(MIN_DISTANCE, MAX_DISTANCE);
		Vector3 destination = transform.position + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance;

		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		if (constraints != null)
		{
			destination.x = Mathf.Clamp(destination.x, constraints.worldMin.x, constraints.worldMax.x);
			// WorldConstraints holds the ground rectangle as 2D vectors, so their y component
			// bounds world z. Clamping can leave the sheep less than MIN_DISTANCE from its start.
			destination.z = Mathf.Clamp(destination.z, constraints.worldMin.y, constraints.worldMax.y);
		}

		StateMove move = gameObject.AddComponent<StateMove>();
		move.target = destination;
		StartState(move);
	}
}
