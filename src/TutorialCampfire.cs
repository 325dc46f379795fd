/// <summary>
/// Lesson on the campfire that keeps sheep warm at night. While it is available the day stops before night (DayController) and no challenge is offered (ChallengeController). Unlocks the campfire and the hot water bottle.
/// </summary>
public class TutorialCampfire : Tutorial
{
    public TutorialCampfire()
    {
    }

    protected override void Init()
    {
        base.Init();
        if (!mTutorialItems.Contains(ItemEnum.ItemCampFire))
        {
            mTutorialItems.Add(ItemEnum.ItemCampFire);
        }
        if (!mTutorialItems.Contains(ItemEnum.ItemHotWaterBottle))
        {
            mTutorialItems.Add(ItemEnum.ItemHotWaterBottle);
        }
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_CAMPFIRE_01_WOOD";
            hintType = HintType.kHintCampfire;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_CAMPFIRE_01_NIGHT"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_CAMPFIRE_03"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_CAMPFIRE_04"));
            // No game event finishes this lesson: it is solved once its texts were read, and the
            // campfire is then in the shop.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Challenges wait for this lesson (ChallengeController), so the first one is offered now.
    /// The plant flowers lesson follows.
    /// </summary>
    public override void OnSolved()
    {
        base.OnSolved();
        GlobalGameObjects.ChallengeController.SkipWaitTime();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPlantFlowers>(3f);
    }

    /// <summary>
    /// A skipped lesson lets the challenges start as a solved one does.
    /// </summary>
    public override void OnSkip()
    {
        base.OnSkip();
        GlobalGameObjects.ChallengeController.SkipWaitTime();
    }
}
