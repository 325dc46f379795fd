/// <summary>
/// Sets the target sheep's mood to 25, then shows an arrow, two speech bubbles and a challenge
/// element for ChallengeCollectHappystarSingle. Solving unlocks TutorialHappyStars instead of
/// queueing it and raises the sheep's mood to 75; no checkmark is shown.
/// </summary>
public class TutorialPlay : Tutorial
{
    public TutorialPlay()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_PLAY";
            hintType = HintType.kHintPlay;
            FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
            if (sheep != null)
            {
                // Only a sheep target gets the mood change; any other target still gets the steps.
                sheep.mood = 25f;
            }

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PLAY_01"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PLAY_02"));
            mTutorialElements.Enqueue(new TutorialElementChallenge(this, typeof(ChallengeCollectHappystarSingle)));

            return true;
        }

        return false;
    }

    public override bool GetShowCheckmark()
    {
        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        TutorialSystem.GetInstance().UnlockTutorial<TutorialHappyStars>();

        // The target may be gone by the time the tutorial is solved.
        if (mTarget != null)
        {
            FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
            if (sheep != null)
            {
                sheep.mood = 75f;
            }
        }
    }
}
