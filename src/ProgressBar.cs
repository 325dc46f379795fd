using UnityEngine;

/// <summary>
/// A bar of size.x by size.y centred on its object: a back sprite over the whole bar and a front
/// sprite that covers the share of the bar the value has reached, growing from the left end (from
/// the right end when inverted). An optional second front sprite is the cap at the leading edge of
/// the fill. Values are clamped to [min, max].
/// </summary>
public class ProgressBar : MonoBehaviour
{
    private static GameObject sProgressbarRoot;

    /// <summary>Shared parent of the bars that float over world objects (decay bars).</summary>
    public static GameObject progressbarRoot
    {
        get
        {
            if (sProgressbarRoot == null) sProgressbarRoot = new GameObject("ProgressbarRoot");
            return sProgressbarRoot;
        }
        set { sProgressbarRoot = value; }
    }

    private SpriteRenderer mBack;
    private SpriteRenderer mFront;
    private SpriteRenderer mFrontCap;
    private Vector3 mSize;
    private Vector3 mFrontOffset;
    private float mMin;
    private float mMax = 1f;
    private bool mInvert;
    private float mValue;
    private float mBackDepth;
    private float mFrontDepth = 0.01f;
    private float mCapDepth = 0.02f;

    /// <summary>The current value, within [min, max].</summary>
    public float value
    {
        get { return mValue; }
    }

    public float min { get { return mMin; } }

    public float max { get { return mMax; } }

    /// <summary>The share of the bar that is filled, 0..1.</summary>
    public float fill
    {
        get { return Mathf.Approximately(mMax, mMin) ? 1f : Mathf.Clamp01((mValue - mMin) / (mMax - mMin)); }
    }

    /// <summary>A bar with a fill sprite (frontA) and a cap at the fill's leading edge (frontB).</summary>
    public static ProgressBar Create(Vector3 position, Vector3 size, Sprite back, Sprite frontA, Sprite frontB,
        float min, float max, float start, Material material, bool invert = false, bool flipHorizontal = false,
        Vector3 frontOffset = default(Vector3))
    {
        GameObject go = new GameObject("ProgressBar");
        go.transform.position = position;
        ProgressBar bar = go.AddComponent<ProgressBar>();
        bar.Build(size, back, frontA, frontB, min, max, start, material, invert, flipHorizontal, frontOffset);
        return bar;
    }

    /// <summary>A bar with a single fill sprite.</summary>
    public static ProgressBar Create(Vector3 position, Vector3 size, Sprite back, Sprite front,
        float min, float max, float start, Material material, bool invert = false, bool flipHorizontal = false,
        Vector3 frontOffset = default(Vector3))
    {
        return Create(position, size, back, front, null, min, max, start, material, invert, flipHorizontal, frontOffset);
    }

    private void Build(Vector3 size, Sprite back, Sprite front, Sprite cap, float min, float max, float start,
        Material material, bool invert, bool flipHorizontal, Vector3 frontOffset)
    {
        mSize = size;
        mMin = min;
        mMax = max;
        mInvert = invert;
        mFrontOffset = frontOffset;

        mBack = CreatePart("Back", back, material, flipHorizontal);
        mFront = CreatePart("Front", front, material, flipHorizontal);
        if (cap != null) mFrontCap = CreatePart("FrontCap", cap, material, flipHorizontal);

        FitSprite(mBack, size.x, Vector3.zero, mBackDepth);
        SetValue(start);
    }

    private SpriteRenderer CreatePart(string partName, Sprite sprite, Material material, bool flip)
    {
        GameObject part = new GameObject(partName);
        part.layer = gameObject.layer;
        part.transform.SetParent(transform, false);
        SpriteRenderer r = part.AddComponent<SpriteRenderer>();
        r.sprite = sprite;
        if (material != null) r.sharedMaterial = material;
        r.flipX = flip;
        return r;
    }

    public void SetValue(float newValue)
    {
        mValue = Mathf.Clamp(newValue, Mathf.Min(mMin, mMax), Mathf.Max(mMin, mMax));
        UpdateFront();
    }

    /// <summary>Depth of the back, the fill and the cap: each part sits that far in front of the bar.</summary>
    public void SetDepth(float back, float front, float cap)
    {
        mBackDepth = back;
        mFrontDepth = front;
        mCapDepth = cap;
        FitSprite(mBack, mSize.x, Vector3.zero, mBackDepth);
        UpdateFront();
    }

    /// <summary>Puts the bar and all its parts on a layer.</summary>
    public void SetLayer(int layer)
    {
        gameObject.layer = layer;
        foreach (Transform child in GetComponentsInChildren<Transform>(true))
            child.gameObject.layer = layer;
    }

    private void UpdateFront()
    {
        if (mFront == null) return;
        float f = fill;
        float fillWidth = mSize.x * f;
        float direction = mInvert ? -1f : 1f;
        float startEdge = -direction * mSize.x * 0.5f;

        mFront.enabled = f > 0f;
        FitSprite(mFront, fillWidth, new Vector3(startEdge + direction * fillWidth * 0.5f, 0f, 0f) + mFrontOffset, mFrontDepth);

        if (mFrontCap != null)
        {
            mFrontCap.enabled = f > 0f;
            float capWidth = SpriteAspectWidth(mFrontCap.sprite, mSize.y);
            float leadingEdge = startEdge + direction * fillWidth;
            FitSprite(mFrontCap, capWidth, new Vector3(leadingEdge, 0f, 0f) + mFrontOffset, mCapDepth);
        }
    }

    /// <summary>Scales a part to targetWidth by the bar's height and centres it at center.</summary>
    private void FitSprite(SpriteRenderer part, float targetWidth, Vector3 center, float depth)
    {
        if (part == null) return;
        Vector2 spriteSize = Vector2.one;
        Vector3 spriteCenter = Vector3.zero;
        if (part.sprite != null)
        {
            Bounds b = part.sprite.bounds;
            if (b.size.x > 0f) spriteSize.x = b.size.x;
            if (b.size.y > 0f) spriteSize.y = b.size.y;
            spriteCenter = b.center;
        }
        Vector3 scale = new Vector3(targetWidth / spriteSize.x, mSize.y / spriteSize.y, 1f);
        part.transform.localScale = scale;
        part.transform.localPosition = new Vector3(center.x - spriteCenter.x * scale.x, center.y - spriteCenter.y * scale.y, center.z - depth);
    }

    /// <summary>Width of a sprite shown at the given height with its own proportions.</summary>
    private static float SpriteAspectWidth(Sprite sprite, float atHeight)
    {
        if (sprite == null || sprite.bounds.size.y <= 0f) return atHeight;
        return atHeight * sprite.bounds.size.x / sprite.bounds.size.y;
    }
}
