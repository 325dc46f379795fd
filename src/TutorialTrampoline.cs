/// <summary>
/// Points down at the target and shows a trampoline board whose step count of 3 is kept in
/// mStepCount, with highlight saving and enqueueOnTargetRemoved both turned off.
/// </summary>
public class TutorialTrampoline : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            enqueueOnTargetRemoved = false;
            saveTutorialStateHighlight = false;
            mStepCount = 3;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, mTarget, true, 0.35f, true, false));
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_TRAMPOLINE", "tut_trampolin", mStepCount));
            return true;
        }
        return false;
    }
}
