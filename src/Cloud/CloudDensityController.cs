using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Keeps the sky near cloudTargetAmount small clouds in all (a merged cloud counts by its
	/// size, so merging does not bring new clouds). While the game is played it checks every
	/// secondsBetweenChecks and, when the sky holds fewer, lets a small cloud enter on the side the
	/// wind comes from, at a random depth over the pasture. Tutorials raise the amount for a lesson
	/// and put it back to DEFAULT_CLOUD_AMOUNT.
	/// </summary>
	public class CloudDensityController : MonoBehaviour
	{
		public const int DEFAULT_CLOUD_AMOUNT = 10;

		public int cloudTargetAmount = DEFAULT_CLOUD_AMOUNT;
		public float secondsBetweenChecks = 5f;

		private float mTimer;

		public int GetCloudAmount()
		{
			int amount = 0;
			List<CloudSizeController> clouds = CloudSizeController.GetActiveClouds();
			for (int i = 0; i < clouds.Count; i++)
			{
				amount += clouds[i].GetSize();
			}
			return amount;
		}

		private void Update()
		{
			StateHandler stateHandler = GlobalGameObjects.StateHandler;
			if (stateHandler != null && stateHandler.GetState() != StateHandler.State.Game)
			{
				return;
			}
			mTimer += Time.deltaTime;
			if (mTimer < secondsBetweenChecks)
			{
				return;
			}
			mTimer = 0f;
			if (GetCloudAmount() < cloudTargetAmount)
			{
				SpawnCloud();
			}
		}

		/// <summary>
		/// Lets one small cloud enter the sky; returns it, or null when the world is not set up.
		/// </summary>
		public CloudSizeController SpawnCloud()
		{
			CloudMaster master = GlobalGameObjects.CloudMaster;
			WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
			if (master == null || constraints == null)
			{
				return null;
			}
			float z = Random.Range(constraints.worldMin.y, constraints.worldMax.y);
			float x = master.windForce >= 0f ? master.GetLeftBoundForDepth(z) : master.GetRightBoundForDepth(z);
			Vector3 position = new Vector3(x, constraints.GetCloudLayerHeight(z), z);
			return master.CreateCloud(position, 1);
		}
	}
}
