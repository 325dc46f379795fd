/// <summary>
/// Explains dark clouds with an arrow, a speech bubble and a board. The board's callback runs
/// OnSkip, which resets the cloud target amount to its default, and solving queues the mushroom
/// tutorial.
/// </summary>
public class TutorialThunderCloud : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_THUNDER_01", true));

            TutorialElementBoard boardElement = new TutorialElementBoard(this, "T_TUTORIAL_THUNDER_02", "dark_cloud", 3);
            // OnSkip serves as the callback, so finishing the board also runs base.OnSkip along
            // with the cloud reset.
            boardElement.SetCallback(OnSkip);
            mTutorialElements.Enqueue(boardElement);
            return true;
        }
        return false;
    }

    public override void OnSkip() {
        base.OnSkip();
        Cloud.CloudDensityController controller = GlobalGameObjects.CloudDensityController;
        if (controller != null) {
            controller.cloudTargetAmount = Cloud.CloudDensityController.DEFAULT_CLOUD_AMOUNT;
        }
    }

    public override void OnSolved() {
        base.OnSolved();
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialMushroom>(3.0f);
    }
}
