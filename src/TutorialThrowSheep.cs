/// <summary>
/// Shows an arrow, a speech bubble and a board about throwing the target sheep, then queues
/// TutorialRollSheep with 3f once solved. The queue ending alone does not stop this tutorial.
/// </summary>
public class TutorialThrowSheep : Tutorial
{
    public TutorialThrowSheep()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_THROW";
            hintType = HintType.kHintSpecific;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_THROW_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_THROW_02", "tut_throw_sheep", 2));
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialRollSheep>(3f);
    }
}
