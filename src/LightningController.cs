using System.Collections.Generic;
using Cloud;
using UnityEngine;

/// <summary>
/// The lightning of thunder clouds. Every thunder cloud strikes once every
/// minTimeBetweenStrikes..maxTimeBetweenStrikes seconds: the active thunder target under it
/// nearest to its centre is struck (a sheep, an egg, a campfire, a mushroom). Each strike has its own
/// identifier. A sheep that is struck reports the strike (InformSheepStrike) and its end
/// (InformSheepStrikeEnd); while a sheep strike is going on no other sheep is struck.
/// </summary>
public class LightningController : MonoBehaviour
{
	public float minTimeBetweenStrikes = 6f;
	public float maxTimeBetweenStrikes = 12f;

	private Dictionary<CloudSizeController, float> mTimers = new Dictionary<CloudSizeController, float>();
	private HashSet<int> mActiveSheepStrikes = new HashSet<int>();
	private int mNextIdentifier;

	public void InformSheepStrike(int identifier)
	{
		mActiveSheepStrikes.Add(identifier);
	}

	public void InformSheepStrikeEnd(int identifier)
	{
		mActiveSheepStrikes.Remove(identifier);
	}

	public bool IsSheepStrikeActive()
	{
		return mActiveSheepStrikes.Count > 0;
	}

	private void Update()
	{
		List<CloudSizeController> clouds = CloudSizeController.GetActiveClouds();
		for (int i = 0; i < clouds.Count; i++)
		{
			CloudSizeController cloud = clouds[i];
			if (!cloud.IsThunderCloud())
			{
				mTimers.Remove(cloud);
				continue;
			}
			float timer;
			if (!mTimers.TryGetValue(cloud, out timer))
			{
				timer = Random.Range(minTimeBetweenStrikes, maxTimeBetweenStrikes);
			}
			timer -= Time.deltaTime;
			if (timer <= 0f)
			{
				Strike(cloud);
				timer = Random.Range(minTimeBetweenStrikes, maxTimeBetweenStrikes);
			}
			mTimers[cloud] = timer;
		}

		// Forget clouds that left the sky or went back to the pool.
		if (mTimers.Count > clouds.Count)
		{
			List<CloudSizeController> gone = new List<CloudSizeController>();
			foreach (CloudSizeController cloud in mTimers.Keys)
			{
				if (cloud == null || !clouds.Contains(cloud))
				{
					gone.Add(cloud);
				}
			}
			for (int i = 0; i < gone.Count; i++)
			{
				mTimers.Remove(gone[i]);
			}
		}
	}

	/// <summary>
	/// Strikes the thunder target under the cloud nearest to its centre. Returns the target
	/// struck, or null when there was none.
	/// </summary>
	public ThunderTarget Strike(CloudSizeController cloud)
	{
		ThunderTarget best = null;
		float bestDistance = float.MaxValue;
		ThunderTarget[] targets = FindObjectsOfType<ThunderTarget>();
		Vector3 center = cloud.transform.position;
		for (int i = 0; i < targets.Length; i++)
		{
			ThunderTarget target = targets[i];
			if (!target.isActiveAndEnabled || !cloud.IsAbove(target.transform.position))
			{
				continue;
			}
			if (IsSheepStrikeActive() && target is SheepThunderTarget)
			{
				continue;
			}
			Vector3 delta = target.transform.position - center;
			float distance = delta.x * delta.x + delta.z * delta.z;
			if (distance < bestDistance)
			{
				bestDistance = distance;
				best = target;
			}
		}
		if (best != null && best.Strike(mNextIdentifier++))
		{
			// The first strike a player sees is pointed out under its cloud.
			TutorialSystem.GetInstance().ShowTutorial<TutorialLightning>(cloud.gameObject);
			// A mushroom struck by lightning is what the mushroom lesson teaches.
			ObjectConsumable consumable = best.GetComponent<ObjectConsumable>();
			if (consumable != null && consumable.poolType == ObjectPool.ObjectType.kConsumableMushroom)
			{
				TutorialSystem.GetInstance().FinishTutorial<TutorialMushroom>(0, false, best.transform.position);
			}
		}
		return best;
	}
}
