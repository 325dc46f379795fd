using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// The rain of a cloud. While its cloud is a rain or thunder cloud, every
	/// TIME_BETWEEN_RAIN_ON_TARGETS seconds it wets each rain target under the cloud (a sheep, a
	/// campfire, a puddle) by rainPerSecond for that time, and makes a puddle where none is under
	/// it. A cloud holds rainDuration seconds of rain for each RAIN_CLOUD_SIZE of its size, so a
	/// merge adds the rain of the cloud merged in; rained out, it shrinks to rainedOutSize.
	/// </summary>
	[RequireComponent(typeof(CloudSizeController))]
	public class RainController : MonoBehaviour
	{
		public const float TIME_BETWEEN_RAIN_ON_TARGETS = 0.5f;

		public float rainPerSecond = 20f;
		public float rainDuration = 40f;
		public int rainedOutSize = CloudSizeController.RAIN_CLOUD_SIZE / 2;

		private CloudSizeController mCloud;
		private float mTimer;
		private float mRainedTime;

		private void Awake()
		{
			mCloud = GetComponent<CloudSizeController>();
		}

		private void OnDisable()
		{
			mTimer = 0f;
			mRainedTime = 0f;
		}

		private void Update()
		{
			if (mCloud == null || !mCloud.IsRaining())
			{
				mTimer = 0f;
				mRainedTime = 0f;
				return;
			}

			mTimer += Time.deltaTime;
			while (mTimer >= TIME_BETWEEN_RAIN_ON_TARGETS)
			{
				mTimer -= TIME_BETWEEN_RAIN_ON_TARGETS;
				RainOnTargets(rainPerSecond * TIME_BETWEEN_RAIN_ON_TARGETS);
				mRainedTime += TIME_BETWEEN_RAIN_ON_TARGETS;
			}

			if (mRainedTime >= rainDuration * mCloud.GetSize() / CloudSizeController.RAIN_CLOUD_SIZE)
			{
				mRainedTime = 0f;
				mCloud.SetSize(rainedOutSize);
			}
		}

		/// <summary>
		/// Wets every active rain target under the cloud by amount; returns how many were hit. Rain
		/// that finds no puddle under the cloud gathers into a new one on the ground there.
		/// </summary>
		public int RainOnTargets(float amount)
		{
			int hits = 0;
			bool puddle = false;
			RainTarget[] targets = Object.FindObjectsOfType<RainTarget>();
			for (int i = 0; i < targets.Length; i++)
			{
				if (targets[i].isActiveAndEnabled && mCloud.IsAbove(targets[i].transform.position))
				{
					targets[i].HitByRain(amount);
					puddle |= targets[i] is PuddleWaterController;
					hits++;
				}
			}
			if (!puddle && GlobalGameObjects.WorldGenerator != null)
			{
				GlobalGameObjects.WorldGenerator.SpawnPuddle(transform.position);
			}
			return hits;
		}
	}
}
