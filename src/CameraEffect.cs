/*
 * Draws full-screen color effects and an animated loading caption in front of the camera it sits
 * on. Start builds a quad at the far clip plane carrying effectMaterial and a text object just
 * past the near clip plane, and both stay inactive until used. Flash, FadeToColor and FadeToNormal
 * share one effect slot. CheckNewEffect lets a request through only when its priority is not below
 * the running one, then stops the old coroutine and moves the quad, and each effect coroutine sets
 * the priority back to 0 when it finishes. The loading text has its own coroutine slot, so it can
 * run alongside any effect.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Creates full screen effects.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Camera/CameraEffect")]
public class CameraEffect : MonoBehaviour
{
    /// <summary>
    /// This material should control the full screen effect.
    /// </summary>
    public Material effectMaterial;

    /// <summary>
    /// This material show be used for rendering loading text.
    /// </summary>
    public Material loadingTextMaterial;

    /// <summary>
    /// Quad that shows effectMaterial; Start creates it and parents it to this camera.
    /// </summary>
    private GameObject mEffectPlane;
    /// <summary>
    /// Priority of the running effect; it is 0 when idle, because both effect coroutines reset it
    /// on completion.
    /// </summary>
    private int mCurrentEffectPriority;
    /// <summary>
    /// Running effect coroutine, kept so that a newer effect can stop it.
    /// </summary>
    private IEnumerator mEffectAction;

    private Camera mCamera;

    /// <summary>
    /// Created in Start, so ShowLoadingText and HideLoadingText need Start to have run first.
    /// </summary>
    private CCText mLoadingText;
    /// <summary>
    /// Only one loading-text coroutine runs at a time; both public methods stop this one before
    /// replacing it.
    /// </summary>
    private IEnumerator mLoadingTextAction;

    /// <summary>
    /// Fades the loading text in over fadeDuration real seconds and keeps its dots animating until
    /// HideLoadingText is called.
    /// </summary>
    public void ShowLoadingText(float fadeDuration)
    {
        if (mLoadingTextAction != null)
        {
            StopCoroutine(mLoadingTextAction);
        }
        mLoadingTextAction = LoadingTextAction(true, fadeDuration);
        StartCoroutine(mLoadingTextAction);
    }

    /// <summary>
    /// Fades the loading text out from whatever alpha it has reached, then deactivates it.
    /// </summary>
    public void HideLoadingText(float fadeDuration)
    {
        if (mLoadingTextAction != null)
        {
            StopCoroutine(mLoadingTextAction);
        }
        mLoadingTextAction = LoadingTextAction(false, fadeDuration);
        StartCoroutine(mLoadingTextAction);
    }

    /// <summary>
    /// Drives the fade and the dot animation with real time, so both keep moving while the game's
    /// time scale is paused. When fading in, the loop condition stays true, so the coroutine ends
    /// only when it is stopped; when fading out, it ends once magnitude reaches 0.
    /// </summary>
    private IEnumerator LoadingTextAction(bool fadeIn, float fadeDuration)
    {
        if (fadeIn)
        {
            mLoadingText.gameObject.SetActive(true);
        }

        // The fade resumes from the text's current alpha, so switching between show and hide in
        // the middle of a fade does not jump to fully hidden or fully shown.
        float magnitude = mLoadingText.Color.a;
        float ptsTimer = 0;
        //length of the LOADING + 3 dots
        int maxTextLength = galrerel.Language.Get("T_LOADING").Length + 3;

        while (fadeIn || magnitude > 0)
        {
            // Fading in stops changing alpha once magnitude reaches 1, but the loop keeps running
            // to animate the dots.
            if (!fadeIn || magnitude < 1)
            {
                if (fadeIn)
                {
                    magnitude = Mathf.Min(magnitude + RealTimesystem.RealDeltaTime / fadeDuration, 1);
                }
                else
                {
                    magnitude = Mathf.Max(magnitude - RealTimesystem.RealDeltaTime / fadeDuration, 0);
                }
                Color textColor = mLoadingText.Color;
                // Eases the linear magnitude with a half cosine: magnitude 0 gives alpha 0, 0.25
                // gives about 0.15, 0.5 gives cos(1.5π)·0.5+0.5 = 0.5, and 1 gives 1.
                textColor.a = Mathf.Cos(Mathf.PI + magnitude * Mathf.PI) * 0.5f + 0.5f;
                mLoadingText.Color = textColor;
            }

            ptsTimer += RealTimesystem.RealDeltaTime;
            // About once a second a dot is added; after the text reaches the word plus three dots
            // it resets to the bare word, so a 7-letter word cycles through lengths 8, 9, 10, 7, 8
            // and so on.
            if (ptsTimer > 1)
            {
                if (mLoadingText.Text.Length < maxTextLength)
                {
                    mLoadingText.Text += ".";
                }
                else
                {
                    mLoadingText.Text = galrerel.Language.Get("T_LOADING");
                }
                ptsTimer = 0;
            }
            yield return null;
        }
        // Deactivating only after the loop keeps the text visible until its alpha has reached 0.
        if (!fadeIn)
        {
            mLoadingText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Layout needs the camera, so the effect plane and the loading text exist only after this
    /// runs.
    /// </summary>
    private void Start()
    {
        mCamera = GetComponent<Camera>();
        Vector3 screenLoC = ScreenHelper.GetScreenLowerLeftCorner(false);
        Vector3 screenUrC = ScreenHelper.GetScreenUpperRightCornerWithoutAds(false);
        // The quad is 1×1 unit, so scaling it by the width and height between the lower left
        // corner and the upper right corner without ads makes it cover that area.
        float screenWidth = screenUrC.x - screenLoC.x;
        float screenHeight = screenUrC.y - screenLoC.y;

        //create object for screen effects
        mEffectPlane = GameObject.CreatePrimitive(PrimitiveType.Quad);
        mEffectPlane.name = "EffectPlane";
        mEffectPlane.layer = LayerMask.NameToLayer("UI");
        mEffectPlane.transform.parent = transform;
        // Parked at the far clip plane and inactive; CheckNewEffect moves it just inside a clip
        // plane before any effect shows it.
        mEffectPlane.transform.localPosition = new Vector3(0, 0, mCamera.farClipPlane);
        mEffectPlane.transform.localScale = new Vector3(screenWidth, screenHeight, 0.1f);
        mEffectPlane.GetComponent<Renderer>().sharedMaterial = effectMaterial;
        mEffectPlane.SetActive(false);

        GameObject loadingTextObject = new GameObject("LoadingTextObject");
        loadingTextObject.layer = LayerMask.NameToLayer("UI");
        loadingTextObject.transform.parent = transform;
        // Placed just beyond the near clip plane so that it draws in front of nearly everything
        // this camera renders.
        loadingTextObject.transform.localPosition = new Vector3(0, 0, mCamera.nearClipPlane + 0.005f);
        mLoadingText = Helper.CreateText(loadingTextObject, loadingTextMaterial, galrerel.Language.Get("T_LOADING") + "...");
        mLoadingText.mesh.RecalculateBounds();
        // Scaling by the inverse of the mesh width makes the full text with three dots exactly one
        // unit wide; Width gets a small margin so that the layout does not wrap it.
        mLoadingText.transform.localScale = Vector3.one * (1.0f / mLoadingText.mesh.bounds.size.x);
        mLoadingText.Width = mLoadingText.mesh.bounds.size.x + 0.05f;
        mLoadingText.Alignment = CCText.AlignmentMode.Left;
        // Starts white and fully transparent, which matches magnitude 0 in LoadingTextAction.
        mLoadingText.Color = new Color(1, 1, 1, 0);
        mLoadingText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Gate shared by all three public effect methods. When it returns true the caller must start a
    /// new coroutine into mEffectAction, because the old one has been stopped here.
    /// </summary>
    private bool CheckNewEffect(int priority, bool hideUI = false)
    {
        // A new effect wins if its priority is equal to or higher than the running one.
        if (priority < mCurrentEffectPriority)
        {
            return false;
        }
        mCurrentEffectPriority = priority;

        Vector3 position = mEffectPlane.transform.localPosition;
        // With hideUI the quad sits just past the near clip plane, in front of the UI; otherwise
        // it sits just inside the far clip plane, behind other content.
        if (hideUI)
        {
            position.z = mCamera.nearClipPlane + 0.01f;
        }
        else
        {
            position.z = mCamera.farClipPlane - 0.01f;
        }
        mEffectPlane.transform.localPosition = position;

        // Stops the old effect without its cleanup, so the new effect takes over the material's
        // current color and the plane's active state.
        if (mEffectAction != null)
        {
            StopCoroutine(mEffectAction);
        }
        return true;
    }

    /// <summary>
    /// Show a full screen color for a specific duration. 
    /// </summary>
    /// <param name="color">The color.</param>
    /// <param name="inDuration">Fade in time.</param>
    /// <param name="waitDuration">Wait time.</param>
    /// <param name="outDuration">Fade out time.</param>
    /// <param name="priority">The priority. Interrupt effects with same or lower priority.</param>
    /// <param name="realTime">If set to true, ignore Time.timescale (game pause ect.).</param>
    public void Flash(Color color, float inDuration, float waitDuration, float outDuration, int priority = 1, bool realTime = false, bool hideUI = false)
    {
        // A request that loses the priority check is dropped, not queued.
        if (CheckNewEffect(priority, hideUI))
        {
            mEffectAction = FlashAction(color, inDuration, waitDuration, outDuration, priority, realTime);
            StartCoroutine(mEffectAction);
        }
    }

    /// <summary>
    /// Runs three phases in order: fade in, hold and fade out. A timer goes from 0 to 1 over each
    /// phase's duration, and the part over 1 carries into the next phase. Fade in follows
    /// sin(π·t/2) and fade out follows cos(π·t/2); for example, inDuration 0.5 with a 0.1 s frame
    /// gives t = 0.2 and a weight of sin(0.1π) ≈ 0.31.
    /// </summary>
    private IEnumerator FlashAction(Color color, float inDuration, float waitDuration, float outDuration, int priority, bool realTime)
    {
        mEffectPlane.SetActive(true);
        float timer = 0;
        bool fadeIn = true, fadeOut = false, finished = false;
        Color startColor = new Color(color.r, color.g, color.b, 0);
        while (!finished)
        {
            if (fadeIn)
            {
                timer += (realTime ? RealTimesystem.RealDeltaTime : Time.deltaTime) / inDuration;
                effectMaterial.color = Color.Lerp(startColor, color, Mathf.Sin(Mathf.PI * timer * 0.5f));
            }
            else if (fadeOut)
            {
                timer += (realTime ? RealTimesystem.RealDeltaTime : Time.deltaTime) / outDuration;
                effectMaterial.color = Color.Lerp(startColor, color, Mathf.Cos(Mathf.PI * timer * 0.5f));
            }
            else
            {
                timer += (realTime ? RealTimesystem.RealDeltaTime : Time.deltaTime) / waitDuration;
                effectMaterial.color = color;
            }

            if (timer >= 1)
            {
                timer -= 1;
                // The flag pairs encode the phase: (true, false) is fade in, (false, false) is
                // hold, and (false, true) is fade out.
                if (fadeIn && !fadeOut)
                {
                    fadeIn = false;
                }
                else if (!fadeIn && !fadeOut)
                {
                    fadeOut = true;
                }
                else if (!fadeIn && fadeOut)
                {
                    finished = true;
                }
            }
            yield return null;
        }

        // Leaves the material transparent in the flash color and frees the effect slot for any
        // later request with priority 0 or more.
        effectMaterial.color = startColor;
        mCurrentEffectPriority = 0;
        mEffectPlane.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Fade to another full screen color. Useful for smooth color filter changes.
    /// 
    /// </summary>
    /// <param name="color">The color.</param>
    /// <param name="duration">Duration of fade.</param>
    /// <param name="priority">The priority. Interrupt effects with same or lower priority.</param>
    /// <param name="realTime">If set to true, ignore Time.timescale (game pause ect.).</param>
    public void FadeToColor(Color color, float duration, int priority = 1, bool realTime = false, bool hideUI = false)
    {
        // The fade starts from the material's current color, so an interrupted flash or fade
        // continues from where it stopped.
        if (CheckNewEffect(priority, hideUI))
        {
            mEffectAction = FadeAction(color, duration, realTime);
            StartCoroutine(mEffectAction);
        }
    }

    /// <summary>
    /// Fades to a normal view.
    /// </summary>
    /// <param name="duration">The duration.</param>
    /// <param name="priority">The priority.</param>
    /// <param name="realTime">if set to <c>true</c> [real time].</param>
    public void FadeToNormal(float duration, int priority = 1, bool realTime = false, bool hideUI = false)
    {
        if (CheckNewEffect(priority, hideUI))
        {
            // Keeps the current tint and fades only alpha to 0, which lets FadeAction deactivate
            // the plane at the end.
            Color color = effectMaterial.color;
            color.a = 0;
            mEffectAction = FadeAction(color, duration, realTime);
            StartCoroutine(mEffectAction);
        }
    }

    /// <summary>
    /// Moves the material color from its current value to the target with an ease in and out, where
    /// weight = cos(π+π·p)·0.5+0.5; p = 0.25 gives about 0.15 and p = 0.5 gives 0.5. The timer is
    /// clamped to duration so that the last step lands exactly on p = 1.
    /// </summary>
    private IEnumerator FadeAction(Color color, float duration, bool realTime)
    {
        mEffectPlane.SetActive(true);
        float timer = 0;
        Color startColor = effectMaterial.color;
        while (timer < duration)
        {
            float deltaTime = realTime ? RealTimesystem.RealDeltaTime : Time.deltaTime;
            timer = Mathf.Min(duration, timer + deltaTime);
            float percent = timer / duration;
            effectMaterial.color = Color.Lerp(startColor, color, Mathf.Cos(Mathf.PI + Mathf.PI * percent) * 0.5f + 0.5f);
            yield return null;
        }
        effectMaterial.color = color;
        mCurrentEffectPriority = 0;
        // A target that is not transparent leaves the plane active, holding a color filter until
        // another effect replaces it.
        if (color.a == 0)
        {
            mEffectPlane.SetActive(false);
        }
    }
}
