/// <summary>
/// Shows one upward arrow with thunder text on the target and is solved when it ends; no checkmark
/// is shown and the active state isn't saved.
/// </summary>
public class TutorialLightning : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_THUNDER_03", TutorialElementArrow.Direction.kUp, mTarget, true, -0.9f, false, false));
            mSolveOnQueueEnd = true;
            canBeSolvedDuringHighlight = true;
            enqueueOnTargetRemoved = false;
            saveTutorialStateActive = false;
            return true;
        }
        return false;
    }

    public override bool GetShowCheckmark() {
        return false;
    }
}
