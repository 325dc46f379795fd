using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area, given by the collider on the same object, that tints and warms (or cools) what is in
/// it. Every frame while enabled it looks for the colliders within its bounds: each sheep in it
/// gains heat per second, each ColorizableObject in it gets this zone's tint (a light or a shadow,
/// by subclass). Objects that leave the zone, or all of them when the zone is disabled, get the
/// tint taken back. A zone with forceDefault set tints nothing; other tints (e.g. a resurrection
/// beam's own light) leave such an object alone too.
/// </summary>
[AddComponentMenu("")]
public abstract class ColorZone : MonoBehaviour
{
	/// <summary>
	/// Heat per second given to a sheep in the zone; negative values cool.
	/// </summary>
	public float heat;

	public bool forceDefault;

	protected bool mZoneEnabled = true;

	private Collider mCollider;
	private HashSet<ColorizableObject> mTinted = new HashSet<ColorizableObject>();
	private HashSet<ColorizableObject> mFound = new HashSet<ColorizableObject>();
	private HashSet<FlockSheep> mWarmed = new HashSet<FlockSheep>();

	/// <summary>
	/// The tint this zone casts on a ColorizableObject in it.
	/// </summary>
	protected abstract void ApplyTint(ColorizableObject colorizable);

	/// <summary>
	/// Takes this zone's tint back from a ColorizableObject.
	/// </summary>
	protected abstract void RemoveTint(ColorizableObject colorizable);

	public virtual void SetEnabled(bool zoneEnabled)
	{
		mZoneEnabled = zoneEnabled;
		if (!zoneEnabled)
		{
			ReleaseAll();
		}
	}

	public bool IsZoneEnabled()
	{
		return mZoneEnabled && enabled;
	}

	protected virtual void Update()
	{
		if (!mZoneEnabled)
		{
			return;
		}
		if (mCollider == null)
		{
			mCollider = GetComponent<Collider>();
			if (mCollider == null)
			{
				return;
			}
		}

		Bounds bounds = mCollider.bounds;
		float radius = Mathf.Max(bounds.extents.x, bounds.extents.z);
		Collider[] hits = Physics.OverlapSphere(bounds.center, radius);

		mFound.Clear();
		mWarmed.Clear();
		for (int i = 0; i < hits.Length; i++)
		{
			Collider hit = hits[i];
			if (hit == null || hit == mCollider)
			{
				continue;
			}
			Vector3 p = hit.bounds.center;
			// Only the ground footprint counts: the zone is a column over its area.
			if (p.x < bounds.min.x || p.x > bounds.max.x || p.z < bounds.min.z || p.z > bounds.max.z)
			{
				continue;
			}

			FlockSheep sheep = hit.GetComponentInParent<FlockSheep>();
			if (sheep != null && heat != 0f && mWarmed.Add(sheep))
			{
				sheep.heat.value += heat * Time.deltaTime;
			}

			ColorizableObject colorizable = hit.GetComponentInParent<ColorizableObject>();
			if (colorizable != null && !forceDefault && mFound.Add(colorizable))
			{
				ApplyTint(colorizable);
				mTinted.Add(colorizable);
				colorizable.UpdateColor();
			}
		}

		// Objects tinted before but no longer in the zone.
		if (mTinted.Count > mFound.Count)
		{
			List<ColorizableObject> left = new List<ColorizableObject>();
			foreach (ColorizableObject colorizable in mTinted)
			{
				if (!mFound.Contains(colorizable))
				{
					left.Add(colorizable);
				}
			}
			for (int i = 0; i < left.Count; i++)
			{
				mTinted.Remove(left[i]);
				if (left[i] != null)
				{
					RemoveTint(left[i]);
					left[i].UpdateColor();
				}
			}
		}
	}

	protected virtual void OnDisable()
	{
		ReleaseAll();
	}

	private void ReleaseAll()
	{
		foreach (ColorizableObject colorizable in mTinted)
		{
			if (colorizable != null)
			{
				RemoveTint(colorizable);
				colorizable.UpdateColor();
			}
		}
		mTinted.Clear();
	}
}
