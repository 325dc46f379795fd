/// <summary>
/// Shows an arrow, a speech bubble and a board about rolling the target sheep. Solving queues
/// TutorialDisrupt and, if the target is still a sheep, sets its mood to 100.
/// </summary>
public class TutorialRollSheep : Tutorial
{
    public TutorialRollSheep()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_ROLL";
            hintType = HintType.kHintSpecific;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_ROLL_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_ROLL_02", "tut_roll_sheep", 2));
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();
        
        // Queued before the mood change, which is skipped when the target is gone.
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialDisrupt>(3f);
        
        if (mTarget != null)
        {
            FlockSheep sheep = mTarget.GetComponent<FlockSheep>();

            if (sheep != null)
            {
                sheep.mood = 100.0f;
            }
        }
    }
}
