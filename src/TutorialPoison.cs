/*
 * Guides curing a poisoned sheep. Start queues an arrow plus elements chosen from the target
 * sheep's poison state, and the arrow's callback discards and rebuilds those elements from the
 * state at that moment. A healthy sheep gets a closing bubble that solves the tutorial; a poisoned
 * one gets a bubble and an herb-eating challenge whose callback spawns a highlighted herb. Skip or
 * solve unlocks the herb seedling shop item.
 */
using UnityEngine;

public class TutorialPoison : Tutorial {

    protected override bool OnStart() {
        InitHighlight("T_TUTORIAL_MUSHROOM_04", TutorialElementArrow.Direction.kDown, 1f);
        if (base.OnStart()) {
            hintText = "T_HINT_POISONED";
            hintType = HintType.kHintPoisoned;
            enqueueOnTargetRemoved = false;
            mOpenShopOnQueueEnd = false;
            TutorialElement dot = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false);
            dot.SetCallback(CheckPoisoned);
            mTutorialElements.Enqueue(dot);
            AddElementsByTargetState();
            return true;
        }
        return false;
    }

    private void CheckPoisoned() {
        // Clears everything still queued, so the elements added at start are replaced rather than
        // duplicated.
        mTutorialElements.Clear();
        AddElementsByTargetState();
    }

    private void AddElementsByTargetState() {
        FlockSheep sheep = mTarget.GetComponent<FlockSheep>();
        if (!sheep.poison.isPoisoned) {
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_MUSHROOM_05", false));
            mSolveOnQueueEnd = true;
        } else {
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_MUSHROOM_02", false));
            TutorialElementChallenge challengeElement = new TutorialElementChallenge(this, typeof(ChallengeEatHerbs));
            challengeElement.SetCallback(SpawnHerbs);
            mTutorialElements.Enqueue(challengeElement);
            // Reset explicitly so a true left by an earlier healthy-branch build doesn't solve the
            // tutorial before the challenge runs.
            mSolveOnQueueEnd = false;
        }
    }

    private void SpawnHerbs() {
        ConsumablesSpawnManager manager = GlobalGameObjects.ConsumablesSpawnManager;
        GameObject herb = manager.SpawnAtRandomPosition(ref manager.herbs, 6, null, true);
        SetHightlight(herb);
    }

    private void UnlockHerbs() {
        ShopItemHolder.GetInstance().GetItem(ItemEnum.ItemHerbSeedling).Unlock(true);
    }

    public override void OnSkip() {
        base.OnSkip();
        UnlockHerbs();
    }

    public override void OnSolved() {
        base.OnSolved();
        UnlockHerbs();
    }

    public override bool GetShowCheckmark() {
        return false;
    }
}
