/// <summary>
/// Shows an arrow, a speech bubble and a board about turning the target sheep, tracks three ordered
/// steps, and queues TutorialThrowSheep once solved.
/// </summary>
public class TutorialTurnSheep : Tutorial
{
    public TutorialTurnSheep()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_TURN";
            hintType = HintType.kHintSpecific;
            // Set after base.OnStart because Init resets it to 0; FinishStep reports completion
            // once mSteps reaches 7.
            mStepCount = 3;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_02", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_TURN_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_CHALLENGE_DESC_TURN_SHEEP_SINGLE", "tut_turn_sheep", 2));
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialThrowSheep>(3f);
    }
}
