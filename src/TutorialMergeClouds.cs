/// <summary>
/// Shows an arrow, a speech bubble and a board about merging clouds, and raises the cloud
/// controller's target amount to 25 when the controller exists. Solving queues TutorialPuddlesSmall
/// and sets the cloud speed range to 0.05 to 0.15. mSolveOnQueueEnd is not set, so the queue ending
/// does not stop this tutorial.
/// </summary>
public class TutorialMergeClouds : Tutorial
{
    public TutorialMergeClouds()
    {
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            hintText = "T_HINT_MERGE_CLOUDS";
            hintType = HintType.kHintMergeClouds;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_CLOUDS_01"));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_CLOUDS_02", "tut_merge_clouds", 3));

            Cloud.CloudDensityController cloudCtrl = GlobalGameObjects.CloudDensityController;
            if (cloudCtrl != null)
            {
                cloudCtrl.cloudTargetAmount = 25;
            }

            return true;
        }

        return false;
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialPuddlesSmall>(3f);

        GlobalGameObjects.CloudMaster.cloudMaxSpeed = 0.15f;
        GlobalGameObjects.CloudMaster.cloudMinSpeed = 0.05f;
    }
}
