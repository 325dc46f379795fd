/// <summary>
/// Lesson on putting wood on a campfire that burns low, started by FireDecayHandler on the fire and finished by it when wood is added.
/// </summary>
public class TutorialFireWood : Tutorial
{
    public TutorialFireWood()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_CAMPFIRE_01_WOOD";
            hintType = HintType.kHintWood;
            enqueueOnTargetRemoved = false;
            mOpenShopOnQueueEnd = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_CAMPFIRE_01_WOOD", TutorialElementArrow.Direction.kDown, mTarget, true, 1f, false, false));
            return true;
        }

        return false;
    }
}
