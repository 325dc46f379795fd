using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
	/// <summary>
	/// A cloud in the pasture's sky. Its size counts the small clouds it is made of: a cloud
	/// dragged onto another merges with it into one of the summed size. From RAIN_CLOUD_SIZE on a
	/// cloud rains (RainController), from THUNDER_CLOUD_SIZE on it is a thunder cloud whose
	/// lightning strikes what is below it (LightningController). The cloud drifts with the wind
	/// (CloudMaster) unless it is being dragged, and a cloud leaving the sky on one side comes
	/// back on the other. Its look (sprite, scale, shadow) follows its size.
	/// </summary>
	public class CloudSizeController : MonoBehaviour, IPoolable, Highlightable
	{
		public const int RAIN_CLOUD_SIZE = 16;
		public const int THUNDER_CLOUD_SIZE = 32;
		public const int MAX_SIZE = 64;

		private static List<CloudSizeController> sActiveClouds = new List<CloudSizeController>();

		private int mSize = 1;
		private bool mDragged;
		private float mSpeedFactor = 1f;
		private SpriteRenderer mRenderer;
		private CloudShadowMeshGenerator mShadow;
		private Dragable mDragable;
		private bool mCreated;

		/// <summary>
		/// The clouds now in the sky.
		/// </summary>
		public static List<CloudSizeController> GetActiveClouds()
		{
			sActiveClouds.RemoveAll(c => c == null);
			return sActiveClouds;
		}

		public int GetSize()
		{
			return mSize;
		}

		public SizeCategory GetSizeCategory()
		{
			return GetSizeCategory(mSize);
		}

		public static SizeCategory GetSizeCategory(int size)
		{
			if (size >= (int)SizeCategory.kLarge) return SizeCategory.kLarge;
			if (size >= (int)SizeCategory.kBig) return SizeCategory.kBig;
			if (size >= (int)SizeCategory.kMedium) return SizeCategory.kMedium;
			if (size >= (int)SizeCategory.kSmall) return SizeCategory.kSmall;
			return SizeCategory.kNone;
		}

		public int GetHighlightMask()
		{
			return HighlightProperties.HIGHLIGHT_CLOUD;
		}

		public bool IsRainCloud()
		{
			return mSize >= RAIN_CLOUD_SIZE && mSize < THUNDER_CLOUD_SIZE;
		}

		public bool IsThunderCloud()
		{
			return mSize >= THUNDER_CLOUD_SIZE;
		}

		/// <summary>
		/// True for rain and thunder clouds: both rain on what is below them.
		/// </summary>
		public bool IsRaining()
		{
			return mSize >= RAIN_CLOUD_SIZE;
		}

		/// <summary>
		/// Half the width of the area below the cloud that it covers (rain, lightning, merging).
		/// </summary>
		public float GetRadius()
		{
			return 0.75f + 0.25f * (float)System.Math.Sqrt(mSize);
		}

		/// <summary>
		/// True when a point on the ground (x and z) lies under the cloud.
		/// </summary>
		public bool IsAbove(Vector3 groundPosition)
		{
			float radius = GetRadius();
			Vector3 position = transform.position;
			return Mathf.Abs(groundPosition.x - position.x) <= radius
				&& Mathf.Abs(groundPosition.z - position.z) <= radius * 0.6f;
		}

		public void SetSize(int size)
		{
			mSize = Mathf.Clamp(size, 1, MAX_SIZE);
			UpdateLook();
		}

		public void BeginDrag()
		{
			mDragged = true;
		}

		/// <summary>
		/// Moves a dragged cloud over the ground point (x, z), at the cloud layer's height there.
		/// </summary>
		public void DragTo(Vector3 position)
		{
			WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
			if (constraints != null)
			{
				position.y = constraints.GetCloudLayerHeight(position.z);
			}
			transform.position = position;
			if (mShadow != null)
			{
				mShadow.SetDirty();
			}
		}

		/// <summary>
		/// Ends a drag; a cloud dropped onto another merges with it. Returns the cloud that
		/// remains.
		/// </summary>
		public CloudSizeController EndDrag()
		{
			mDragged = false;
			return TryMerge();
		}

		/// <summary>
		/// Merges this cloud into the nearest other cloud it overlaps: that cloud takes the summed
		/// size, this one goes back to the pool. Returns the merged cloud, or this one when no
		/// cloud overlaps.
		/// </summary>
		public CloudSizeController TryMerge()
		{
			CloudSizeController target = null;
			float bestDistance = float.MaxValue;
			List<CloudSizeController> clouds = GetActiveClouds();
			for (int i = 0; i < clouds.Count; i++)
			{
				CloudSizeController other = clouds[i];
				if (other == this || !other.isActiveAndEnabled)
				{
					continue;
				}
				Vector3 delta = other.transform.position - transform.position;
				float reach = GetRadius() + other.GetRadius();
				if (Mathf.Abs(delta.x) > reach || Mathf.Abs(delta.z) > reach * 0.6f)
				{
					continue;
				}
				float distance = new Vector2(delta.x, delta.z).sqrMagnitude;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					target = other;
				}
			}
			if (target == null)
			{
				return this;
			}

			target.SetSize(target.mSize + mSize);
			TutorialSystem.GetInstance().FinishTutorial<TutorialMergeClouds>(0, false, target.transform.position);
			if (target.IsThunderCloud())
			{
				TutorialSystem.GetInstance().FinishTutorial<TutorialThunderCloud>(0, false, target.transform.position);
			}
			ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kCloudCloud);
			return target;
		}

		private void Update()
		{
			if (mDragged || (mDragable != null && mDragable.IsDragging()))
			{
				return;
			}
			CloudMaster master = GlobalGameObjects.CloudMaster;
			if (master == null)
			{
				return;
			}
			float speed = master.GetCloudSpeed(mSpeedFactor);
			Vector3 position = transform.position;
			position.x += speed * Time.deltaTime;
			float left = master.GetLeftBoundForDepth(position.z);
			float right = master.GetRightBoundForDepth(position.z);
			if (speed < 0f && position.x < left)
			{
				position.x = right;
			}
			else if (speed > 0f && position.x > right)
			{
				position.x = left;
			}
			transform.position = position;
			if (mShadow != null)
			{
				mShadow.SetDirty();
			}
		}

		private void UpdateLook()
		{
			// Size 8 and more look the same size-wise; sin eases 0..8 onto 0..1.
			float factor = Mathf.Sin(Mathf.Min(mSize, 8f) / 8f * Mathf.PI / 2f);
			// Small clouds move a little faster than big ones.
			mSpeedFactor = Mathf.Lerp(1.5f, 1f, factor);
			transform.localScale = Vector3.one * (0.6f + 0.4f * factor + 0.01f * Mathf.Max(0, mSize - 8));

			if (mRenderer != null && GlobalGameObjects.CloudSpriteProvider != null)
			{
				CloudSpriteProvider.FrameType frame = IsThunderCloud() ? CloudSpriteProvider.FrameType.kThunder
					: IsRainCloud() ? CloudSpriteProvider.FrameType.kRain : CloudSpriteProvider.FrameType.kNormal;
				Sprite[] sprites = GlobalGameObjects.CloudSpriteProvider.GetSpritesForCloud(GetSizeCategory(), frame);
				mRenderer.sprite = sprites[Random.Range(0, sprites.Length)];
			}

			if (mShadow != null)
			{
				mShadow.SetSize(new Vector2(0.5f, 0.2f) + new Vector2(2.8f, 1.5f) * factor);
				mShadow.SetDefaultOpacity(Mathf.Lerp(0.4f, 1f, factor));
				mShadow.SetDirty();
			}
		}

		private void Awake()
		{
			if (!mCreated)
			{
				OnCreated();
			}
		}

		private void OnEnable()
		{
			if (!sActiveClouds.Contains(this))
			{
				sActiveClouds.Add(this);
			}
		}

		private void OnDisable()
		{
			sActiveClouds.Remove(this);
			mDragged = false;
		}

		#region IPoolable

		public void OnCreated()
		{
			mCreated = true;
			mRenderer = GetComponentInChildren<SpriteRenderer>();
			mShadow = GetComponent<CloudShadowMeshGenerator>();
			// The player drags a cloud with its Dragable input module (the prefab's
			// ModularInputHandler passes it the input); dropped onto another cloud, it merges.
			mDragable = GetComponent<Dragable>();
			if (mDragable != null)
			{
				mDragable.draggingSuccessfulCallback += () => EndDrag();
			}
		}

		public void OnActivated()
		{
			UpdateLook();
		}

		public void OnDeactivated()
		{
			mDragged = false;
			mSize = 1;
		}

		public int GetPoolPriority()
		{
			return 0;
		}

		#endregion
	}
}
