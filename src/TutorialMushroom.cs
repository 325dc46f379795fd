/*
 * Introduces lightning striking mushrooms. After an arrow and a speech bubble, a board's callback
 * spawns a mushroom and highlights it. Ending by either skip or solve allows gem quests.
 */
using UnityEngine;

public class TutorialMushroom : Tutorial {

    protected override bool OnStart() {
        // Set up before base.OnStart, so the highlight is configured even when start fails.
        InitHighlight("T_TUTORIAL_MUSHROOM_01", TutorialElementArrow.Direction.kDown, 0.5f);
        if (base.OnStart()) {
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_LIGHTNING_01", true));

            TutorialElement board = new TutorialElementBoard(this, "T_TUTORIAL_LIGHTNING_02", "thundercloud hits mushroom", 5);
            board.SetCallback(SpawnMushroom);
            mTutorialElements.Enqueue(board);
            return true;
        }
        return false;
    }

    private void SpawnMushroom() {
        ConsumablesSpawnManager manager = GlobalGameObjects.ConsumablesSpawnManager;
        // Spawns from the manager's mushroom set at a random spot and passes the result to
        // SetHightlight.
        GameObject mushroom = manager.SpawnAtRandomPosition(ref manager.mushrooms, 6, null, true);
        SetHightlight(mushroom);
    }

    private void StartGemQuest() {
        GlobalGameObjects.ChallengeController.AllowGemQuests();
    }

    public override void OnSkip() {
        base.OnSkip();
        StartGemQuest();
    }

    public override void OnSolved() {
        base.OnSolved();
        StartGemQuest();
    }

    public override void OnLoaded() {
        base.OnLoaded();
        // When loaded with no element running and no highlight shown, a mushroom is spawned again
        // so a highlight target exists.
        if (mCurrentElement == null && mDisplayHighlightIndex < 0) {
            SpawnMushroom();
        }
    }
}
