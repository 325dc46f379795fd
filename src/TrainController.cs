/*
 * Plays train sounds only while the train is being rendered: a gate sound as it crosses a fixed X
 * window, and a random whistle checked at timed intervals.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TrainController : MonoBehaviour {

    private PlaySoundResult mAudioLoop;

    private PlaySoundResult mGateSound;
    private PlaySoundResult mWhistleSound;

    [SerializeField]
    private float mWhistleWait;

    [SerializeField]
    private float mWhitlePropability;

    private float mWhistleWaitCounter;

    protected void Update()
    {
        
    }

    /// <summary>
    /// Unity calls this only while the object is visible to a camera, so the whistle timer below
    /// advances only then.
    /// </summary>
    public void OnWillRenderObject()
    {
        //only play one time when the train is on the intersection
        if (transform.position.x < 18.2f)
        {
            // The gate sound fires only for X strictly between 17.5 and 18.2, and restarts only
            // once the previous one has stopped.
            if (transform.position.x > 17.5f)
            {
                if (mGateSound == null || !mGateSound.ActingVariation.IsPlaying)
                {
                    mGateSound = MasterAudio.PlaySound3DAtVector3("SnowTrain", transform.position, 1.0f, null, 0f, "sfx_snow_train_gate_open_or_close");
                }
            }
        }

        if (mWhistleSound == null || !mWhistleSound.ActingVariation.IsPlaying)
        {
            // The counter keeps growing while a whistle plays, so a check can come right after it
            // ends.
            if (mWhistleWaitCounter >= mWhistleWait)
            {
                mWhistleWaitCounter = 0f;

                // The roll passes with chance about equal to mWhitlePropability: at 0.25 the value
                // must exceed 0.75; failing still resets the counter.
                if ((UnityEngine.Random.Range(0f, 1f) > 1.0f - mWhitlePropability))
                {
                    mWhistleSound = MasterAudio.PlaySound3DFollowTransform("SnowTrain_Whistle", transform);
                }
            }
        }

        mWhistleWaitCounter += Time.deltaTime;
    }
}
