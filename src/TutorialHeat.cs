/// <summary>
/// Walks the player through warming a sheep. An arrow shows first, and its callback checks whether
/// the target sheep is freezing. It then queues either a closing speech bubble that solves the
/// tutorial, or a bubble followed by a hot-water-bottle challenge.
/// </summary>
public class TutorialHeat : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            hintText = "T_HINT_COLD";
            hintType = HintType.kHintCold;
            enqueueOnTargetRemoved = false;
            mOpenShopOnQueueEnd = false;
            TutorialElement dot = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false);
            dot.SetCallback(CheckHeat);
            mTutorialElements.Enqueue(dot);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Branches on the heat state at the moment the arrow finishes, not at start, and assumes
    /// mTarget carries a FlockSheep component.
    /// </summary>
    private void CheckHeat() {
        FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
        if (!sheep.heat.isFreezing) {
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_HEAT_01", false));
            mSolveOnQueueEnd = true;
        } else {
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_HEAT_02", false));
            TutorialElementChallenge challengeElement = new TutorialElementChallenge(this, typeof(ChallengeUseHotWaterBottle));
            mTutorialElements.Enqueue(challengeElement);
        }
    }
}
