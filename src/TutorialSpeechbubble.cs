/// <summary>
/// Points an arrow at a speech bubble popup, angled up-left when the bubble faces left and up-right
/// otherwise, using the popup's own arrow offset.
/// </summary>
public class TutorialSpeechbubble : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            saveTutorialStateActive = false;

            PopupSpeechbubble speechBubble = mTarget.GetComponentInParent<PopupSpeechbubble>();
            if (speechBubble == null) {
                // Start is refused when no PopupSpeechbubble sits on the target or its parents,
                // even though base.OnStart succeeded.
                return false;
            }

            TutorialElementArrow.Direction direction = TutorialElementArrow.Direction.kUpRight;
            if (speechBubble.faceLeft) {
                direction = TutorialElementArrow.Direction.kUpLeft;
            }

            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, direction, mTarget, true, 0.7f, false, false, speechBubble.GetTutorialArrowOffset()));
            canBeSolvedDuringHighlight = true;
            return true;
        }
        return false;
    }
}
