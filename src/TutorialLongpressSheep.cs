/// <summary>
/// Lesson on long pressing a sheep to see its needs, started by FlockSheep when a sheep gets a need.
/// </summary>
public class TutorialLongpressSheep : Tutorial
{
    public TutorialLongpressSheep()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_LONGPRESS_SHEEP_01";
            hintType = HintType.kHintSpecific;
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, mTarget, true, 0.35f, true, false));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LONGPRESS_SHEEP_01"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LONGPRESS_SHEEP_02"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_LONGPRESS_SHEEP_03", "tut_longpress", 3));
            // No game event finishes this lesson: it is solved once its texts were read.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }
}
