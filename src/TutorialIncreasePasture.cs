/// <summary>
/// Lesson on making the pasture bigger, due when a full pasture turns a new sheep away (FlockManager);
/// its signs appear once it is active, and PastureLimitter finishes it when the pasture is increased.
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
            TutorialElement board = new TutorialElementBoard(this, "T_TUTORIAL_PASTURE_02", string.Empty, 3);
            board.SetCallback(GlobalGameObjects.PastureLimitter.SpawnSigns);
            mTutorialElements.Enqueue(board);
            return true;
        }

        return false;
    }
}
