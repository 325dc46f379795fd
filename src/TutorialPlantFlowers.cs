/// <summary>
/// Lesson on planting flower seedlings, queued after the campfire lesson and finished by ItemSeedling when one is planted; until it is done adult sheep keep their love value constrained. Unlocks the flower seedling. Chains to the heart lesson.
/// </summary>
public class TutorialPlantFlowers : Tutorial
{
    public TutorialPlantFlowers()
    {
    }

    protected override void Init()
    {
        base.Init();
        if (!mTutorialItems.Contains(ItemEnum.ItemFlowerSeedling))
        {
            mTutorialItems.Add(ItemEnum.ItemFlowerSeedling);
        }
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_PLANT_FLOWERS_01";
            hintType = HintType.kHintPlantFlowers;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_PLANT_FLOWERS_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_PLANT_FLOWERS_02", "tut_plant_flowers", 3));
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialHeart>(3f);
    }
}
