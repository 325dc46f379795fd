/*
 * Runs the intro scene: Start registers this object with the more-games and expansion-file
 * managers, then shows DefaultModule when it exists or otherwise goes straight to the play path.
 * The play path starts Loading at once or waits for an expansion-file callback to start it.
 * Loading plays a timed two-logo sequence by setting a target overlay alpha that Update moves
 * toward, then loads LoadingScene; once it begins, any click or touch skips to that scene.
 */
using miberen;
using galrerel;
using System.Collections;
using UnityEngine;

public class MoreGames : MonoBehaviour, ExpansionFileManager.Delegate, MoreGamesManager.Delegate {

    [SerializeField]
    private Renderer mOverlay = null;
    [SerializeField]
    private SpriteRenderer mLogoTalriTia = null;
    [SerializeField]
    private SpriteRenderer mLogoUnity = null;

    public bool forceSkipExpansionFile = false;

    private float mTargetAlpha = 1f;
    private float mCurrentAlpha = 1f;

    private bool mMoreGamesFinished = false;

    static bool initialized = false;
    /// <summary>
    /// The static flag lets only the first instance start the plugin registry; later instances skip
    /// it but, unlike LibraryDelegate, are not destroyed.
    /// </summary>
    void Awake () {
        if (initialized) return;
        initialized = true;

        PluginRegistry.Startup();
        PluginRegistry.DumpRegistry();

        //praevent disabling of display as this could result in application shutdown through unity itself
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start () {
        MoreGamesManager.Instance.AddDelegate(this);
        MoreGamesManager.Instance.Init();

        ExpansionFileManager.Instance.AddDelegate(this);
        ExpansionFileManager.Instance.Init();

        bool useConnector = MoreGamesManager.Instance.GetModule("DefaultModule") != null;

        if ( useConnector ) {
            MoreGamesManager.Instance.DisplayMoreGames("DefaultModule");
        } else {
            OnPlayButtonClicked("DefaultModule");
        }
    }

    void Update () {
        if ( mMoreGamesFinished ) {
            // touchCount counts any touch still held, not only new ones; StopAllCoroutines halts
            // Loading so it does not load the scene again.
            if ( Input.GetMouseButtonDown(0) || Input.touchCount > 0 ) {
                StopAllCoroutines();
                SceneManager.LoadScene("LoadingScene");
                return;
            }
        }

        // Alpha moves one unit per real second toward the target and stops within 0.005 of it;
        // FadeOut and FadeIn first snap mCurrentAlpha to the opposite end, so each fade takes
        // about a second.
        if ( Mathf.Abs(mTargetAlpha - mCurrentAlpha) <= 0.005f ) return;

        if ( mTargetAlpha == 0 ) {
            mCurrentAlpha -= RealTimesystem.RealDeltaTime;
            mOverlay.material.color = new Vector4(mOverlay.material.color.r, mOverlay.material.color.g, mOverlay.material.color.b, mCurrentAlpha);
        } else {
            mCurrentAlpha += RealTimesystem.RealDeltaTime;
            mOverlay.material.color = new Vector4(mOverlay.material.color.r, mOverlay.material.color.g, mOverlay.material.color.b, mCurrentAlpha);
        }
    }

    #region 3rd-party plugin handling
    /// <summary>
    /// moduleIdentifier is unused; without the skip flag, Loading starts from
    /// OnExpansionFileAvailable once ExpansionFileManager calls it.
    /// </summary>
    public void OnPlayButtonClicked (string moduleIdentifier) {
        if ( forceSkipExpansionFile ) {
            StartCoroutine(Loading());
        } else {
            ExpansionFileManager.Instance.CheckForExpansionFiles();
        }
    }

    public void OnExpansionFileAvailable ( string moduleIdentifier ) {
        StartCoroutine(Loading());
    }
    #endregion

    #region Helper
    IEnumerator Loading() {
        // Set first so a tap can skip the whole sequence. Timeline: the overlay clears from 0.5 s,
        // returns from 2.25 s, the logos swap at 3.75 s while it is opaque, it clears again,
        // returns from 5.5 s, and LoadingScene loads at 6.5 s.
        mMoreGamesFinished = true;

        yield return StartCoroutine(Helper.WaitForRealSeconds(0.5f));

        FadeOut();

        yield return StartCoroutine(Helper.WaitForRealSeconds(1.75f));

        FadeIn();

        yield return StartCoroutine(Helper.WaitForRealSeconds(1.5f));

        Hide(mLogoTalriTia);
        Show(mLogoUnity);

        FadeOut();

        yield return StartCoroutine(Helper.WaitForRealSeconds(1.75f));

        FadeIn();

        yield return StartCoroutine(Helper.WaitForRealSeconds(1f));

        SceneManager.LoadScene("LoadingScene");
    }

    void FadeIn() {
        mCurrentAlpha = 0f;
        mTargetAlpha = 1f;
    }

    void FadeOut() {
        mCurrentAlpha = 1f;
        mTargetAlpha = 0f;
    }

    void Show(SpriteRenderer target) {
        target.color = new Vector4(target.color.r, target.color.g, target.color.b, 1f);
    }

    void Hide(SpriteRenderer target) {
        target.color = new Vector4(target.color.r, target.color.g, target.color.b, 0f);
    }
    #endregion
}
