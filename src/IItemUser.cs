using UnityEngine;

/// <summary>
/// Something that looks for items and walks to them (a sheep's PlanController).
/// </summary>
public interface IItemUser
{
	Vector3 GetPosition();
	Vector3 GetOffset(Item item);
	Vector3 GetSize();
}
