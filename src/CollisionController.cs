using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the colliders that touch the sheep every frame and reports them through
/// SheepEventController.OnCollisionUpdate (kEnter on the first frame of a contact, kUpdate while it
/// lasts, kExit once). While the sheep is thrown or rolls the increased collider is used: the
/// sheep's bounds grown by increaseFactor, so fast sheep do not pass through others. Only colliders
/// on the layers a sheep collides with (CollideWithSheep, CollisionObject3D) count.
/// </summary>
[RequireComponent(typeof(SheepEventController))]
public class CollisionController : MonoBehaviour
{
	public float increaseFactor = 1.5f;

	private SheepEventController mEventController;
	private bool mIncreased = false;
	private Dictionary<GameObject, Bounds> mContacts = new Dictionary<GameObject, Bounds>();
	private List<CollisionInformation> mCollisions = new List<CollisionInformation>();

	private void Awake()
	{
		mEventController = GetComponent<SheepEventController>();
	}

	public void ActivateIncreasedCollider()
	{
		mIncreased = true;
	}

	public void DeactivateIncreasedCollider()
	{
		mIncreased = false;
	}

	public bool IsIncreased()
	{
		return mIncreased;
	}

	private void OnDisable()
	{
		mContacts.Clear();
	}

	private void Update()
	{
		Bounds own;
		if (!GetOwnBounds(out own))
		{
			return;
		}
		if (mIncreased)
		{
			own.size = own.size * increaseFactor;
		}

		mCollisions.Clear();
		Dictionary<GameObject, Bounds> touching = new Dictionary<GameObject, Bounds>();
		// Only the layers a sheep collides with: obstacles and other sheep, not the terrain.
		Collider[] colliders = Physics.OverlapSphere(own.center, own.extents.magnitude, LayerMask.GetMask("CollideWithSheep", "CollisionObject3D"));
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider other = colliders[i];
			if (other == null || !other.enabled || other.transform.IsChildOf(transform) || transform.IsChildOf(other.transform))
			{
				continue;
			}

			Bounds bounds = other.bounds;
			if (!Overlaps(bounds, own) || touching.ContainsKey(other.gameObject))
			{
				continue;
			}

			touching.Add(other.gameObject, bounds);
			CollisionInformation.CollisionState state = mContacts.ContainsKey(other.gameObject) ? CollisionInformation.CollisionState.kUpdate : CollisionInformation.CollisionState.kEnter;
			mCollisions.Add(new CollisionInformation(other.gameObject, bounds, state));
		}

		foreach (KeyValuePair<GameObject, Bounds> contact in mContacts)
		{
			if (contact.Key != null && !touching.ContainsKey(contact.Key))
			{
				mCollisions.Add(new CollisionInformation(contact.Key, contact.Value, CollisionInformation.CollisionState.kExit));
			}
		}

		mContacts = touching;
		mEventController.ThrowCollisionUpdate(mCollisions);
	}

	private static bool Overlaps(Bounds a, Bounds b)
	{
		return a.min.x <= b.max.x && a.max.x >= b.min.x &&
			a.min.y <= b.max.y && a.max.y >= b.min.y &&
			a.min.z <= b.max.z && a.max.z >= b.min.z;
	}

	private bool GetOwnBounds(out Bounds bounds)
	{
		bounds = new Bounds();
		bool found = false;
		Collider[] own = GetComponentsInChildren<Collider>();
		for (int i = 0; i < own.Length; i++)
		{
			if (!own[i].enabled)
			{
				continue;
			}
			if (!found)
			{
				bounds = own[i].bounds;
				found = true;
			}
			else
			{
				bounds.Encapsulate(own[i].bounds);
			}
		}
		return found;
	}
}
