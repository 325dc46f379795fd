/*
 * Draws the experience bar and the level bubble at the top centre of the screen, and slides them
 * on and off screen. Init builds the bar and the bubble prefab once, either from Start or from the
 * first MoveOutOfScreen call. OnExperienceChanged refreshes the bar. After a level up it holds the
 * bar full until ReleaseProgressbar is called, which the bubble's ExperienceDisplayAnimation does
 * from LateUpdate. Hide requests are counted, so only the first hide and the matching last show
 * start a 0.25 s slide coroutine. A change in ad visibility cancels any slide and snaps the
 * display to its target position.
 */
using UnityEngine;
using System.Collections;

using DarkTonic.MasterAudio;

public class ExperienceDisplay : MonoBehaviour
{
    public Sprite ExperienceBarFrontA;
    public Sprite ExperienceBarFrontB;
    public Sprite ExperienceBarBack;
    public Sprite ExperienceBubbleWithShadow;
    public Material Material;
    public float ExperienceBarHeight = 0.1f;
    public GameObject bubblePrefab;

    private ProgressBar mProgressBar;
    private ExperienceDisplayAnimation mBubble = null;
    private CCText mLevelText = null;
    private float mCollectedTimer = 0f;
    private bool mBlockProgressbar = false;
    private bool mIsOutOfScreen = false;
    private bool mInitialized = false;
    /// <summary>
    /// Number of outstanding hide requests; MoveOutOfScreen(true) and MoveOutOfScreen(false) must
    /// be paired.
    /// </summary>
    private int mHideCounter = 0;
    private IEnumerator mMoveAction = null;

    /// <summary>
    /// Set in Init from the bubble's front sprite bounds. It is zero before Init, which changes the
    /// positions GetTargetPosition returns.
    /// </summary>
    private Vector3 mBubbleSize = Vector3.zero;
    public Sprite expParticles;

    private void Init()
    {
        // Both Start and MoveOutOfScreen call Init, and this guard keeps the density scaling and
        // the object creation from happening twice.
        if( mInitialized )
            return;

        mInitialized = true;

        Vector3 screenLowerLeft = ScreenHelper.GetScreenLowerLeftCorner();
        Vector3 screenUpperRight = ScreenHelper.GetScreenUpperRightCorner();
            
        transform.position = new Vector3( ( screenLowerLeft.x + screenUpperRight.x ) * 0.5f, screenUpperRight.y, 0f );

        // Scaled in place, so it is safe only because Init runs once.
        ExperienceBarHeight *= ScreenData.densityScale;
        
        Vector3 progressBarSize = new Vector3( 1f, ExperienceBarHeight, 0f );
        mProgressBar = ProgressBar.Create( Vector3.zero, progressBarSize, ExperienceBarBack, ExperienceBarFrontA, ExperienceBarFrontB, 0f, 1f, 0f, this.Material, false, false, new Vector3( 0f, 0.005f, 0f ) );
        mProgressBar.transform.parent = this.transform;
        mProgressBar.SetDepth( 0f, 0.1f, 0.05f );
        mProgressBar.SetLayer( LayerMask.NameToLayer( "UI" ) );

        GameObject bubbleObject = GameObject.Instantiate( bubblePrefab ) as GameObject;
        bubbleObject.transform.parent = this.transform;
        mBubble = bubbleObject.GetComponent<ExperienceDisplayAnimation>();
        mLevelText = bubbleObject.GetComponentInChildren<CCText>();
        mBubble.Init( this );

        mBubbleSize = bubbleObject.transform.FindChild( "ExpBubbleFront" ).GetComponent<SpriteRenderer>().bounds.size;

        // The bar is 1 unit wide, so the bubble sits at its left end; the bar is shifted right by
        // a quarter of the bubble width. The different z values keep the bubble and the bar at
        // separate depths.
        bubbleObject.transform.localPosition = new Vector3( -( progressBarSize.x * 0.5f ), 0f, -1.25f );
        mProgressBar.transform.localPosition = new Vector3( mBubbleSize.x * 0.25f, 0f, -0.75f );

        this.transform.position = GetTargetPosition( mIsOutOfScreen );

        // Syncs the bar with the player's current experience as soon as the display exists.
        OnExperienceChanged( false );
        
        // These subscriptions are removed again in OnDestroy.
        Config.OnAdsDisabled += this.OnAdsVisibilityChanged;
        Config.OnAdsEnabled += this.OnAdsVisibilityChanged;
    }

    private void Start()
    {
        Init();
    }

    private void OnDestroy()
    {
        Config.OnAdsDisabled -= this.OnAdsVisibilityChanged;
        Config.OnAdsEnabled -= this.OnAdsVisibilityChanged;
    }
    
    private void OnAdsVisibilityChanged()
    {
        // A running slide is stopped so that it cannot overwrite the snapped position on its next
        // frame.
        if( this.mMoveAction != null )
        {
            this.StopCoroutine( this.mMoveAction );
            this.mMoveAction = null;
        }

        this.transform.position = GetTargetPosition( mIsOutOfScreen );
    }

    public void OnExperienceChanged( bool levelUp = false )
    {
        BubbleWiggle();

        // The level-up hold applies only once the bubble exists, that is, after Init.
        if( ( mBubble != null ) && levelUp )
        {
            mBlockProgressbar = true;
        }

        // While the hold is on, the bar shows full; real progress returns after
        // ReleaseProgressbar.
        if( mBlockProgressbar )
            mProgressBar.SetValue( 1f );
        else
            mProgressBar.SetValue( GlobalGameObjects.PlayerStats.GetLevelProgress() );
    }

    public void TriggerLevelUpAnimation()
    {
        mBubble.SetTrigger( "LevelUp" );
        MasterAudio.PlaySound3DAtVector3( "LevelUp", Camera.main.transform.position );
    }

    public void SetProgressBarValue( float value )
    {
        mProgressBar.SetValue( value );
    }

    public void UpdateLevelText()
    {
        mLevelText.Text = GlobalGameObjects.PlayerStats.Level.ToString();
    }

    public void ReleaseProgressbar()
    {
        mBlockProgressbar = false;
    }
    
    private void BubbleWiggle()
    {
        // Each experience gain adds 0.66 to the animator timer, capped at 2. Three quick gains
        // give 1.98, and a fourth caps it at 2.0. Update then counts it back down in real time.
        mCollectedTimer += 0.66f;
        mCollectedTimer = Mathf.Min( mCollectedTimer, 2f );
    }

    public Vector3 GetBubblePosition()
    {
        return mBubble != null ? mBubble.transform.position : Vector3.zero;
    }

    public Vector3 GetBubbleSize()
    {
        return mBubbleSize;
    }

    private void Update()
    {
        if( mBubble != null )
        {
            // The timer decays with unscaled time and stops at -0.01, so it settles just below
            // zero and the animator can tell that it has run out.
            mCollectedTimer = Mathf.Max( mCollectedTimer - RealTimesystem.RealDeltaTime, -0.01f );
            mBubble.SetFloat( "CollectedTimer", mCollectedTimer );
        }
    }
    
    public void MoveOutOfScreen( bool outOfScreen )
    {
        this.Init();
        
        // For example: hide, hide, show, show. The first hide slides out and the second only
        // raises the count to 2. The first show drops the count to 1 without moving, and the
        // second show, seeing 1, slides back in. Shows at a count of 0 are ignored.
        if( outOfScreen )
        {
            if( mHideCounter == 0 )
            {
                if( mMoveAction != null )
                    StopCoroutine( mMoveAction );

                mMoveAction = MoveCoroutine( outOfScreen );
                StartCoroutine( mMoveAction );
            }

            ++mHideCounter;
        }
        else
        {
            if( mHideCounter == 1 )
            {
                if( mMoveAction != null )
                    StopCoroutine( mMoveAction );

                mMoveAction = MoveCoroutine( outOfScreen );
                StartCoroutine( mMoveAction );
            }

            mHideCounter = Mathf.Max( mHideCounter - 1, 0 );
        }
    }

    public Vector3 GetTargetPosition( bool isOutOfScreen )
    {
        float screenOffset = 0.0875f;

        Vector3 screenLowerLeft = ScreenHelper.GetScreenLowerLeftCorner();
        Vector3 screenUpperRight = ScreenHelper.GetScreenUpperRightCorner();
        Vector3 screenUpperRightWithoutAd = ScreenHelper.GetScreenUpperRightCornerWithoutAds( false );

        // When hidden, the bubble centre is half a bubble plus the offset above the screen top
        // edge with ads excluded. When shown, it is the same distance below the full upper edge.
        if( isOutOfScreen )
        {
            return new Vector3( ( screenLowerLeft.x + screenUpperRight.x ) * 0.5f, screenUpperRightWithoutAd.y + mBubbleSize.y * 0.5f + screenOffset, -0.75f );
        }
        else
            return new Vector3( ( screenLowerLeft.x + screenUpperRight.x ) * 0.5f, screenUpperRight.y - mBubbleSize.y * 0.5f - screenOffset, -0.75f );
    }

    private IEnumerator MoveCoroutine( bool outOfScreen )
    {
        float timer = 0f;
        float duration = 0.25f;

        Vector3 currentPos = transform.position;
        // The flag is set before the slide starts, so an ad change in mid-slide snaps to the new
        // target rather than the old one.
        mIsOutOfScreen = outOfScreen;
        Vector3 target = GetTargetPosition( this.mIsOutOfScreen );

        // Linear move over real time. The last step may overshoot 1, but Vector3.Lerp clamps it,
        // and the exact target is set once the loop ends.
        while( timer < duration )
        {
            timer += RealTimesystem.RealDeltaTime;

            transform.position = Vector3.Lerp( currentPos, target, timer / duration );

            yield return new WaitForEndOfFrame();
        }

        transform.position = target;

        yield return null;

        // Cleared only when the slide completes; when a slide is stopped early, the code that
        // stopped it resets or replaces the field.
        mMoveAction = null;
    }
}
