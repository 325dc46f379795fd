/// <summary>
/// Lesson on splitting clouds; until it is done every sheep value stays constrained (FlockSheep.ConstrainValues) and wool does not grow. Chains to the pick flowers lesson.
/// </summary>
public class TutorialSplitClouds : Tutorial
{
    public TutorialSplitClouds()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_CLOUDS_SPLIT_01";
            hintType = HintType.kHintSpecific;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_CLOUDS_SPLIT_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_CLOUDS_SPLIT_02", "tut_split_clouds", 3));
            // No game event finishes this lesson: it is solved once its texts were read.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPickFlowers>(3f);
    }
}
