/// <summary>
/// Lesson on love between sheep; until it is done babies do not grow up and sheep needs do not start the long press lesson. Chains to the thunder cloud lesson.
/// </summary>
public class TutorialLove : Tutorial
{
    public TutorialLove()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_FLOWERS_05";
            hintType = HintType.kHintSpecific;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_FLOWERS_06"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_FLOWERS_05", "tut_love", 3));
            // No game event finishes this lesson: it is solved once its texts were read.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialThunderCloud>(3f);
    }
}
