/*
 * Builds a flock-size HUD at runtime: a progress bar, an icon and a number with a shadow, all
 * under one root that is scaled by screen density. A FlockManager event updates the number and the
 * bar fraction. The root slides between a visible spot at the upper right and a hidden spot past
 * the right edge. Hide and show requests are counted, so nested pairs must balance before the
 * display shows again. Both positions are recomputed when the ads config switches ads on or off.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// displays the current amount of flocked sheeps. Also shows the maximum value in a progress bar.
/// </summary>
public class FlockSizeDisplay : MonoBehaviour
{
    private GameObject mRoot;

    private CCText mSheepAmountDisplay;
    private CCText mSheepAmountDisplayShadow;

    public Sprite icon;
    private ProgressBar mProgressbar;
    public Material textMaterial;
    public Material textShadowMaterial;
    public CCFont textFont;
    public Sprite progressbarForegroundA;
    public Sprite progressbarForegroundB;
    public Sprite progressbarBackground;
    public Material progressbarMaterial;
    private static readonly Vector2 PROGRESSBAR_SIZE = new Vector2(0.525f, 0.088f);

    private FlockManager mFlock;

    private SpriteRenderer mIconRenderer;

    /// <summary>
    /// Number of DisableFlocksizeDisplay calls not yet matched by EnableFlocksizeDisplay; the
    /// display is only visible at zero.
    /// </summary>
    private int mHideCounter;
    private Vector3 mPositionVisible = Vector3.zero;
    private Vector3 mPositionHidden = Vector3.zero;
    /// <summary>
    /// The slide coroutine that is running, or null; MoveDisplay uses it to avoid starting a second
    /// one.
    /// </summary>
    private IEnumerator mMoveAction;
    private const float HEIGHT = 0.22f;

    void Start()
    {
        mRoot = new GameObject("FlockDisplayRoot");

        //add progressbar
        mProgressbar = ProgressBar.Create(mRoot.transform.position,
                                          PROGRESSBAR_SIZE,
                                          progressbarBackground,
                                          progressbarForegroundA,
                                          progressbarForegroundB,
                                          0.0f, 1.0f, 0.5f,
                                          progressbarMaterial);
        mProgressbar.transform.parent = mRoot.transform;
        mProgressbar.transform.localPosition = Vector3.zero;

        mProgressbar.SetLayer(LayerMask.NameToLayer("UI"));
        mProgressbar.SetDepth(0.0f, 0.1f, 0.05f);

        var iconObject = new GameObject("FlockSizeIcon");
        iconObject.layer = LayerMask.NameToLayer("UI");
        mIconRenderer = iconObject.AddComponent<SpriteRenderer>();
        mIconRenderer.sprite = icon;
        iconObject.transform.parent = mRoot.transform;

        // Scales the icon to HEIGHT in root space, for example a sprite 0.44 units tall gets scale
        // 0.5.
        iconObject.transform.localScale = Vector3.one * (HEIGHT / icon.bounds.size.y);
        // Centres the icon on the left end of the bar.
        iconObject.transform.localPosition = new Vector3(-PROGRESSBAR_SIZE.x * 0.5f, 0.0f, -0.1f);

        //add text
        GameObject textObject = new GameObject("FlockSize_Text");
        mSheepAmountDisplay = Helper.CreateText(textObject, textMaterial, "0");
        mSheepAmountDisplay.Font = textFont;
        mSheepAmountDisplay.Alignment = CCText.AlignmentMode.Center;
        mSheepAmountDisplay.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        mSheepAmountDisplay.transform.localScale = Vector3.one * 0.15f;
        textObject.layer = LayerMask.NameToLayer("UI");
        textObject.transform.parent = mRoot.transform;
        textObject.transform.localPosition = new Vector3(0.0f, 0.01f, -0.2f);

        GameObject textShadow = Helper.CreateTextShadow(textObject, textShadowMaterial, new Vector2(0.0f, -0.02f));
        mSheepAmountDisplayShadow = textShadow.GetComponent<CCText>();
        mSheepAmountDisplayShadow.Font = textFont;

        // Local offsets of all children scale with density too.
        mRoot.transform.localScale = Vector3.one * ScreenData.densityScale;

        mFlock = GlobalGameObjects.FlockManager;
        // Until the first event the text keeps its initial "0".
        mFlock.OnSheepAmountChanged += OnSheepAmountChanged;

        // Must come after the icon renderer exists, because both target positions use its bounds.
        UpdateTargetPosition();

        Config.OnAdsDisabled += UpdateTargetPosition;
        Config.OnAdsEnabled += UpdateTargetPosition;
    }

    private void UpdateTargetPosition()
    {
        Vector3 pos = ScreenHelper.GetScreenUpperRightCorner(true, false);
        Vector3 posHidden = ScreenHelper.GetScreenUpperRightCorner(false, true);

        // Puts the bar centre half the bar width plus 0.05 left of the corner, 0.3125 units at
        // density 1.
        mPositionVisible = new Vector3(pos.x - (PROGRESSBAR_SIZE.x * 0.5f + 0.05f) * ScreenData.densityScale,
                                    pos.y - mIconRenderer.bounds.extents.y - 0.08f,
                                    -0.25f);
        // Pushes the group past the right edge by half the bar plus the icon width and a margin,
        // so nothing stays on screen.
        mPositionHidden = new Vector3(posHidden.x + (PROGRESSBAR_SIZE.x * 0.5f + mIconRenderer.bounds.size.x + 0.05f) * ScreenData.densityScale,
                                    pos.y - mIconRenderer.bounds.extents.y - 0.08f,
                                    -0.25f);

        // Snaps without animating, so a recomputation while hidden keeps the display hidden.
        if (mHideCounter == 0)
        {
            mRoot.transform.position = mPositionVisible;
        }
        else
        {
            mRoot.transform.position = mPositionHidden;
        }
    }

    void OnDestroy()
    {
        if (mFlock != null)
        {
            mFlock.OnSheepAmountChanged -= OnSheepAmountChanged;
        }
        // Static events would otherwise keep calling into this destroyed component.
        Config.OnAdsDisabled -= UpdateTargetPosition;
        Config.OnAdsEnabled -= UpdateTargetPosition;
    }

    /// <summary>
    /// Called whenever the amount of sheeps in the flock got changed to update the display.
    /// </summary>
    private void OnSheepAmountChanged()
    {
        var s = mFlock.GetSheepCount().ToString();
        mSheepAmountDisplay.Text = s;
        mSheepAmountDisplayShadow.Text = s;
        // Fill fraction of the current count over maxSheep, for example 15 of 60 gives 0.25.
        mProgressbar.SetValue(mFlock.GetSheepCount() / (float)mFlock.maxSheep);
    }

    public float GetHeight()
    {
        // A fixed value, half of HEIGHT, with no density scaling.
        return 0.11f;
    }

    public void EnableFlocksizeDisplay()
    {
        // Clamped at zero, so extra show calls cannot cancel later hide calls.
        mHideCounter = Mathf.Max(mHideCounter - 1, 0);
        MoveDisplay();
    }

    public void DisableFlocksizeDisplay()
    {
        mHideCounter++;
        MoveDisplay();
    }

    private void MoveDisplay()
    {
        // A running coroutine reads mHideCounter every frame, so it turns around on its own when
        // the counter changes mid-slide.
        if (mMoveAction == null)
        {
            mMoveAction = UpdateVisibility();
            StartCoroutine(mMoveAction);
        }
    }

    private IEnumerator UpdateVisibility()
    {
        float speed = 2f;
        // The loop waits a frame first and ends once x reaches or passes either end; the clamps
        // set x exactly to an end, which satisfies that exit.
        do
        {
            yield return null;
            if (mHideCounter > 0)
            {
                // Moves at speed world units per second of RealTimesystem.RealDeltaTime.
                mRoot.transform.position += Vector3.right * RealTimesystem.RealDeltaTime * speed;
                if (mRoot.transform.position.x > mPositionHidden.x)
                {
                    mRoot.transform.position = mPositionHidden;
                }
            }
            else
            {
                mRoot.transform.position += Vector3.left * RealTimesystem.RealDeltaTime * speed;
                if (mRoot.transform.position.x < mPositionVisible.x)
                {
                    mRoot.transform.position = mPositionVisible;
                }
            }
        } while (mRoot.transform.position.x > mPositionVisible.x && mRoot.transform.position.x < mPositionHidden.x);

        // Clearing the handle lets the next MoveDisplay start a new slide.
        mMoveAction = null;
    }
}
