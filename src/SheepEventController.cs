using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event hub of a sheep: states and input handlers throw events by name, other components listen
/// to the delegates of the same name. CollisionController reports contacts through
/// OnCollisionUpdate.
/// </summary>
public class SheepEventController : MonoBehaviour
{
	public delegate void SheepEvent();
	public delegate void CollisionUpdate(List<CollisionInformation> collisions);

	public SheepEvent OnSheepFlashed;
	public SheepEvent OnSheepFalling;
	public SheepEvent OnSheepRolling;
	public SheepEvent OnSheepTapped;
	public SheepEvent OnSheepInputUpdate;

	public CollisionUpdate OnCollisionUpdate;

	/// <summary>
	/// Fires the delegate named eventName; an unknown name is logged and ignored.
	/// </summary>
	public void Throw(string eventName)
	{
		SheepEvent sheepEvent = null;
		switch (eventName)
		{
			case "OnSheepFlashed": sheepEvent = OnSheepFlashed; break;
			case "OnSheepFalling": sheepEvent = OnSheepFalling; break;
			case "OnSheepRolling": sheepEvent = OnSheepRolling; break;
			case "OnSheepTapped": sheepEvent = OnSheepTapped; break;
			case "OnSheepInputUpdate": sheepEvent = OnSheepInputUpdate; break;
			default:
				Debug.LogWarning("SheepEventController: unknown event " + eventName);
				return;
		}

		if (sheepEvent != null)
		{
			sheepEvent();
		}
	}

	public void ThrowCollisionUpdate(List<CollisionInformation> collisions)
	{
		if (OnCollisionUpdate != null && collisions.Count > 0)
		{
			OnCollisionUpdate(collisions);
		}
	}
}
