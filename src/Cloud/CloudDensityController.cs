using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// Keeps the sky near cloudTargetAmount clouds (a merged cloud counts once, so merging makes
	/// room for new ones). While the game is played it checks every secondsBetweenChecks and, when
	/// the sky holds fewer, lets a cloud of a random size class (1, 2, 4 or 8 small clouds, as the
	/// menu's sky draws them) enter on the side the wind comes from, at a random depth over the
	/// pasture. So a player can gather a rain and a thunder cloud at the default amount; the
	/// lessons raise the amount, for more clouds to merge, and put it back to DEFAULT_CLOUD_AMOUNT.
	/// </summary>
	public class CloudDensityController : MonoBehaviour
	{
		public const int DEFAULT_CLOUD_AMOUNT = 10;

		public int cloudTargetAmount = DEFAULT_CLOUD_AMOUNT;
		public float secondsBetweenChecks = 5f;

		private float mTimer;

		public int GetCloudAmount()
		{
			return CloudSizeController.GetActiveClouds().Count;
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
		/// Lets one cloud enter the sky; returns it, or null when the world is not set up.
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
			return master.CreateCloud(position, 1 << Random.Range(0, 4));
		}
	}
}
