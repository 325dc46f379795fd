/*
 * Teaches picking petals. After an arrow and two speech bubbles, the last bubble's callback
 * selects or spawns a flower, highlights it, allows its harvest and forces investigation of it.
 * Solving queues the tree and rate-me tutorials and clears that forced investigation on all
 * pasture flowers.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialPickFlowers : Tutorial {

    protected override bool OnStart() {
        InitHighlight("T_TUTORIAL_FLOWER_PETALS_01", TutorialElementArrow.Direction.kDown, 1f);
        if (base.OnStart()) {
            hintText = "T_HINT_PICK_FLOWERS";
            hintType = HintType.kHintPickFlowers;
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.35f, true, false));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_FLOWER_PETALS_02", true));

            TutorialElement board = new TutorialElementSpeechBubble(this, "T_TUTORIAL_FLOWER_PETALS_03", true);
            board.SetCallback(SpawnFlower);
            mTutorialElements.Enqueue(board);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the pasture flower with the highest consumeValue among those above half their
    /// maxConsumeValue. For maxConsumeValue 10 and values 4, 7 and 9, only 7 and 9 qualify and 9
    /// wins. With no such flower, a new one is spawned.
    /// </summary>
    private void SpawnFlower() {
        GameObject flower = null;
        Consumable consumable = null;
        float consumeValue = 0;
        List<GameObject> flowers = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower);
        for (int i = 0; i < flowers.Count; i++) {
            consumable = flowers[i].GetComponent<Consumable>();
            if (consumable != null && consumable.consumeValue > consumable.maxConsumeValue * 0.5f) {
                if (flower == null || consumable.consumeValue > consumeValue) {
                    flower = flowers[i];
                    consumeValue = consumable.consumeValue;
                }
            }
        }

        if (flower == null) {
            ConsumablesSpawnManager manager = GlobalGameObjects.ConsumablesSpawnManager;
            flower = manager.SpawnAtRandomPosition(ref manager.flowers, 6, null, true);
        }

        SetHightlight(flower);

        ItemSpawner resource = flower.GetComponent<ItemSpawner>();
        if (resource != null) {
            resource.AllowResourceHarvest();
        }

        consumable = flower.GetComponent<Consumable>();
        if (consumable != null) {
            // forceInvestigate stays set until OnSolved clears it on every flower in the pasture.
            consumable.forceInvestigate = true;
        }
    }

    public override void OnSolved() {
        base.OnSolved();
        // Queues the tree and rate-me tutorials in that order, each with the same 3.0f argument.
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialTree>(3.0f);
        TutorialSystem.GetInstance().EnqueueTutorial<TutorialRateMe>(3.0f);

        // disable forceInvestigate
        List<GameObject> flowers = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kConsumableFlower);
        for (int i = 0; i < flowers.Count; i++) {
            Consumable flower = flowers[i].GetComponent<Consumable>();
            if (flower != null) {
                flower.forceInvestigate = false;
            }
        }
    }

    public override void OnLoaded() {
        base.OnLoaded();
        // Re-creates the highlighted flower on load when no element is running and no highlight is
        // shown.
        if (mCurrentElement == null && mDisplayHighlightIndex < 0) {
            SpawnFlower();
        }
    }
}
