/*
 * Makes a pooled object hop out from where it appears. OnActivated starts ThrowAway, which blocks
 * collection and sleeps physics, then picks a random landing spot only in the Game state. It
 * animates a 0.5-second arc there, restores collection and physics, and disables the component.
 * SetDeltas replaces the random ranges.
 */
using UnityEngine;
using System.Collections;

public class JumpOutOfEmitter : MonoBehaviour, IPoolable {
	
	ShadowMeshGenerator mShadow;
	
	/// <summary>
	/// x is the sideways range, y is the arc height, and z is the distance, which is applied
	/// backward because it is negated later.
	/// </summary>
	Vector3 mMinDelta = new Vector3(-1f, 0.5f, 0.5f);
	Vector3 mMaxDelta = new Vector3(1f, 1f, 1f);
	
	// Use this for initialization
	void Start () {
		mShadow = GetComponent<ShadowMeshGenerator>();
	}
	
	IEnumerator ThrowAway() {
		// This first yield delays the throw until the end of the activation frame.
		yield return new WaitForEndOfFrame();

		WorldGenerator wg = GlobalGameObjects.WorldGenerator;

		ResourceInputHandler rih = GetComponent<ResourceInputHandler>();
		if (rih != null) {
			rih.DoNotCollect = true;
		}

		PhysicObject po = GetComponent<PhysicObject>();
		if (po != null) {
			po.Sleep();
		}

		Vector3 startPosition = transform.position;
		Vector3 endPosition = startPosition;
		// Outside the Game state, endPosition stays at the start, so the object only bobs up and
		// down in place.
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game) {
			endPosition.x += mMinDelta.x + (mMaxDelta.x - mMinDelta.x) * Random.value;
			// Example: a z range of 0.5 to 1 with a Random.value of 0.5 gives 0.75, which moves
			// the spot by -0.75.
			endPosition.z += (mMinDelta.z + (mMaxDelta.z - mMinDelta.z) * Random.value) * -1f;
			endPosition = GlobalGameObjects.WorldConstraints.ClampToBounds(endPosition);

			RaycastHit hit;
			// A ray from 10 units above, reaching 20 units down, finds collision geometry;
			// otherwise the terrain height from the world generator is used.
			if (Physics.Raycast(endPosition + Vector3.up * 10f, Vector3.down, out hit, 20f, LayerMask.GetMask(new string[] {"CollisionObject3D"}))) {
				endPosition.y = hit.point.y;
			} else {
				endPosition.y = wg.GetGroundHeight(endPosition);
			}
		}

		float deltaY = mMinDelta.y + (mMaxDelta.y - mMinDelta.y) * Random.value;
		float timer = 0f;
		float duration = 0.5f;
		// The arc stops early if the resource is collected mid-flight.
		while (timer < duration && (rih == null || !rih.isCollected)) {
			yield return new WaitForEndOfFrame();
			
			float factor = timer / duration;
			Vector3 newPosition = Vector3.Lerp(startPosition, endPosition, factor);
			// The sine lifts the object by the full deltaY at the midpoint and by zero at both
			// ends.
			newPosition.y += deltaY * Mathf.Sin(factor * Mathf.PI);
			transform.position = newPosition;
			timer += Time.deltaTime;
			if (mShadow != null) {
				mShadow.SetDirty();
			}
		}
		// Snapping to endPosition covers both the timer overshoot and an early exit.
		transform.position = endPosition;
		enabled = false;
		if (rih != null) {
			rih.DoNotCollect = false;
		}
		if (po != null) {
			po.WakeUp();
		}
	}

	public void SetDeltas(Vector3 minDelta, Vector3 maxDelta) {
		mMinDelta = minDelta;
		mMaxDelta = maxDelta;
	}

	#region IPoolable implementation

	public void OnActivated ()
	{
		StartCoroutine(ThrowAway());
	}
	
	public void OnDeactivated ()
	{}

	public void OnCreated() {}

	public int GetPoolPriority() {
		return 1;
	}

	#endregion
}
