/*
 * Projects a flat ground shadow for this object. Init creates a separate shadow object at
 * heightOffset with the shadow material and a trigger sphere that links back here through
 * ShadowObject. LateUpdate rebuilds mesh and UVs when the shadow is dirty and visible, when the
 * caster's scale changes, or when the shadow is off screen but the caster is visible. It also
 * keeps the collider at ground height under the caster. UVs map each vertex into the sprite's
 * atlas rect with height fade, rotation and flip.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/ShadowMeshGenerator")]
public class ShadowMeshGenerator : MeshGenerator, IResetable, IPoolable
{
	public enum FadeType
	{
		NO_FADE,
		LINEAR_FADE
	}

	public FadeType fadeType;
	public bool getSizeFromHeight = true;
	public bool isStatic;
	public bool flip;
	public Sprite usedSprite;
	[HideInInspector]
	public float opacityModifier = 1f;
	[HideInInspector]
	public int layer;

	protected Vector2 mUvBoundsX = new Vector2(0f, 1f);
	protected Vector2 mUvBoundsY = new Vector2(0f, 1f);
	private Color[] mColors;
	protected float mDefaultOpacity = 1f;
	protected float mOpacitiyModifierByAbsorb = 1f;
	protected Vector2 mClippingBounds = Vector2.zero;
	private float mTurnAngle;
	protected SphereCollider mSphere;
	private Vector3 mLastPosition = Vector3.zero;
	private Vector3 mInitialScale = Vector3.one;
	private Vector3 mLastScale = Vector3.one;
	protected Vector2 mInitialShadowSize = Vector2.one;

	private System.Collections.Generic.List<Renderer> renderers = null;
	protected Renderer mShadowRenderer = null;
	protected GameObject mColliderObj = null;

	protected override void Init()
	{
		base.Init();
		mInitialScale = transform.lossyScale;
		// An impossible scale forces the first LateUpdate to rescale and rebuild.
		mLastScale = new Vector3(-1, -1, -1);
		mInitialShadowSize = shadowSize;

		mShadow = new GameObject();
		mShadow.layer = layer;
		mShadowRenderer = mShadow.AddComponent<MeshRenderer>();

		mShadowRenderer.sharedMaterial = shadowMaterial;
		mShadowRenderer.sharedMaterial.color = Color.white;
		mShadow.AddComponent<MeshFilter>().mesh = mCachedMesh.mesh;

		// Keeps the caster's x and z with y set to heightOffset; a caster at y 3 with heightOffset
		// 0.1 gives y 0.1.
		mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
		mShadow.name = transform.name + "_shadow";

		LookupTextureManager.GetInstance().InitializeMaterial(shadowMaterial, "shadows");
		mShadowRenderer.sharedMaterial.renderQueue = 2015;

		mFlipped = flip;

		GameObject shadowRoot = GameObject.FindGameObjectWithTag("ShadowRoot");

		if (shadowRoot != null)
		{
			mShadow.transform.parent = shadowRoot.transform;
		}

		if (usedSprite != null)
		{
			int textureWidth = usedSprite.texture.width;
			int textureHeight = usedSprite.texture.height;
			Rect rect = usedSprite.textureRect;

			// Normalizes the sprite rect; a 64-wide rect at x 64 in a 256 texture gives u 0.25 to
			// 0.5.
			mUvBoundsX.x = rect.x / textureWidth;
			mUvBoundsX.y = (rect.x + rect.width) / textureWidth;
			mUvBoundsY.x = rect.y / textureHeight;
			mUvBoundsY.y = (rect.y + rect.height) / textureHeight;

			mClippingBounds = LookupTextureManager.GetInstance().GetUv("shadows", usedSprite.name);
		}

		mAnchorOffset = transform.position - Vector3.up * (transform.position.y - heightOffset);

		if (GenerateAlignedMesh(transform.position, shadowSize, !getSizeFromHeight, null))
		{
			CalculateUvs();
		}

		mColliderObj = new GameObject("Collider_Object");
		mColliderObj.transform.parent = mShadow.transform;
		mSphere = mColliderObj.AddComponent<SphereCollider>();
		mSphere.isTrigger = true;
		mSphere.radius = mDefaultSize.y * 0.65f;
		mSphere.center = new Vector3(0, 0.3f, 0);
		mColliderObj.AddComponent<Rigidbody>();
		mColliderObj.GetComponent<Rigidbody>().isKinematic = true;
		mColliderObj.GetComponent<Rigidbody>().useGravity = false;

		ShadowObject so = mColliderObj.AddComponent<ShadowObject>();
		so.shadowCaster = this;

		renderers = new System.Collections.Generic.List<Renderer>(GetComponentsInChildren<Renderer>());
	}

	protected void LateUpdate()
	{
		if (!mIsInitialized)
		{
			InitializeObject();
		}

		if (shadowSize.x < 0.001f || shadowSize.y < 0.001f)
		{
			mShadowRenderer.enabled = false;
		}
		else
		{
			mShadowRenderer.enabled = true;
		}

		bool validRenderers = false;

		// The scan drops destroyed renderers as it meets them and stops at the first visible one.
		if (!isStatic && !mShadowRenderer.isVisible)
		{
			for (int i = renderers.Count - 1; i >= 0 && !validRenderers; i--)
			{
				Renderer r = renderers[i];

				if (r != null)
				{
					validRenderers |= r.isVisible;
				}
				else
				{
					renderers.RemoveAt(i);
				}
			}
			if (validRenderers)
			{
				CalculateMesh();
				CalculateUvs();
			}
		}

		// && binds tighter than ||, so a scale change alone triggers a rebuild. Absolute ratios
		// keep mirrored casters positive; an initial 2×1 at scale 1 becomes 3×1.5 at scale 1.5.
		if (mDirty && mShadowRenderer.isVisible || mLastScale != transform.lossyScale)
		{
			mLastScale = transform.lossyScale;
			shadowSize.x = mInitialShadowSize.x * (Mathf.Abs(mLastScale.x) / Mathf.Abs(mInitialScale.x));
			shadowSize.y = mInitialShadowSize.y * (Mathf.Abs(mLastScale.y) / Mathf.Abs(mInitialScale.y));
			CalculateMesh();
			CalculateUvs();
		}

		if (transform.position != mLastPosition)
		{
			mLastPosition = transform.position;

			Vector3 colliderPos = transform.position;
			colliderPos.y = mWorldGen.GetGroundHeight(colliderPos);
			mColliderObj.transform.position = colliderPos;
		}
	}

	private void CalculateMesh()
	{
		if (GenerateAlignedMesh(transform.position, shadowSize, !getSizeFromHeight, null))
		{
			mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
			mAnchorOffset = mShadow.transform.position;
		}

		// Cleared even when generation fails, so the build waits until something marks it dirty
		// again.
		mDirty = false;
	}

	public void UpdatePosition()
	{
		if (mCachedMesh != null)
		{
			CalculateMesh();
			CalculateUvs();
		}
	}

	private void CalculateUvs()
	{
		if (getSizeFromHeight)
		{
			// Height is the caster's y plus 0.75; the fixed 1 gives a fade modifier of 1, meaning
			// no fade.
			UpdateUvs(transform.position, transform.position.y + 0.75f);
		}
		else
		{
			UpdateUvs(transform.position, 1);
		}
	}

	protected virtual void UpdateUvs(Vector3 position, float height)
	{
		Vector3[] vertices = mCachedMesh.vertices;
		Vector2[] uvs = mCachedMesh.uv;
		Vector2[] uvs2 = mCachedMesh.uv2;
		Color[] colors = mCachedMesh.colors;

		// The modifier grows 0.1 per unit of height and is clamped to 1..10. Height 5.25 gives
		// 1.425, an alpha factor of about 0.70, and UVs spread from the center so the shape draws
		// smaller.
		float fadeModifier = Mathf.Clamp(0.9f + height * 0.1f, 1f, 10f);
		float fadeDist = 1 / fadeModifier;

		Vector2 anchorOffset = new Vector2((position.x - mAnchorOffset.x) / shadowSize.x, (position.z - mAnchorOffset.z) / shadowSize.y);
		float anchorOffsetX = shadowSize.x * (shadowAnchor.x - anchorOffset.x);
		float anchorOffsetY = shadowSize.y * (shadowAnchor.y - anchorOffset.y);

		Color worldColor = new Color(1f, 1f, 1f, fadeDist * mDefaultOpacity * opacityModifier * mOpacitiyModifierByAbsorb);

		float cos = Mathf.Cos(mTurnAngle);
		float sin = Mathf.Sin(mTurnAngle);

		for (int i = 0; i < uvs.Length; i++)
		{
			float u = (vertices[i].x + anchorOffsetX) / shadowSize.x;
			float v = (vertices[i].z + anchorOffsetY) / shadowSize.y;

			// Centers and scales u and v, flips v, rotates by mTurnAngle in radians and recenters
			// on 0.5; flip then mirrors u.
			float x = (u - 0.5f) * fadeModifier;
			float y = 0.5f - ((v - 0.5f) * fadeModifier + 0.5f);
			float finalU = x * cos - y * sin + 0.5f;
			float finalV = x * sin + y * cos + 0.5f;

			if (mFlipped)
			{
				finalU = 1 - finalU;
			}

			x = mUvBoundsX.x + (mUvBoundsX.y - mUvBoundsX.x) * finalU;
			y = mUvBoundsY.x + (mUvBoundsY.y - mUvBoundsY.x) * finalV;

			uvs[i].x = x;
			uvs[i].y = y;

			colors[i] = worldColor;
			uvs2[i] = mClippingBounds;
		}

		mCachedMesh.uv = uvs;
		mCachedMesh.uv2 = uvs2;
		mCachedMesh.colors = colors;
	}

	public void SetTurnAngle(float angle)
	{
		mDirty |= mTurnAngle != angle;
		mTurnAngle = angle;
	}

	public float GetTurnAngle()
	{
		return mTurnAngle;
	}

	public void SetAbsorbModifier(float value)
	{
		mOpacitiyModifierByAbsorb = value;
	}

	private void OnDisable()
	{
		if (mShadow != null)
		{
			mShadow.SetActive(false);
		}
	}

	private void OnEnable()
	{
		if (isActiveAndEnabled && mShadow != null)
		{
			mShadow.SetActive(true);
			CalculateMesh();
			CalculateUvs();
		}
		else
		{
			// The rebuild is left to LateUpdate through the dirty flag.
			mDirty = true;
		}
	}

	public void SetDefaultOpacity(float opacity)
	{
		mDefaultOpacity = opacity;
	}

	public void Reset()
	{
		mDirty = true;
	}

	public void OnActivated()
	{
		InitializeObject();
		OnEnable();
	}

	public void OnDeactivated()
	{
		OnDisable();

		if (mShadow != null)
		{
			// Parks a pooled shadow far from view at (1000, 1000, 1000).
			mShadow.transform.position = Vector3.one * 1000;
		}
	}

	public void OnCreated()
	{
	}

	public int GetPoolPriority()
	{
		return 5;
	}
}
