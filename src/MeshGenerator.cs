/*
 * Base component that builds a ground-following mesh under an object. It asks the world generator
 * for the terrain vertices inside an anchored rectangle, triangulates them into a cached mesh and
 * maps UVs and vertex colours onto it. Subclasses override Init and the UV step and drive
 * regeneration through the mDirty flag. Init runs once, from Start or from whichever caller
 * reaches InitializeObject first. FadeShadow animates shadowSize between zero and the size
 * captured in Awake, and the subclass rebuilds while mDirty is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class MeshGenerator : MonoBehaviour
{
    public struct UvData
    {
        public float minX, maxX, minY, maxY;

        public UvData(float _minX = 0, float _maxX = 1, float _minY = 0, float _maxY = 1)
        {
            minX = _minX;
            maxX = _maxX;
            minY = _minY;
            maxY = _maxY;
        }

        public override string ToString()
        {
            return string.Format("X => ({0:0.00}|{1:0.00}) / Y => ({2:0.00}|{3:0.00})", minX, maxX, minY, maxY);
        }
    }

    public Material shadowMaterial;
    public Vector2 shadowSize = Vector2.one;
    public Vector2 shadowAnchor = new Vector2(0.5f, 0.5f);
    public MeshType meshType = MeshType.RECTANGLE;
    public float heightOffset = 0.05f;

    protected WorldGenerator mWorldGen;
    protected GameObject mShadow;
    protected bool mFlipped = false;

    protected CachedMesh mCachedMesh = null;
    private WorldGenerator.VertexData mPreviousVertexData;

    protected float mLastDist = float.PositiveInfinity;
    protected Vector2 mDefaultSize = Vector2.zero;

    public enum MeshType
    {
        RECTANGLE,
        TRAPEZOID
    }

    protected bool mIsInitialized = false;
    protected bool mDirty = true;
    protected Vector3 mAnchorOffset = Vector3.zero;

    public struct FadingInfo {
        public bool fadeIn;
        public bool destroyAfterFadeout;
        public float duration;
    }

    #region MonoBehaviour Callback Methods

    void Awake()
    {
        // Captured before any fade so FadeShadow can scale from the inspector size.
        mDefaultSize = shadowSize;
    }

    void Start()
    {
        InitializeObject();
    }

    #endregion


    /// <summary>
    /// Initializes the object.
    /// </summary>
    protected void InitializeObject()
    {
        if (!mIsInitialized)
        {
            // Set before Init so that GenerateAlignedMesh, which calls back into InitializeObject,
            // does not run Init again when a subclass calls it from Init.
            mIsInitialized = true;
            Init();
        }
    }

    protected virtual void Init()
    {
        mWorldGen = GlobalGameObjects.WorldGenerator;

        mPreviousVertexData = new WorldGenerator.VertexData();

        if (mCachedMesh == null)
        {
            mCachedMesh = new CachedMesh(name + "_(" + gameObject.GetInstanceID() + ")");
        }
    }

    /// <summary>
    /// Generates/Refreshes the mesh for this shadow
    /// </summary>
    /// <param name="position">position in world space</param>
    /// <param name="meshSize">size of the mesh.</param>
    protected virtual bool GenerateAlignedMesh(Vector3 position, Vector2 meshSize, bool generateUvs = true, Color? vertexColor = null)
    {
        InitializeObject();

        if (!vertexColor.HasValue)
        {
            vertexColor = Color.white;
        }

        bool bVerticesChanged = false;

        // Rectangle on the XZ plane with shadowAnchor as the position's place inside it: x 10,
        // width 4 and anchor 0.5 span x 8 to 12.
        Rect rect = new Rect(
            position.x - meshSize.x * shadowAnchor.x, position.z - meshSize.y * shadowAnchor.y,
            meshSize.x, meshSize.y);

        Vector3[] vertices = mCachedMesh.vertices;

        WorldGenerator.VertexData currentVertexData = mWorldGen.GetVertexDataInRect(rect, shadowAnchor);
        // current and previous vertex data rects don't match
        if (currentVertexData != mPreviousVertexData && currentVertexData.vertsPerColumn > 0 && currentVertexData.vertsPerRow > 0)
        {
            mPreviousVertexData = currentVertexData;

            mCachedMesh.UpdateVertexAmount(currentVertexData.numVertices);
            vertices = mWorldGen.GetVerticesInRect(rect, shadowAnchor, currentVertexData, mCachedMesh.vertices);

            if (vertices != null)
            {
                bVerticesChanged = true;
                int rows = currentVertexData.vertsPerRow - 1;
                int cols = currentVertexData.numVertices / currentVertexData.vertsPerRow;
                int quadRows = cols - 1;

                // The new layout is already stored, so a too-small grid is not retried until the
                // vertex data changes.
                if (rows <= 0 || cols <= 0 || quadRows <= 0)
                {
                    return false;
                }

                int numberOfTriangles = Mathf.Max(rows * quadRows * 2 * 3, 0);
                mCachedMesh.UpdateTriangleAmount(numberOfTriangles);

                int[] tris = mCachedMesh.triangles;

                int triIterator = 0;
                int rowIterator = 0;

                // Vertices come in runs of cols along the +1 direction, and each quad splits into
                // two triangles. After quadRows quads the extra step skips the run's last vertex.
                // With vertsPerRow 3 and 12 vertices: cols 4, six quads, 36 indices, first quad
                // 0,1,5 and 0,5,4.
                for (int i = 0; i < numberOfTriangles; i += 6)
                {
                    tris[i] = triIterator;
                    tris[i + 1] = triIterator+1;
                    tris[i + 2] = triIterator + 1 + cols;
                    tris[i + 3] = triIterator;
                    tris[i + 4] = triIterator + cols+1;
                    tris[i + 5] = triIterator + cols;
                    triIterator++;
                    rowIterator++;

                    if (rowIterator == quadRows)
                    {
                        triIterator++;
                        rowIterator = 0;
                    }
                }

                // Leftover indices become 0, forming degenerate triangles that draw nothing.
                for (int i = numberOfTriangles; i < tris.Length; i++)
                {
                    tris[i] = 0;
                }

                mCachedMesh.vertices = vertices;
                mCachedMesh.triangles = tris;
                mCachedMesh.mesh.RecalculateBounds();
            }
            else
            {
                Debug.Log("dis be broken?");
            }
        }

        if (generateUvs)
        {
            UpdateUVs(position, meshSize, vertices, vertexColor);
        }

        return bVerticesChanged;
    }

    protected virtual void UpdateUVs(Vector3 position, Vector2 meshSize, Vector3[] verts, Color? vertexColor)
    {
        Vector2[] uvs = mCachedMesh.uv;
        Color[] colors = mCachedMesh.colors;

        // With position equal to mAnchorOffset the offset is size times anchor, so for width 4 and
        // anchor 0.5 a vertex at x -2 gets u 0 and one at x 2 gets u 1.
        Vector2 shadowOffset = new Vector2(
            (position.x - mAnchorOffset.x) / shadowSize.x,
            (position.z - mAnchorOffset.z) / shadowSize.y);

        float xOffset = shadowSize.x * (shadowAnchor.x - shadowOffset.x);
        float yOffset = shadowSize.y * (shadowAnchor.y - shadowOffset.y);

        // Throws if null; GenerateAlignedMesh substitutes white before calling here.
        Color color = vertexColor.Value;

        for (int i = 0; i < verts.Length; i++)
        {
            colors[i] = color;
            // calculate uv mapping
            float u = (verts[i].x + xOffset)/meshSize.x;
            float v = (verts[i].z + yOffset)/meshSize.y;

            uvs[i] = new Vector2(u, v);
        }

        mCachedMesh.uv = uvs;
        mCachedMesh.colors = colors;
    }

    public void OnDestroy()
    {
        Destroy(mShadow);
    }

    public void SetFlipped(bool flip)
    {
        // Only a change of flip state marks the mesh for rebuilding.
        mDirty |= (mFlipped != flip);
        mFlipped = flip;
    }

    public bool IsFlipped()
    {
        return mFlipped;
    }

    public virtual void SetEnabled(bool val)
    {
        mShadow.SetActive(val);
    }

    protected virtual IEnumerator FadeShadow(FadingInfo info)
    {
        bool fadeIn = info.fadeIn;
        float timePassed = 0;

        if (fadeIn)
        {
            mShadow.SetActive(true);
        }

        // Runs on the scaled frame time; a duration of 0 still waits one frame, then with nonzero
        // frame time jumps straight to full or zero size.
        while (timePassed <= info.duration)
        {
            yield return new WaitForEndOfFrame();
            timePassed += Time.deltaTime;

            float percentage = Mathf.Clamp01(timePassed / info.duration);
            // Only shadowSize changes here; setting mDirty leaves the actual rebuild to the
            // subclass's update.
            shadowSize = new Vector2(
                    info.fadeIn ? mDefaultSize.x * percentage : mDefaultSize.x * (1f - percentage),
                    info.fadeIn ? mDefaultSize.y * percentage : mDefaultSize.y * (1f - percentage));
            mDirty = true;
        }

        mShadow.transform.localScale = Vector3.one;

        // Fade-in ends at the default size with the object active. Fade-out either destroys this
        // whole GameObject, whose OnDestroy removes the mesh object, or just hides it.
        if (!fadeIn)
        {
            if (info.destroyAfterFadeout)
            {
                Destroy(gameObject);
            }
            else
            {
                mShadow.SetActive(false);
            }
        }

        yield break;
    }

    public void SetDirty()
    {
        mDirty = true;
    }

    public Vector2 GetDefaultSize()
    {
        return mDefaultSize;
    }

    void OnDrawGizmosSelected()
    {
        Vector3 center = Vector3.zero;
        // Centre of the same anchored rectangle GenerateAlignedMesh uses: its minimum plus half
        // the size.
        center.x = transform.position.x - shadowSize.x*(shadowAnchor.x - 0.5f) ;
        center.y = transform.position.y;
        center.z = transform.position.z - shadowSize.y*(shadowAnchor.y -0.5f);


        Vector3 size = new Vector3(shadowSize.x, 0.5f, shadowSize.y);
        Gizmos.color = new Color(0, 0, 0, 0.25f);
        Gizmos.DrawCube(center, size);

        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(center, size);
    }
}
