using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the egg hunt. Egg spawners (hollow trees, bushes) register themselves while they are on
/// the pasture. While the game is being played the manager hides one egg every
/// secondsBetweenEggs in a randomly chosen spawner that still has a free spot, and counts the
/// eggs the player finds.
/// </summary>
public class EasterEggManager : MonoBehaviour
{
	public bool huntActive = true;
	public float secondsBetweenEggs = 120f;

	private List<EasterEggSpawner> mSpawners = new List<EasterEggSpawner>();
	private float mTimer;
	private int mEggsFound;

	public int EggsFound
	{
		get { return mEggsFound; }
	}

	public void AddEggSpawner(EasterEggSpawner spawner)
	{
		if (spawner != null && !mSpawners.Contains(spawner))
		{
			mSpawners.Add(spawner);
		}
	}

	public void RemoveEggSpawner(EasterEggSpawner spawner)
	{
		mSpawners.Remove(spawner);
	}

	public void OnEggFound()
	{
		mEggsFound++;
	}

	private void Update()
	{
		if (!huntActive)
		{
			return;
		}
		StateHandler stateHandler = GlobalGameObjects.StateHandler;
		if (stateHandler != null && stateHandler.GetState() != StateHandler.State.Game)
		{
			return;
		}

		mTimer += Time.deltaTime;
		if (mTimer < secondsBetweenEggs)
		{
			return;
		}
		mTimer = 0f;
		HideEgg();
	}

	/// <summary>
	/// Hides an egg in a random spawner with a free spot. Returns false when none has one.
	/// </summary>
	public bool HideEgg()
	{
		List<EasterEggSpawner> candidates = new List<EasterEggSpawner>();
		for (int i = mSpawners.Count - 1; i >= 0; i--)
		{
			if (mSpawners[i] == null)
			{
				mSpawners.RemoveAt(i);
			}
			else if (mSpawners[i].GetEmptySlots() > 0)
			{
				candidates.Add(mSpawners[i]);
			}
		}
		while (candidates.Count > 0)
		{
			int index = Random.Range(0, candidates.Count);
			if (candidates[index].ShowEasterEgg())
			{
				return true;
			}
			candidates.RemoveAt(index);
		}
		return false;
	}
}
