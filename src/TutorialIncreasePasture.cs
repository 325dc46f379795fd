/// <summary>
/// Lesson on making the pasture bigger; finished by PastureLimitter when the pasture is increased.
/// </summary>
public class TutorialIncreasePasture : Tutorial
{
    public TutorialIncreasePasture()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_PASTURE_01";
            hintType = HintType.kHintIncreasePasture;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PASTURE_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_PASTURE_02", string.Empty, 3));
            return true;
        }

        return false;
    }
}
