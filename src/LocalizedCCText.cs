using UnityEngine;

/// <summary>
/// Keeps the CCText beside it on the font of the material it is drawn with, so a text whose
/// material is swapped (another language's atlas, a greyed-out look) is laid out with the glyph
/// metrics of that material's font.
/// </summary>
[RequireComponent(typeof(CCText))]
public class LocalizedCCText : MonoBehaviour
{
    private CCText mText;
    private Renderer mRenderer;
    private Material mAppliedMaterial;

    private void Awake()
    {
        mText = GetComponent<CCText>();
        mRenderer = GetComponent<Renderer>();
        Apply();
    }

    private void Start()
    {
        Apply();
    }

    private void LateUpdate()
    {
        if (mRenderer != null && mRenderer.sharedMaterial != mAppliedMaterial) Apply();
    }

    /// <summary>Sets the text's font to the font of its current material.</summary>
    public void Apply()
    {
        if (mText == null || mRenderer == null) return;
        mAppliedMaterial = mRenderer.sharedMaterial;
        if (mAppliedMaterial == null) return;
        CCFont materialFont = BitmapManager.GetFont(mAppliedMaterial);
        if (mText.Font != materialFont) mText.Font = materialFont;
    }
}
