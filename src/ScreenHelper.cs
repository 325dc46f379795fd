using UnityEngine;

/// <summary>
/// The screen's corners and size in the world of the UI camera (the main camera when there is no
/// UI camera), at depth 0.
/// considerAds: the top edge is lowered by the height of the ad banner (Config.GetAdHeight), which
/// covers the top of the screen.
/// inside: in the TV layout the camera shows a border around the playing area (its orthographic
/// size grows by the ScreenSizeController's tvLayoutBorder); inside corners are those of the area
/// within that border, the others those of the whole screen. Outside the TV layout both agree.
/// The corners are computed on every call, so they follow camera and ad changes at once.
/// </summary>
public static class ScreenHelper
{
    public static Vector3 GetScreenLowerLeftCorner(bool inside = true)
    {
        Vector3 lowerLeft, upperRight;
        GetCorners(false, inside, out lowerLeft, out upperRight);
        return lowerLeft;
    }

    public static Vector3 GetScreenUpperRightCorner(bool considerAds = true, bool inside = true)
    {
        Vector3 lowerLeft, upperRight;
        GetCorners(considerAds, inside, out lowerLeft, out upperRight);
        return upperRight;
    }

    /// <summary>The upper right corner with the top edge at the top of the screen, ad or not.</summary>
    public static Vector3 GetScreenUpperRightCornerWithoutAds(bool inside = true)
    {
        return GetScreenUpperRightCorner(false, inside);
    }

    /// <summary>
    /// absolute: the upper right corner of the whole screen; current: the one of the area in use,
    /// inside the TV border and below the ad banner.
    /// </summary>
    public static void GetUpperRightScreenCorner(out Vector3 absolute, out Vector3 current)
    {
        absolute = GetScreenUpperRightCorner(false, false);
        current = GetScreenUpperRightCorner(true, true);
    }

    public static float GetScreenWorldWidth()
    {
        return GetScreenUpperRightCorner(true, true).x - GetScreenLowerLeftCorner(true).x;
    }

    public static float GetScreenWorldHeight(bool considerAds = true)
    {
        return GetScreenUpperRightCorner(considerAds, true).y - GetScreenLowerLeftCorner(true).y;
    }

    /// <summary>
    /// Called after the cameras changed. The corners are computed on every call from the camera
    /// and Config, so there is nothing kept to refresh.
    /// </summary>
    public static void Recalculate()
    {
    }

    //===================================================================================
    // COMPUTATION
    //===================================================================================
    private static Camera GetCamera()
    {
        Camera ui = GlobalGameObjects.UICamera;
        return ui != null ? ui : Camera.main;
    }

    private static void GetCorners(bool considerAds, bool inside, out Vector3 lowerLeft, out Vector3 upperRight)
    {
        Camera camera = GetCamera();
        if (camera == null)
        {
            lowerLeft = Vector3.zero;
            upperRight = new Vector3(Screen.width, Screen.height, 0f);
            return;
        }

        Vector3 outerLowerLeft = ScreenToWorld(camera, 0f, 0f);
        Vector3 outerUpperRight = ScreenToWorld(camera, Screen.width, Screen.height);
        lowerLeft = outerLowerLeft;
        upperRight = outerUpperRight;

        if (inside)
        {
            float shrink = InsideShrink(camera);
            Vector3 center = (outerLowerLeft + outerUpperRight) * 0.5f;
            lowerLeft = center + (outerLowerLeft - center) * shrink;
            upperRight = center + (outerUpperRight - center) * shrink;
        }

        if (considerAds && Screen.height > 0)
        {
            float adHeight = Mathf.Clamp(Config.GetAdHeight(true), 0f, Screen.height);
            float adTop = ScreenToWorld(camera, Screen.width, Screen.height - adHeight).y;
            upperRight.y = Mathf.Min(upperRight.y, adTop);
        }

        lowerLeft.z = 0f;
        upperRight.z = 0f;
    }

    /// <summary>Share of the camera's view that lies inside the TV border (1 outside the TV layout).</summary>
    private static float InsideShrink(Camera camera)
    {
        if (!camera.orthographic || camera.orthographicSize <= 0f || !Config.IsTvLayout()) return 1f;
        ScreenSizeController sizeController = camera.GetComponent<ScreenSizeController>();
        if (sizeController == null) return 1f;
        float border = Mathf.Clamp(sizeController.tvLayoutBorder, 0f, camera.orthographicSize);
        return (camera.orthographicSize - border) / camera.orthographicSize;
    }

    /// <summary>The world point at a screen pixel, one unit in front of the camera.</summary>
    private static Vector3 ScreenToWorld(Camera camera, float x, float y)
    {
        return camera.ScreenToWorldPoint(new Vector3(x, y, camera.nearClipPlane + 1f));
    }
}
