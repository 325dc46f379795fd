using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A thing in the world that sheep can go for: consumables, toys and props. poolType is the
/// object pool type the object was made from (set on the prefab), so the pool can take it back
/// and count the objects of that kind.
/// </summary>
public class Item : PlanTarget
{
	public ObjectPool.ObjectType poolType;

	private const int ALL_LAYERS = ~0;

	/// <summary>
	/// All active items of type T whose colliders lie within radius of point on the given layers.
	/// A collider counts for the item on its own object or, when it carries an ItemCollider, for
	/// the item that one points to. Each item appears once; the searching user's own object is
	/// left out.
	/// </summary>
	public static TargetedItem<T>[] Find<T>(float radius, Vector3 point, IItemUser itemUser, int layerMask) where T : Item
	{
		Collider[] colliders = Physics.OverlapSphere(point, radius, layerMask);
		Component userComponent = itemUser as Component;

		List<T> found = new List<T>();
		List<TargetedItem<T>> result = new List<TargetedItem<T>>();
		for (int i = 0; i < colliders.Length; i++)
		{
			T item = GetItemOfCollider<T>(colliders[i]);
			if (item == null || !item.enabled || !item.gameObject.activeInHierarchy || found.Contains(item))
			{
				continue;
			}
			if (userComponent != null && item.gameObject == userComponent.gameObject)
			{
				continue;
			}

			found.Add(item);
			result.Add(new TargetedItem<T>(item));
		}
		return result.ToArray();
	}

	/// <summary>
	/// The item of type T within radius of point (any layer) that is nearest to point, or null.
	/// </summary>
	public static TargetedItem<T> FindClosest<T>(float radius, Vector3 point, IItemUser itemUser) where T : Item
	{
		TargetedItem<T>[] items = Find<T>(radius, point, itemUser, ALL_LAYERS);

		TargetedItem<T> closest = null;
		float closestDistanceSqr = float.MaxValue;
		for (int i = 0; i < items.Length; i++)
		{
			float distanceSqr = (items[i].targetObject.transform.position - point).sqrMagnitude;
			if (distanceSqr < closestDistanceSqr)
			{
				closestDistanceSqr = distanceSqr;
				closest = items[i];
			}
		}
		return closest;
	}

	private static T GetItemOfCollider<T>(Collider collider) where T : Item
	{
		if (collider == null)
		{
			return null;
		}

		T item = collider.GetComponent<T>();
		if (item == null)
		{
			ItemCollider itemCollider = collider.GetComponent<ItemCollider>();
			if (itemCollider != null && itemCollider.item != null)
			{
				item = itemCollider.item as T;
			}
		}
		return item;
	}
}
