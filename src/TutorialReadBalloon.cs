/// <summary>
/// Shows one upward arrow with balloon text on the target and is solved when it ends; no checkmark
/// is shown and highlight state isn't saved.
/// </summary>
public class TutorialReadBalloon : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_BALLOONS", TutorialElementArrow.Direction.kUp, mTarget, true, -0.9f, false, false));
            mSolveOnQueueEnd = true;
            canBeSolvedDuringHighlight = true;
            saveTutorialStateHighlight = false;
            return true;
        }
        return false;
    }

    public override bool GetShowCheckmark() {
        return false;
    }
}
