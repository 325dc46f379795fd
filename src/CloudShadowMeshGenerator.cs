/*
 * Shapes a cloud's ground shadow. After the base Init it adds a gray ShadowZone with negative heat
 * to the collider object and puts that object on the ColorZone layer. On every UV refresh it
 * scales the texture mapping and fades the alpha by how high the cloud sits within its cloud
 * layer. ShadowZone toggles made before Init are only remembered, and Init applies them.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/CloudShadowMeshGenerator")]
public class CloudShadowMeshGenerator : ShadowMeshGenerator
{
    public float maximumShadowSizeModificator = 2.0f;

    protected WorldConstraints mConstraints;
    private ShadowZone mShadowZone;

    private bool mShadowZoneActiveOnStart = true;


    protected override void Init()
    {
        mConstraints = GlobalGameObjects.WorldConstraints;

        base.Init();

        mShadowZone = mColliderObj.AddComponent<ShadowZone>();
        mShadowZone.shadowColor = Color.gray;
        mShadowZone.heat = -0.5f;
        // Applies a DeactivateShadowZone call that arrived before the zone existed.
        if (!mShadowZoneActiveOnStart) DeactivateShadowZone();

        mColliderObj.layer = LayerMask.NameToLayer("ColorZone");
    }

    protected override void UpdateUvs(Vector3 position, float height)
    {
        Vector3[] vertices = mCachedMesh.vertices;
        Vector2[] uvs = mCachedMesh.uv;
        Vector2[] uv2s = mCachedMesh.uv2;
        Color[] colos = mCachedMesh.colors;

        float maxCloudHeight = mConstraints.GetCloudLayerHeight(transform.position.z);
        // Height as a fraction of the layer top; Mathf.Lerp below clamps it to 0..1, so a cloud
        // above the top uses the full modifier.
        float clampedCloudHeight = transform.position.y / maxCloudHeight;

        float ratio = Mathf.Lerp(1f, maximumShadowSizeModificator, clampedCloudHeight);
        // With the default modifier 2 and a cloud halfway up, ratio is 1.5 and the alpha is
        // multiplied by about 0.67.
        float invRatio = 1f/ratio;

        Color color = new Color(1.0f, 1.0f, 1.0f, invRatio*mDefaultOpacity * opacityModifier * mOpacitiyModifierByAbsorb);

        Vector2 shadowOffset = new Vector2(
            (transform.position.x - mAnchorOffset.x) / shadowSize.x,
            (transform.position.z - mAnchorOffset.z) / shadowSize.y);

        float xOffset = shadowSize.x * (shadowAnchor.x - shadowOffset.x);
        float yOffset = shadowSize.y * (shadowAnchor.y - shadowOffset.y);

        for (int i = 0; i < uvs.Length; i++)
        {
            // calculate uv mapping
            float uRatio = (vertices[i].x + xOffset)/shadowSize.x;
            float vRatio = (vertices[i].z + yOffset)/shadowSize.y;

            // Scales the UV about the centre 0.5 by ratio: at ratio 1.5 a uRatio of 0 becomes
            // -0.25 and 1 becomes 1.25, before both are mapped into the mUvBounds range.
            float uRatioCalc = ((uRatio-0.5f)*ratio)+0.5f;
            float vRatioCalc = ((vRatio-0.5f)*ratio)+0.5f;

            float u = mUvBoundsX.x + (mUvBoundsX.y-mUvBoundsX.x) * uRatioCalc;
            float v = mUvBoundsY.x + (mUvBoundsY.y-mUvBoundsY.x) * vRatioCalc;

            uvs[i] = new Vector2(u, v);
            colos[i] = color;
            uv2s[i] = mClippingBounds;
        }

        mCachedMesh.colors = colos;
        mCachedMesh.uv = uvs;
        mCachedMesh.uv2 = uv2s;
    }

    public void SetSize(Vector2 size)
    {
        mInitialShadowSize = size;
        if (mSphere != null)
        {
            // Only the sphere radius follows immediately, at 0.65 of the new depth; the size
            // itself is just stored.
            mSphere.radius = size.y * 0.65f;
        }
    }

    public void ActivateShadowZone()
    {
        if (mShadowZone != null)
        {
            mShadowZone.enabled = true;
            // Enabling the component comes before SetEnabled(true), and deactivation reverses that
            // order.
            mShadowZone.SetEnabled(true);
        }
        else
        {
            mShadowZoneActiveOnStart = true;
        }
    }

    public void DeactivateShadowZone()
    {
        if (mShadowZone != null)
        {
            mShadowZone.SetEnabled(false);
            mShadowZone.enabled = false;
        }
        else
        {
            mShadowZoneActiveOnStart = false;
        }
    }
}
