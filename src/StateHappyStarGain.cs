/*
 * Plays the happy-star animation and lifts the sheep in a small hop. One pooled happy star is
 * spawned above it just after the top of the hop, or in EndState if the state ends before that.
 * The state succeeds only if the full animation time passed, and aborts by input or shop items are
 * blocked during two tutorial stretches.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateHappyStarGain")]
public class StateHappyStarGain : ISheepState
{
    private float mGroundY = 0.0f;
    private float mTimer = 0.0f;
    private float mAnimationDuration = 0.0f;
    private bool mHappyStarSpawned = false;

    public override bool CanBeAborted(AbortType abortType)
    {
        // State aborts are always refused. Input and shop-item aborts are refused after the roll
        // tutorial until the first-happy-star tutorial is done, and again from then until the play
        // tutorial is done. Forced aborts are always allowed.
        switch (abortType)
        {
            case AbortType.kAbortByState:
                return false;
            case AbortType.kAbortByInput:
            case AbortType.kAbortByShopItem:
                TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
                if (tutorialSystem.IsTutorialFinished<TutorialRollSheep>() && !tutorialSystem.IsTutorialFinished<TutorialFirstHappyStar>() ||
                    tutorialSystem.IsTutorialFinished<TutorialFirstHappyStar>() && !tutorialSystem.IsTutorialFinished<TutorialPlay>() )
                {
                    return false;
                }
                return true;
            case AbortType.kAbortForced:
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
        mSheepAnimationController.PlayAnimation(Animations.FullHappyStarGain);
        mAnimationDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullHappyStarGain);
        mTimer = 0.0f;
        // The hop is measured from the height the sheep had on entry.
        mGroundY = transform.position.y;

        float soundTimer = mSheepAnimationController.isBaby ? 0.025f : 0.75f;
        GetComponent<SheepSoundController>().PlaySoundDelayed(SheepSoundController.SheepSoundType.kHappyStarGain, soundTimer, string.Empty);
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mHappyStarSpawned == false)
        {
            SpawnHappyStar(transform.position.y + 0.75f);
        }

        // An end before the clip finished counts as failure, even though the star was still
        // spawned.
        if (mTimer < mAnimationDuration)
        {
            if (OnStateFailed != null)
            {
                OnStateFailed();
            }
        }
        else
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
    }

    void LateUpdate()
    {
        if (HasEnded())
            return;

        mTimer += Time.deltaTime;
        if (mTimer >= mAnimationDuration)
        {
            mSheepStateMachine.EndState();
            return;
        }

        bool isBaby = mSheepAnimationController.isBaby;
        float start = isBaby ? 0.2f : 0.9f;
        float end = isBaby ? (1.0f) : 1.6f;
        float height = isBaby ? 0.5f : 0.65f;

        // Between start and end, the sheep follows half a sine wave. For an adult, mTimer 1.25
        // gives x 0.5 and the full height of 0.65, while both ends give 0.
        if (mTimer >= start && mTimer <= end)
        {
            float x = (mTimer - start) / (end - start);
            float y = Mathf.Sin(x * Mathf.PI) * height;
            Vector3 position = transform.position;
            position.y = mGroundY + y;
            transform.position = position;

            // The star appears once the timer passes the middle of the hop (1.25 for adults, 0.6
            // for babies), 0.75 above the sheep.
            if (mHappyStarSpawned == false && mTimer > (start + end) * 0.5f)
            {
                SpawnHappyStar(position.y + 0.75f);
            }
        }
    }

    private void SpawnHappyStar(float height)
    {
        // Guarded so that LateUpdate and EndState together spawn at most one star.
        if (mHappyStarSpawned)
            return;
        mHappyStarSpawned = true;

        Bounds bounds = GetComponent<Collider>().bounds;
        // Centred on the collider bounds, with a small random x jitter, and moved 0.2 along z.
        Vector3 position = bounds.center;
        position.x += Random.Range(-0.05f, 0.05f);
        position.y = height;
        position.z += 0.2f;

        GameObject happystar = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar, 1, false, true, position);

        TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
        // The new star object is passed to the two happy-star tutorials.
        tutorialSystem.FinishTutorial<TutorialDisrupt>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
        tutorialSystem.ShowTutorial<TutorialFirstHappyStar>(happystar);
        tutorialSystem.ShowTutorial<TutorialHappyStars>(happystar);
    }
}
