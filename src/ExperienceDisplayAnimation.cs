/*
 * Forwards triggers and float parameters to the experience bubble's Animator. After each frame's
 * update, it drives the experience bar from its public progressBarValue field.
 */
using UnityEngine;

using DarkTonic.MasterAudio;

public class ExperienceDisplayAnimation : MonoBehaviour
{
    private ExperienceDisplay mExperienceDisplay = null;
    private Animator mAnimator = null;

    public float progressBarValue = 0;
    
    public void Init( ExperienceDisplay experienceDisplay )
    {
        mExperienceDisplay = experienceDisplay;
        mAnimator = this.GetComponent<Animator>();
    }

    public void SetTrigger( string trigger )
    {
        mAnimator.SetTrigger( trigger );
    }

    public void SetFloat( string name, float value )
    {
        mAnimator.SetFloat( name, value );
    }

    #region [Event Functions]
    private void LateUpdate()
    {
        // The value is read as a code: 0 or more is shown directly on the bar. Between -1 and 0 it
        // is a fraction of the real progress; for example, -0.5 with progress 0.8 shows 0.4. A
        // value of -1 or below leaves the bar alone.
        if( ( mExperienceDisplay != null ) && ( progressBarValue > -1f ) )
        {
            if( progressBarValue >= 0f )
            {
                mExperienceDisplay.SetProgressBarValue( progressBarValue );
            }
            else
            {
                float progressValue = GlobalGameObjects.PlayerStats.GetLevelProgress();
                mExperienceDisplay.SetProgressBarValue( Mathf.Lerp( 0f, progressValue, -progressBarValue ) );
            }
            
            // Any value below 1, negative ones included, refreshes the level number and lifts the
            // display's full-bar hold. At 1 or more, the bar stays held full.
            if( progressBarValue < 1f )
            {
                mExperienceDisplay.UpdateLevelText();
                mExperienceDisplay.ReleaseProgressbar();
            }
        }
    }
    #endregion
}
