/// <summary>
/// Lesson on large puddles that grow flowers; finished by PuddleMeshGenerator when a large puddle is filled. Chains to the split clouds lesson.
/// </summary>
public class TutorialPuddlesLarge : Tutorial
{
    public TutorialPuddlesLarge()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_PUDDLES_LARGE";
            hintType = HintType.kHintPuddle;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PUDDLE_LARGE_01"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PUDDLE_LARGE_02"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_PUDDLE_LARGE_03", "tut_big_waterpuddle", 3));
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialSplitClouds>(3f);
    }
}
