/*
 * Builds and animates a loading screen under a root object. Awake creates a title, a progress bar
 * and a hint, all scaled to zero, plus a cloud prefab and an environment-specific background
 * loaded from Resources, and makes the overlay opaque white. Callers then drive it through the
 * public methods: StartFadeIn clears the overlay, StartAnimation pops the elements in with
 * staggered bounces, SetProgress moves the bar, FadeOutScreen shrinks the elements while zooming
 * the camera and darkening the overlay, and Remove destroys the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using galrerel;

public class LoadingScreen : MonoBehaviour {
    
    [System.Serializable]
    public class ResourceData {
        public Environments environment;
        [FolderContents("Assets/Resources/Prefabs/Loading", false, ".prefab")]
        public string resourceName = string.Empty;
        public Vector3 position = Vector3.zero;
    }

    [Header("Scene Settings")]
    public Camera loadingCamera;
    public GameObject root;
    public GameObject overlay;
    public ResourceData clouds;
    public ResourceData[] loadingGraphics;

    [Header("Title Settings")]
    public Material loadingTextMaterial;
    
    [Header("Progressbar Settings")]
    public Sprite progressbarFrontA;
    public Sprite progressbarFrontB;
    public Sprite progressbarBack;
    public Material progressBarMaterial;

    [Header("Hint Settings")]
    public Sprite hintBackground;
    public Material hintTextMaterial;

    private GameObject    mClouds;
    private GameObject    mActiveBackground;
    private GameObject    mTitle;
    private GameObject    mHint;
    private ProgressBar   mProgressbar;
    private Material      mOverlayMaterial;
   
    private void Awake () {

        // Renderer.material gives this renderer its own material instance; it starts opaque white
        // so the screen stays covered until FadeInScreen lowers the alpha.
        mOverlayMaterial = overlay.GetComponent<Renderer>().material;
        mOverlayMaterial.color = new Color(1f, 1f, 1f, 1f);

        float titleHeight = 0.225f;
        mTitle = CreateTitle(titleHeight);
        // The z passed is minus the camera's z, a distance that puts the point on the world z = 0
        // plane for a camera looking along +z; with the camera at z = -10 it is 10. Scale zero
        // hides the title until StartAnimation.
        mTitle.transform.position = loadingCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.9f, -loadingCamera.transform.position.z));
        mTitle.transform.localScale = Vector3.zero;

        float progressbarHeight = 0.11f;
        float progressbarOffset = 0.12f;
        mProgressbar = CreateProgressbar(progressbarHeight);
        // The bar's center sits below the title's center by half of each height plus the gap:
        // 0.1125 + 0.055 + 0.12 = 0.2875 world units.
        mProgressbar.transform.position = mTitle.transform.position - new Vector3(0f, titleHeight * 0.5f + progressbarHeight * 0.5f + progressbarOffset, 0f);
        mProgressbar.transform.localScale = Vector3.zero;

        float hintTextMaxHeight = 0.2f;
        mHint = CreateHint(hintTextMaxHeight);
        mHint.transform.position = loadingCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.12f, -loadingCamera.transform.position.z));
        mHint.transform.localScale = Vector3.zero;

        mClouds = (GameObject)Instantiate(Resources.Load<GameObject>(clouds.resourceName));
        mClouds.transform.parent = root.transform;
        mClouds.transform.localPosition = clouds.position;

        ResourceData graphicData = GetLoadingGraphicData();
        mActiveBackground = (GameObject)Instantiate(Resources.Load<GameObject>(graphicData.resourceName));
        mActiveBackground.transform.parent = root.transform;
        mActiveBackground.transform.localPosition = graphicData.position;

        // Counters the graphic's offset so its Background child stays at root's origin: local
        // position is minus the offset divided by the parent scale, so offset (2, 1) at scale 2
        // gives (-1, -0.5), which scales back to (-2, -1).
        Transform background = mActiveBackground.transform.Find("Background");
        if (background != null) {
            Vector2 ratio = new Vector2( 1.0f / mActiveBackground.transform.localScale.x, 1.0f / mActiveBackground.transform.localScale.y );
            background.localPosition = new Vector3( -graphicData.position.x * ratio.x, -graphicData.position.y * ratio.y, background.localPosition.z );
        }

        GoogleAnalyticsHandler.LogView("LOADING_SCENE");
    }

    private GameObject CreateTitle ( float height ) {
        GameObject root = new GameObject("LoadingTextRoot");
        root.transform.parent   = this.root.transform;
        GameObject gameObject   = new GameObject("LoadingText");
        gameObject.transform.parent = root.transform;
        gameObject.transform.localPosition = Vector3.zero;

        CCText text = Helper.CreateText(gameObject, loadingTextMaterial, Language.Get("T_LOADING"));
        text.mesh.RecalculateBounds();
        // Scaling by height over mesh height makes the text exactly height tall; a mesh 0.9 units
        // high with height 0.225 gets scale 0.25.
        text.transform.localScale = Vector3.one * (height / text.mesh.bounds.size.y);

        GameObject colorShadow = Helper.CreateTextShadow(gameObject, loadingTextMaterial, new Vector2(0f, -0.01f), 0f, new Color(20f / 255f, 32f / 255f, 80f / 255f) );
        GameObject blackShadow = Helper.CreateTextShadow(gameObject, loadingTextMaterial, new Vector2(0f, -0.03f), 0f, new Color(0f, 0f, 0f, 0.15f) );

        colorShadow.transform.parent = gameObject.transform;
        blackShadow.transform.parent = gameObject.transform;

        // Moves the black shadow 0.01 further along local z than the colored one, so the two
        // shadows do not share a depth.
        blackShadow.transform.Translate( 0f, 0f, 0.01f );

        return root;
    }

    private ProgressBar CreateProgressbar ( float height ) {
        // Width is the back sprite's aspect ratio, so the bar keeps that ratio: a 4:1 sprite at
        // height 0.11 becomes 0.44 by 0.11.
        float width = progressbarBack.bounds.size.x / progressbarBack.bounds.size.y;
        ProgressBar progressbar = ProgressBar.Create(
            Vector3.zero, new Vector3(height * width, height, 0.1f),
            progressbarBack, progressbarFrontA, progressbarFrontB,
            0, 1, 0, progressBarMaterial, false, false);
        progressbar.transform.parent = this.root.transform;

        return progressbar;
    }

    private GameObject CreateHint (float maxTextHeight) {
        // World width seen by the orthographic camera is twice its size times the screen aspect;
        // size 5 at 1920x1080 gives about 17.8 units.
        float camWidth = loadingCamera.orthographicSize * 2 * (((float)Screen.width) / ((float)Screen.height));
        GameObject root = new GameObject("HintRoot");
        root.transform.parent = this.root.transform;
        GameObject gameObject = new GameObject("HintText");
        string text = Helper.Choose("T_LOADING_HINT_01", "T_LOADING_HINT_02", "T_LOADING_HINT_03", "T_LOADING_HINT_04", "T_LOADING_HINT_05", "T_LOADING_HINT_06", "T_LOADING_HINT_07", "T_LOADING_HINT_08", "T_LOADING_HINT_09", "T_LOADING_HINT_10", "T_LOADING_HINT_11", "T_LOADING_HINT_12", "T_LOADING_HINT_13");

        CCText textRenderer = Helper.CreateText(gameObject, hintTextMaterial, Language.Get(text));

        Popup.FitTextBoxInSpace(textRenderer, camWidth * 0.9f, maxTextHeight, 0.11f);

        // The background spans the full camera width and is 0.1 taller than the fitted text;
        // shifting it by half its width and height centers it on root, with the text raised 0.015
        // above that center.
        StretchBox background = new StretchBox(camWidth, textRenderer.GetComponent<Renderer>().bounds.size.y + (0.1f), 0.2f,
                                hintBackground, progressBarMaterial);
        background.gameObject.transform.parent = root.transform;
        background.gameObject.transform.localPosition = new Vector3(-background.width * 0.5f, -background.height * 0.5f,0f);

        textRenderer.transform.parent = root.transform;
        textRenderer.transform.localPosition = new Vector3(0, 0.015f, -0.1f);

        Helper.CreateTextShadow(gameObject, hintTextMaterial, new Vector2(0f, -0.01f), 0f, new Color(0f, 0f, 0f, 0.15f));
        return root;
    }

    /// <summary>
    /// The progress bar pops in last and ends at 1.9 + 0.33 = 2.23 seconds, inside the 2.75 seconds
    /// returned. The hint scales only vertically.
    /// </summary>
    public float StartAnimation () {
        mClouds.GetComponent<Animator>().SetTrigger("Start");
        mActiveBackground.GetComponent<Animator>().SetTrigger("Start");

        float titleDelay     = 1.2f;
        float hintDelay      = 1.4f;
        float progressbarDelay = 1.9f;

        float fadeInTime = 0.33f;

        float bounceOvershoot = 0.15f;

        StartCoroutine(FadeIn(mTitle,     titleDelay,     fadeInTime, bounceOvershoot, true, true));
        StartCoroutine(FadeIn(mHint, hintDelay, fadeInTime, bounceOvershoot, false, true));
        StartCoroutine(FadeIn(mProgressbar.gameObject, progressbarDelay, fadeInTime, bounceOvershoot, true, true));


        return 2.75f;
    }

    private ResourceData GetLoadingGraphicData () {
        // Candidates come from three tiers: entries tagged with the highlighted environment, then
        // entries tagged kUndefined, then every entry. loadingGraphics needs at least one element,
        // and the integer Random.Range excludes its upper bound, so each candidate index can be
        // picked.
        Environments highlightedEnvironment = EnvironmentsManager.GetHighlightedEnvironment();

        List<int> possibles = new List<int>();

        for ( int i = 0; i < loadingGraphics.Length; i++ ) {
            if ( loadingGraphics[i].environment == highlightedEnvironment ) possibles.Add(i);
        }

        if ( possibles.Count == 0 ) {
            for ( int i = 0; i < loadingGraphics.Length; i++ ) {
                if ( loadingGraphics[i].environment == Environments.kUndefined ) possibles.Add(i);
            }

            if ( possibles.Count == 0 ) {
                for ( int i = 0; i < loadingGraphics.Length; i++ ) {
                    possibles.Add(i);
                }
            }
        }

        return loadingGraphics[possibles[Random.Range(0, possibles.Count)]];
    }

    public float StartFadeIn () {
        // Returns only the fade length; FadeInScreen also waits two frames and 0.3 seconds before
        // it and 0.25 seconds after.
        StartCoroutine(FadeInScreen(0.75f));
        return 0.75f;
    }

    /// <summary>
    /// Scale follows a quarter sine from 0 to 1 + overshoot over the first 80% of duration, then a
    /// quarter cosine back to 1; overshoot 0.15 peaks at 1.15. Unflagged axes stay at 1. The last
    /// step can carry t past duration, so scale is finally set to exactly one.
    /// </summary>
    private IEnumerator FadeIn (GameObject target, float delay, float duration, float overshoot, bool scaleX, bool scaleY) {
        target.transform.localScale = Vector3.zero;
        yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

        float t = 0.0f;
        float bounce = 0.8f;

        while (t < duration) {
            t += RealTimesystem.RealDeltaTime;
            float progress = t / duration;

            float value = 0.0f;

            if ( progress < bounce ) {
                value = Mathf.Sin(progress / bounce * Mathf.PI * 0.5f) * (1f + overshoot);
            } else {
                value = 1 + Mathf.Cos((progress - bounce) / (1f - bounce) * Mathf.PI * 0.5f) * overshoot;
            }

            target.transform.localScale = new Vector3(scaleX ? value : 1f, scaleY ? value : 1f, 1f);
            yield return null;
        }

        target.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Mirror of FadeIn: over the first 20% scale rises from 1 to 1 + overshoot, then falls on a
    /// quarter cosine to 0, and ends set to zero.
    /// </summary>
    private IEnumerator FadeOut (GameObject target, float delay, float duration, float overshoot, bool scaleX, bool scaleY) {
        target.transform.localScale = Vector3.one;
        yield return StartCoroutine(Helper.WaitForRealSeconds(delay));

        float t = 0.0f;
        float bounce = 0.2f;

        while (t < duration) {
            t += RealTimesystem.RealDeltaTime;
            float progress = t / duration;

            float value = 0.0f;

            if ( progress < bounce ) {
                value = 1f + Mathf.Sin(progress / bounce * Mathf.PI * 0.5f) * overshoot;
            } else {
                value = Mathf.Cos((progress - bounce) / (1f - bounce) * Mathf.PI * 0.5f) * (1f + overshoot);
            }

            target.transform.localScale = new Vector3(scaleX ? value : 1f, scaleY ? value : 1f, 1f);
            yield return null;
        }

        target.transform.localScale = Vector3.zero;
    }

    public IEnumerator FadeInScreen ( float duration ) {
        float t = 0.0f;

        yield return null;
        yield return null;
        yield return StartCoroutine(Helper.WaitForRealSeconds(0.3f));

        t = 0.0f;

        while ( t < duration ) {
            // value = 1 + cos(π + π·p/2) eases in from 0 at p = 0 to 1 at p = 1, about 0.29 at p =
            // 0.5, and the overlay alpha is 1 - value; clamping t makes the last frame land
            // exactly on 1.
            t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
            float percentage = t / duration;

            float value = 1f + Mathf.Cos(Mathf.PI + Mathf.PI * percentage * 0.5f);

            mOverlayMaterial.color = new Color(1f, 1f, 1f, 1f - value);

            yield return null;
        }

        yield return StartCoroutine(Helper.WaitForRealSeconds(0.25f));
    }

    public IEnumerator FadeOutScreen ( float duration ) {
        float t = 0.0f;
        float cameraSize = loadingCamera.orthographicSize;

        yield return null;
        yield return null;

        // The element fade-outs start without being awaited, staggered at 0, 0.15 and 0.5 seconds,
        // and overlap the camera zoom that begins after 0.3 seconds.
        StartCoroutine(FadeOut(mTitle,     0.0f, 0.33f, 0.15f, true, true));
        StartCoroutine(FadeOut(mHint, 0.15f, 0.33f, 0.15f, false, true));
        StartCoroutine(FadeOut(mProgressbar.gameObject, 0.5f, 0.33f, 0.15f, true, true));

        yield return StartCoroutine(Helper.WaitForRealSeconds(0.3f));

        t = 0.0f;

        while ( t < duration ) {
            t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
            float percentage = t / duration;

            float value = 1f + Mathf.Cos(Mathf.PI + Mathf.PI * percentage * 0.5f);

            // Same eased value as FadeInScreen: the orthographic size shrinks toward a quarter of
            // its start, zooming in, while a black overlay turns opaque; size 5 ends at 1.25 and
            // is not restored here.
            loadingCamera.orthographicSize = Mathf.Lerp(cameraSize, cameraSize * 0.25f, value);
            mOverlayMaterial.color = new Color(0f, 0f, 0f, value);

            yield return null;
        }

        yield return StartCoroutine(Helper.WaitForRealSeconds(0.25f));
    }

    public void SetProgress(float progress) {
        mProgressbar.SetValue(progress);
    }

    public float GetProgress() {
        return mProgressbar.value;
    }

    public void Remove() {
        // Destroys root and the camera object but only this component, not its GameObject; Destroy
        // takes effect at the end of the frame.
        Destroy(root);
        Destroy(loadingCamera.gameObject);
        Destroy(this);

        Resources.UnloadUnusedAssets();
    }

}
