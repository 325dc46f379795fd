/// <summary>
/// Lesson shown when rain puts out a campfire (FireRainTarget): the fire can be lit again.
/// </summary>
public class TutorialReignite : Tutorial
{
    public TutorialReignite()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            enqueueOnTargetRemoved = false;
            mOpenShopOnQueueEnd = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_CAMPFIRE_01", TutorialElementArrow.Direction.kDown, mTarget, true, 1f, false, false));
            // Solved once the player tapped the fire.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }
}
