/// <summary>
/// Lesson on shearing, started by StateGrowWool on a sheep whose wool has grown; finished by shearing (ItemScissor, SheepThunderTarget). Unlocks the scissors.
/// </summary>
public class TutorialWool : Tutorial
{
    public TutorialWool()
    {
    }

    protected override void Init()
    {
        base.Init();
        if (!mTutorialItems.Contains(ItemEnum.ItemScissors))
        {
            mTutorialItems.Add(ItemEnum.ItemScissors);
        }
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_WOOL";
            hintType = HintType.kHintScissors;
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, mTarget, true, 0.35f, true, false));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_WOOL_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_WOOL_02", "tut_use_scissor", 3));
            return true;
        }

        return false;
    }
}
