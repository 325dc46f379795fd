using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// The sky's wind and the room clouds fly in. The wind force drifts slowly between
	/// -maxWindForce and maxWindForce; its sign is the direction all clouds go. A cloud flies at a
	/// speed between cloudMinSpeed and cloudMaxSpeed that grows with the wind's strength; a cloud
	/// that leaves the bounds on one side comes back on the other. The bounds reach margin past
	/// the ground on both sides and widen with depth, since far clouds are seen over a wider
	/// stretch of sky.
	/// </summary>
	public class CloudMaster : MonoBehaviour
	{
		public float maxWindForce = 1f;
		/// <summary>
		/// Seconds the wind takes for about one swing from one side to the other.
		/// </summary>
		public float windPeriod = 300f;
		public float cloudMaxSpeed = 0.3f;
		public float cloudMinSpeed = 0.1f;
		public float boundsMargin = 5f;
		public float boundsWideningPerDepth = 0.5f;

		[HideInInspector]
		public float windForce = 0.5f;

		private float mWindTime;
		private float mLeftBound = -35f;
		private float mRightBound = 35f;
		private float mFrontDepth = -4f;

		private void Awake()
		{
			mWindTime = Random.value * windPeriod;
			UpdateBounds();
		}

		private void Update()
		{
			mWindTime += Time.deltaTime;
			// Perlin noise around 0.5 maps to -1..1; the wind changes smoothly and now and then
			// turns.
			float noise = Mathf.PerlinNoise(mWindTime / Mathf.Max(windPeriod, 1f), 0.37f) * 2f - 1f;
			windForce = Mathf.Clamp(noise * 2f, -1f, 1f) * maxWindForce;
		}

		/// <summary>
		/// Reads the bounds again from the world's ground extent (after the pasture grew).
		/// </summary>
		public void UpdateBounds()
		{
			WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
			if (constraints == null)
			{
				return;
			}
			mLeftBound = constraints.groundMin.x - boundsMargin;
			mRightBound = constraints.groundMax.x + boundsMargin;
			mFrontDepth = constraints.worldMin.y;
		}

		public float GetLeftBoundForDepth(float z)
		{
			return mLeftBound - Mathf.Max(0f, z - mFrontDepth) * boundsWideningPerDepth;
		}

		public float GetRightBoundForDepth(float z)
		{
			return mRightBound + Mathf.Max(0f, z - mFrontDepth) * boundsWideningPerDepth;
		}

		public float GetCloudMaxSpeed()
		{
			return cloudMaxSpeed;
		}

		/// <summary>
		/// The signed speed of a cloud now: its magnitude follows the wind's strength within
		/// cloudMinSpeed..cloudMaxSpeed, larger clouds (speedFactor below 1) go slower.
		/// </summary>
		public float GetCloudSpeed(float speedFactor)
		{
			float strength = maxWindForce > 0f ? Mathf.Clamp01(Mathf.Abs(windForce) / maxWindForce) : 0f;
			float speed = Mathf.Lerp(cloudMinSpeed, cloudMaxSpeed, strength) * speedFactor;
			return windForce < 0f ? -speed : speed;
		}

		/// <summary>
		/// Takes a cloud from the pool and gives it size (in small clouds) at position.
		/// </summary>
		public CloudSizeController CreateCloud(Vector3 position, int size)
		{
			GameObject cloudObject = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kCloudCloud, 0, false, true, position);
			if (cloudObject == null)
			{
				return null;
			}
			CloudSizeController cloud = cloudObject.GetComponent<CloudSizeController>();
			if (cloud == null)
			{
				cloud = cloudObject.AddComponent<CloudSizeController>();
			}
			cloud.SetSize(size);
			return cloud;
		}
	}
}
