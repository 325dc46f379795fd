/*
 * Sizes the attached camera around an ad banner: the camera keeps the lower part of the screen, a
 * shared black banner camera fills the top strip, and the orthographic size follows the TV layout.
 * It runs on Awake and whenever Config reports ads enabled, ads disabled or a layout change. It
 * unsubscribes those handlers when destroyed.
 */
using UnityEngine;

public class ScreenSizeController : MonoBehaviour
{
	private Camera mCamera;

	protected virtual void Awake()
	{
		Config.OnAdsDisabled += OnAdsDisabled;
        Config.OnAdsEnabled += OnAdsEnabled;
        Config.OnLayoutChanged += OnLayoutChanged;

        mCamera = GetComponent<Camera>();
        CheckForResize(true);
    }

	public void CheckForResize(bool hide = false)
    {
        // hide treats the ad as zero height, which Awake and OnAdsDisabled use to give the full
        // screen back.
        float adHeight = (hide ? 0f : Config.GetAdHeight(true));

        Rect rect = mCamera.rect;
        // Example: a 1000-pixel screen with a 100-pixel ad gives value 0.9 and banner 0.1.
        float value = (Screen.height - adHeight) / (float)Screen.height;
        float banner = 1f - value;

		// The UI camera keeps the full height even while an ad is shown.
		if (adHeight > 0.001f && transform.CompareTag("UI_Camera"))
        {
			value = 1f;
        }

        // The rect and the banner camera are updated only when the height changes.
        if (mCamera.rect.height != value)
        {
            rect.width = 1f;
            rect.height = value;
            rect.x = 0f;
            // y at 0 anchors the viewport to the bottom, leaving the top strip for the banner.
            rect.y = 0f;
            mCamera.rect = rect;
            UpdateBannerCamera(banner);
        }

        float targetOrthographicSize = GetTargetOrthographicSize(Config.IsTvLayout());
        if (mCamera.orthographicSize != targetOrthographicSize)
        {
            mCamera.orthographicSize = targetOrthographicSize;
        }

		ScreenHelper.Recalculate();
    }

    /// <summary>
    /// Static, so every controller shares one banner camera.
    /// </summary>
    private static Camera mBannerCamera = null;

    public void UpdateBannerCamera(float bannerHeight)
    {
        if (bannerHeight < 0.001f)
        {
            if (mBannerCamera != null)
			{
                UnityEngine.Object.Destroy(mBannerCamera.gameObject);
			}
        }
        else
        {
            Rect bannerRect = new Rect();
            bannerRect.x = 0f;
            // Covers the top strip; with banner 0.1, the rect starts at y 0.9.
            bannerRect.y = 1f - bannerHeight;
            bannerRect.width = 1f;
            bannerRect.height = bannerHeight;

            if (mBannerCamera == null)
            {
                GameObject bannerCameraObj = new GameObject("BannerCamera");
                mBannerCamera = bannerCameraObj.AddComponent<Camera>();
                mBannerCamera.clearFlags = CameraClearFlags.SolidColor;
                mBannerCamera.backgroundColor = Color.black;
				// don't render anything on this camera
                mBannerCamera.cullingMask = 0;
				// should be rendered after other cameras
                mBannerCamera.depth = 2;
            }
            mBannerCamera.rect = bannerRect;
        }
    }

	public float GetTargetOrthographicSize(bool tvLayout)
	{
		// tvLayoutBorder widens the view only in TV layout; otherwise the size is 1.
		return tvLayout ? 1f + tvLayoutBorder : 1f;
	}

	public float tvLayoutBorder = 0f;

	private void OnAdsDisabled()
	{
		CheckForResize(true);
	}

	private void OnAdsEnabled()
	{
		CheckForResize();
	}

	private void OnLayoutChanged()
	{
		CheckForResize();
	}

	private void OnDestroy()
	{
		Config.OnAdsDisabled -= OnAdsDisabled;
		Config.OnAdsEnabled -= OnAdsEnabled;
		Config.OnLayoutChanged -= OnLayoutChanged;
	}
}
