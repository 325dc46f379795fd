/// <summary>
/// Lesson on trees and wood, queued after the pick flowers lesson; until it is done energy and heat stay constrained. Chains to the campfire lesson.
/// </summary>
public class TutorialTree : Tutorial
{
    public TutorialTree()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_TUTORIAL_TREE_01";
            hintType = HintType.kHintTree;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_03", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_TREE_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_TREE_02", string.Empty, 3));
            // No game event finishes this lesson: it is solved once its texts were read.
            mSolveOnQueueEnd = true;
            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialCampfire>(3f);
    }
}
