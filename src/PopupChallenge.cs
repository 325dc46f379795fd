/*
 * Creates the challenge popup on a new game object and closes it by fading out.
 */
using UnityEngine;

public class PopupChallenge : PopupChallengeBase {

    public static Popup Create(PopupQueue.PopupChallengeParameters param) {
        GameObject popup = new GameObject("Popup_Challenge");
        var challengeAccomplished = popup.AddComponent<PopupChallenge>();
        challengeAccomplished.Create(popup, param, "QUEST_POPUP", param.CallbackRemove);
        return challengeAccomplished;
    }

    public override void ClosePopup() {
        // RemovePopup releases the inputs of the popup's modular handlers and starts the fade-out,
        // so the cancel callback runs before the fade ends.
        PopupChallenge.RemovePopup(gameObject);
        if (mCancelCallback != null) {
            mCancelCallback();
        }
    }
}
