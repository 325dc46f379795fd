/// <summary>
/// Lesson on small puddles: a rain cloud fills a puddle, which grows grass; finished by PuddleController when a puddle is filled. Chains to the large puddles lesson.
/// </summary>
public class TutorialPuddlesSmall : Tutorial
{
    public TutorialPuddlesSmall()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_PUDDLES_SMALL";
            hintType = HintType.kHintPuddle;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PUDDLE_SMALL_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_PUDDLE_SMALL_02", "tut_small_waterpuddle", 3));
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPuddlesLarge>(3f);
    }
}
