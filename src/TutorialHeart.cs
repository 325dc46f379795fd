/// <summary>
/// Lesson on the health of a sheep: hearts heal it. Until it is done adult sheep keep their health constrained and babies do not seek love. Chains to the love lesson.
/// </summary>
public class TutorialHeart : Tutorial
{
    public TutorialHeart()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_HEART";
            hintType = HintType.kHintSpecific;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_FLOWERS_02"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_FLOWERS_03"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_FLOWERS_04", "tut_partner", 3));
            // No game event finishes this lesson: it is solved once its texts were read.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialLove>(3f);
    }
}
