using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the active state of an object for a while and puts it back: SetState(true) also activates
/// the inactive parents, so the object is active in the hierarchy (e.g. to measure its colliders),
/// and RevertState restores every object it changed to its earlier state.
/// </summary>
public class GameObjectActivator
{
	private GameObject mGameObject;
	private List<KeyValuePair<GameObject, bool>> mPreviousStates = new List<KeyValuePair<GameObject, bool>>();

	public GameObjectActivator(GameObject gameObject)
	{
		mGameObject = gameObject;
	}

	/// <summary>
	/// Activating activates the object and all its parents; deactivating deactivates the object.
	/// </summary>
	public void SetState(bool active)
	{
		if (mGameObject == null)
		{
			return;
		}

		if (active)
		{
			Transform current = mGameObject.transform;
			while (current != null)
			{
				SetActive(current.gameObject, true);
				current = current.parent;
			}
		}
		else
		{
			SetActive(mGameObject, false);
		}
	}

	/// <summary>
	/// Restores the states from before the first SetState, last changed first.
	/// </summary>
	public void RevertState()
	{
		for (int i = mPreviousStates.Count - 1; i >= 0; i--)
		{
			GameObject changed = mPreviousStates[i].Key;
			if (changed != null)
			{
				changed.SetActive(mPreviousStates[i].Value);
			}
		}
		mPreviousStates.Clear();
	}

	private void SetActive(GameObject target, bool active)
	{
		if (target.activeSelf == active)
		{
			return;
		}
		bool known = false;
		for (int i = 0; i < mPreviousStates.Count; i++)
		{
			if (mPreviousStates[i].Key == target)
			{
				known = true;
				break;
			}
		}
		if (!known)
		{
			mPreviousStates.Add(new KeyValuePair<GameObject, bool>(target, target.activeSelf));
		}
		target.SetActive(active);
	}
}
