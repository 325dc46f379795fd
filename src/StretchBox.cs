using UnityEngine;

/// <summary>
/// A box of any size drawn from one sprite as a 9-slice mesh on a GameObject of its own: the four
/// quarters of the sprite become the corners (border wide), the sprite's middle lines stretch over
/// the edges and the centre. The mesh origin is the box's lower-left corner, so the box spans
/// (0,0) to (width,height) in local space. A border larger than half the box shrinks to fit.
/// </summary>
public class StretchBox
{
    private readonly Sprite mSprite;
    private readonly bool mUseVertexColors;
    private readonly MeshFilter mFilter;
    private readonly MeshRenderer mRenderer;
    private readonly Mesh mMesh;
    private float mBorder;
    private Color mColor = Color.white;

    public GameObject gameObject { get; private set; }

    public float width { get; private set; }

    public float height { get; private set; }

    public float border { get { return mBorder; } }

    /// <param name="useVertexColors">True: SetColor tints the mesh's vertex colors and the material
    /// stays shared. False: SetColor sets the color of the renderer's own material instance.</param>
    public StretchBox(float width, float height, float border, Sprite sprite, Material material, bool useVertexColors = false)
    {
        this.width = width;
        this.height = height;
        mBorder = border;
        mSprite = sprite;
        mUseVertexColors = useVertexColors;

        gameObject = new GameObject("StretchBox");
        mFilter = gameObject.AddComponent<MeshFilter>();
        mRenderer = gameObject.AddComponent<MeshRenderer>();
        mRenderer.sharedMaterial = material;

        mMesh = new Mesh();
        mMesh.name = "StretchBox";
        mFilter.sharedMesh = mMesh;
        RecalculateMesh();
    }

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
        RecalculateMesh();
    }

    public void SetColor(Color color)
    {
        mColor = color;
        if (mUseVertexColors)
        {
            mMesh.colors = VertexColors();
        }
        else if (mRenderer != null && mRenderer.sharedMaterial != null)
        {
            mRenderer.material.color = color;
        }
    }

    public Color GetColor()
    {
        return mColor;
    }

    /// <summary>Builds the 4x4 vertex grid and its nine quads for the current size.</summary>
    public void RecalculateMesh()
    {
        float b = Mathf.Max(0f, Mathf.Min(mBorder, Mathf.Min(width, height) * 0.5f));
        float[] xs = { 0f, b, width - b, width };
        float[] ys = { 0f, b, height - b, height };

        Rect uvRect = SpriteUvRect();
        float uMid = (uvRect.xMin + uvRect.xMax) * 0.5f;
        float vMid = (uvRect.yMin + uvRect.yMax) * 0.5f;
        float[] us = { uvRect.xMin, uMid, uMid, uvRect.xMax };
        float[] vs = { uvRect.yMin, vMid, vMid, uvRect.yMax };

        Vector3[] vertices = new Vector3[16];
        Vector2[] uvs = new Vector2[16];
        for (int row = 0; row < 4; row++)
        {
            for (int col = 0; col < 4; col++)
            {
                vertices[row * 4 + col] = new Vector3(xs[col], ys[row], 0f);
                uvs[row * 4 + col] = new Vector2(us[col], vs[row]);
            }
        }

        int[] triangles = new int[9 * 6];
        int t = 0;
        for (int row = 0; row < 3; row++)
        {
            for (int col = 0; col < 3; col++)
            {
                int i = row * 4 + col;
                triangles[t++] = i; triangles[t++] = i + 4; triangles[t++] = i + 5;
                triangles[t++] = i; triangles[t++] = i + 5; triangles[t++] = i + 1;
            }
        }

        Vector3[] normals = new Vector3[16];
        for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back;

        mMesh.triangles = new int[0];
        mMesh.vertices = vertices;
        mMesh.uv = uvs;
        mMesh.normals = normals;
        mMesh.colors = VertexColors();
        mMesh.triangles = triangles;
        mMesh.RecalculateBounds();
    }

    private Color[] VertexColors()
    {
        Color[] colors = new Color[16];
        Color c = mUseVertexColors ? mColor : Color.white;
        for (int i = 0; i < colors.Length; i++) colors[i] = c;
        return colors;
    }

    /// <summary>The sprite's rectangle in its texture, 0..1; the whole texture without a sprite.</summary>
    private Rect SpriteUvRect()
    {
        if (mSprite == null || mSprite.texture == null || mSprite.texture.width <= 0 || mSprite.texture.height <= 0)
            return new Rect(0f, 0f, 1f, 1f);
        Rect r = mSprite.textureRect;
        float tw = mSprite.texture.width;
        float th = mSprite.texture.height;
        return new Rect(r.x / tw, r.y / th, r.width / tw, r.height / th);
    }
}
