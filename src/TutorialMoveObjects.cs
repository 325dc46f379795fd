/// <summary>
/// Lesson on moving placed objects by long pressing them; queued and finished by PlaceablePropInputHandler,
/// when a bought object is placed and when a placed one is moved.
/// </summary>
public class TutorialMoveObjects : Tutorial
{
    public TutorialMoveObjects()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_LONGPRESS_01";
            hintType = HintType.kHintSpecific;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LONGPRESS_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_LONGPRESS_02", "tut_longpress_item", 3));
            return true;
        }

        return false;
    }
}
