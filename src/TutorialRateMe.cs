/// <summary>
/// Asks for a rating. It starts only when the dialog manager agrees to show the rate-me dialog, and
/// then a speech bubble's callback opens a yes/no popup. Confirming finishes the tutorial and
/// reports button 0; cancelling fails it and reports button 1. On solve, the target sheep's mood is
/// set to 100.
/// </summary>
public class TutorialRateMe : Tutorial {

    /// <summary>
    /// Identifier sent to the dialog manager both when checking whether to show the dialog and when
    /// reporting the pressed button.
    /// </summary>
    private const string RATE_ME_DIALOG_ID = "RateMeDialog";

    protected override bool OnStart() {
        if (base.OnStart() && miberen.AbstractManager<galrerel.DialogManager, miberen.DialogConnector, galrerel.DialogManager.Delegate>.Instance.CheckShowDialog(galrerel.DialogManager.RequestType.DIALOG_REQUEST_TYPE_DEFAULT, RATE_ME_DIALOG_ID)) {
            canBeSolvedDuringHighlight = true;

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false));
            TutorialElement bubble = new TutorialElementSpeechBubble(this, "T_TUTORIAL_RATEME_01", true);
            bubble.SetCallback(ShowRateMeDialog);
            mTutorialElements.Enqueue(bubble);
            return true;
        }
        return false;
    }

    private void ShowRateMeDialog() {
        PopupQueue.CreatePopup<PopupYesNoText>(new PopupQueue.PopupYesNoTextParameters() {
            CallbackConfirm = () => {
                TutorialSystem.GetInstance().FinishTutorial<TutorialRateMe>(0, false);
                // Confirm also updates the dialog system's popup time before the press is
                // reported.
                GlobalGameObjects.DialogSystem.UpdatePopupTime();
                miberen.AbstractManager<galrerel.DialogManager, miberen.DialogConnector, galrerel.DialogManager.Delegate>.Instance.SendDialogButtonPressed(0, RATE_ME_DIALOG_ID);
            },
            CallbackCancel = () => {
                TutorialSystem.GetInstance().FailTutorial<TutorialRateMe>(true);
                miberen.AbstractManager<galrerel.DialogManager, miberen.DialogConnector, galrerel.DialogManager.Delegate>.Instance.SendDialogButtonPressed(1, RATE_ME_DIALOG_ID);
            },
            Title = galrerel.Language.Get("T_RATING_HEADER"),
            Text = galrerel.Language.Get("T_RATING_TEXT"),
            XpBarVisibility = PopupQueue.Visibility.kHide,
            ShopVisibility = PopupQueue.Visibility.kHide,
            ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
            AddBackgroundPlane = true
        });
        GoogleAnalyticsHandler.LogView("QUIT_GAME_POPUP");
    }

    public override bool GetShowCheckmark() {
        return false;
    }

    public override void OnSolved() {
        base.OnSolved();

        // Both the target and its FlockSheep are checked, so a missing or non-sheep target is
        // skipped.
        if (mTarget != null) {
            FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
            if (sheep != null) {
                sheep.mood = 100f;
            }
        }
    }
}
