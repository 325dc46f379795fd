/*
 * Grows a sheep's wool by one size step during a body-size animation. Update advances a timer and
 * plays random in-between growth sounds early on. It calls GrowWool once after a third of the clip
 * and ends the state at the clip's end. A sheep already at maximum wool ends at once; EndState
 * still grows the wool if that had not happened and the wool tutorial is available, and it always
 * reports success.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateGrowWool")]
public class StateGrowWool : ISheepState
{
    protected WoolSizeController mWoolSizeController = null;

    private float mTimer = 0.0f;
    /// <summary>
    /// Set once GrowWool has run, so the wool never grows twice in one state.
    /// </summary>
    private bool mchangedWoolSize = false;
    private float mDuration = 0.0f;

    private float mSoundTimer = 0.0f;

    private SheepSoundController mSound = null;

    private float mGrowPercentage = 0.0f;

    public override bool CanBeAborted(AbortType abortType)
    {
        if (abortType == AbortType.kAbortForced)
        {
            return true;
        }
        else if (abortType == AbortType.kAbortByInput || abortType == AbortType.kAbortByShopItem)
        {
            return true;
        }
        return false;
    }

    protected override void SetEnergyFactor()
    {
        mFlockSheep.energyFactor = 2.0f;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mFlockSheep = GetComponent<FlockSheep>();
        mWoolSizeController = GetComponent<WoolSizeController>();
        mSound = GetComponent<SheepSoundController>();

        mTimer = 0.0f;
        mSheepAnimationController.PlayAnimation(Animations.FullBodySize);
        mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullBodySize);
        // The wool grows once the timer passes 33% of the clip.
        mGrowPercentage = 0.33f;

        // A sheep that is already at maximum size ends right away.
        if (mWoolSizeController.GetWoolSize() == WoolSizeController.WoolSize.kSizeMaximum)
        {
            mSheepStateMachine.EndState();
            return;
        }
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mchangedWoolSize == false)
        {
            TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
            if (tutorialSystem.GetTutorialState<TutorialWool>() == Tutorial.TutorialState.kStateAvailable)
            {
                GrowWool();
            }
        }

        if (OnStateSucceded != null)
        {
            OnStateSucceded();
        }
    }

    void GrowWool()
    {
        mchangedWoolSize = true;
        // Raises the size by one, resets the collected wool counter and picks a sound named after
        // the new phase number.
        mWoolSizeController.SetWoolSize(mWoolSizeController.GetWoolSize() + 1, false);
        GlobalGameObjects.ChallengeController.OnFlockSizeChange();
        mFlockSheep.wool = 0;
        TutorialSystem.GetInstance().ShowTutorial<TutorialWool>(gameObject);

        int growPhase = (int)mWoolSizeController.GetWoolSize();
        string soundName = string.Format("sfx_growing_wool_phase_{0}", growPhase);
        mSound.PlaySound(SheepSoundController.SheepSoundType.kGrow, soundName);
    }

    void Update()
    {
        if (mEnded == true)
            return;

        mTimer += Time.deltaTime;

        if (mTimer >= mDuration)
        {
            if (mSheepStateMachine != null)
            {
                mSheepStateMachine.EndState();
            }
            return;
        }
        else if (mchangedWoolSize == false && mTimer > mDuration * mGrowPercentage)
        {
            // With a 3-second clip, the wool grows after 0.99 seconds and in-between sounds play
            // only before 0.84, so there is a quiet gap between the two.
            GrowWool();
        }
        else if (mchangedWoolSize == false && mTimer < mDuration * (mGrowPercentage - 0.05f))
        {
            mSoundTimer -= Time.deltaTime;
            if (mSoundTimer <= 0.0f)
            {
                // Waits a random 0.5 to 1.5 seconds between in-between sounds.
                mSoundTimer = Random.Range(0.5f, 1.5f);
                mSound.PlaySound(SheepSoundController.SheepSoundType.kGrowBetween, string.Empty);
            }
        }
    }
}
