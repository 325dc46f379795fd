/// <summary>
/// Shows one downward arrow with well text on the target, with enqueueOnTargetRemoved and highlight
/// saving turned off.
/// </summary>
public class TutorialWell : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            enqueueOnTargetRemoved = false;
            saveTutorialStateHighlight = false;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_WELL", TutorialElementArrow.Direction.kDown, mTarget, false, 2f, true, false));
            return true;
        }
        return false;
    }
}
