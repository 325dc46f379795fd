/*
 * Draws a light pool as a separate mesh object flattened to heightOffset above the ground plane.
 * It rebuilds the mesh when the owner moves, when lightColor's alpha drives it, or while it
 * flickers. Init builds the renderer object, parents it under the ShadowRoot-tagged object if one
 * exists, and hooks the Dragable callback so a finished drag re-snaps it. LateUpdate does lazy
 * initialization and all per-frame regeneration through the base MeshGenerator. Pool activation,
 * deactivation and enable/disable mirror the component's state onto the separate mesh object.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/LightMeshGenerator")]
public class LightMeshGenerator : MeshGenerator,
    IPoolable
{
    public bool flickering = false;
    public bool alphaByAnimation = false;

    [Range(0.0f, 2.0f)]
    public float flickerIntensity = 1.0f;

    public Color lightColor = Color.white;
    [MinMaxSlider(0.0f, 1.0f)]
    public Vector2 flickerAlpha = Vector2.zero;

    [MinMaxSlider(0.0f, 2.0f)]
    public Vector2 flickerRandomAmount = Vector2.zero;

    private float mTimer = 0;
    private Color mColor = Color.white;
    private Vector3 mLastPosition = Vector3.zero;

    protected override void Init()
    {
        base.Init();

        mShadow = new GameObject();

        // add mesh stuff
        MeshRenderer mr = (MeshRenderer)mShadow.AddComponent(typeof(MeshRenderer));
        mr.material = shadowMaterial;
        MeshFilter mf = (MeshFilter)mShadow.AddComponent(typeof(MeshFilter));
        mf.mesh = mCachedMesh.mesh;

        // setup transform
        mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
        mShadow.name = transform.name + "_light";
        
        // adjust render queue
        mShadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 2005;
        SetEnabled(true);
        
        // pre set light color
        mColor = lightColor;

        // parent to shadow object
        GameObject shadowRoot = GameObject.FindGameObjectWithTag("ShadowRoot");
        if (shadowRoot != null)
        {
            mShadow.transform.parent = shadowRoot.transform;
        }

        Dragable dragable = GetComponent<Dragable>();
        if (dragable != null)
        {
            dragable.draggingSuccessfulCallback += UpdatePosition;
        }

        mAnchorOffset = transform.position - Vector3.up * (transform.position.y - heightOffset);

        GenerateAlignedMesh(transform.position, shadowSize, true, mColor);
    }

    public void LateUpdate()
    {
        if (!mIsInitialized)
            InitializeObject();

        if (mLastPosition != transform.position)
        {
            mLastPosition = transform.position;
            mDirty = true;
        }

        // Copies the whole lightColor once its alpha drifts more than 0.001 from the drawn colour,
        // so an animated lightColor alpha reaches the mesh.
        if (alphaByAnimation && Mathf.Abs(mColor.a - lightColor.a) > 0.001f)
        {
            mColor = lightColor;
            mDirty = true;
        }

        if (flickering)
        {
            // The phase advances each frame by a random rate from flickerRandomAmount, scaled to
            // radians, and is wrapped back by one full turn.
            mTimer += Time.deltaTime * Random.Range(flickerRandomAmount.x, flickerRandomAmount.y) * flickerIntensity * Mathf.PI * 2f;
            if (mTimer > Mathf.PI * 2f)
            {
                mTimer -= Mathf.PI * 2f;
            }

            // Sine of the phase remapped to 0..1 picks an alpha between the flickerAlpha limits;
            // this overrides any alpha copied above.
            mColor.a = Mathf.Lerp(flickerAlpha.x, flickerAlpha.y, Mathf.Sin(mTimer) * 0.5f + 0.5f);
            mDirty = true;
        }

        if (mDirty)
        {
            // Re-anchors only when a new vertex grid was built, so UV offsets are measured from
            // where the mesh was last placed.
            if (GenerateAlignedMesh(transform.position, shadowSize, false, mColor))
            {
                mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
                mAnchorOffset = mShadow.transform.position;
            }

            UpdateUVs(transform.position, shadowSize, mCachedMesh.vertices, mColor);
            mDirty = false;
        }
    }

    public void UpdatePosition()
    {
        if (mShadow != null)
        {
            mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
            mAnchorOffset = mShadow.transform.position;
        }
    }

    public void SetEnabled(bool val, float duration)
    {
        StartCoroutine("FadeShadow", new FadingInfo() {
            fadeIn = val,
            destroyAfterFadeout = false,
            duration = duration });
    }

    #region IPoolable implementation

    public void OnActivated()
    {
        InitializeObject();
        if (mShadow != null)
        {
            mShadow.SetActive(true);
            UpdatePosition();
        }
    }

    public void OnDeactivated()
    {
        if (mShadow != null)
        {
            mShadow.SetActive(false);
            UpdatePosition();
        }
    }

    #endregion

    void OnDisable()
    {
        if (mShadow != null) mShadow.SetActive(false);
    }

    void OnEnable()
    {
        if (mShadow != null) mShadow.SetActive(true);
    }

    #region IPoolable implementation

    public void OnCreated()
    {
    }

    public int GetPoolPriority()
    {
        return 5;
    }

    #endregion
}
