/*
 * Teaches feeding on the hungriest sheep through an arrow, three speech bubbles (the first naming
 * the sheep) and a board. The board's callback spawns grass near the target, highlights it and
 * scrolls the camera toward it. The highlight text and placement are set before the base check, so
 * they are in place for that later highlight. Solving queues TutorialTurnSheep.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFeedSheep : Tutorial
{
    public TutorialFeedSheep()
    {
    }

    protected override bool OnStart()
    {
        InitHighlight("T_TUTORIAL_FLOWERS_01", TutorialElementArrow.Direction.kDown, 1f);

        if (base.OnStart())
        {
            hintText = "T_HINT_EAT";
            hintType = HintType.kHintSpecific;
            // The target must carry a FlockSheep, since its name is read for the first bubble.
            FlockSheep sheep = mTarget.GetComponent<FlockSheep>();

            mTutorialElements.Enqueue(new TutorialElementArrow(this, "T_TUTORIAL_POKE_SHEEP_01", TutorialElementArrow.Direction.kDown, null));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, galrerel.Language.GetStringWithParams(new string[] { "T_TUTORIAL_EAT_01", "name", galrerel.Language.Get(sheep.Name) })));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_EAT_02"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, "T_TUTORIAL_EAT_03"));
            TutorialElement tutorialBoard = new TutorialElementBoard(this, "T_TUTORIAL_EAT_04", "tut_feed_sheep", 3);
            tutorialBoard.SetCallback(SpawnGrass);
            mTutorialElements.Enqueue(tutorialBoard);

            return true;
        }

        return false;
    }

    public override GameObject FindTarget()
    {
        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;

        if (sheeps.Count > 0)
        {
            // The lowest food.value wins; on a tie the earlier sheep in the list is kept.
            FlockSheep hungriestSheep = sheeps[0];

            for (int i = 1; i < sheeps.Count; i++)
            {
                if (sheeps[i].food.value < hungriestSheep.food.value)
                {
                    hungriestSheep = sheeps[i];
                }
            }
            return hungriestSheep.gameObject;
        }

        return null;
    }

    void SpawnGrass()
    {
        ConsumablesSpawnManager spawnManager = GlobalGameObjects.ConsumablesSpawnManager;

        GameObject newConsumable = spawnManager.SpawnAtRandomPosition(ref spawnManager.grass, 6, mTarget.transform, true);

        SetHightlight(newConsumable);

        // Focus camera
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(newConsumable.transform.position);
        Vector3 gotoPoint = screenPoint;

        // Scrolls only when the grass lies beyond world x ±1, placing it at 80% or 20% of the
        // screen width with its screen y kept; on a 1920 px screen, world x 2.5 maps to 1536.
        // Otherwise it returns without moving the camera.
        if (newConsumable.transform.position.x > 1)
        {
            gotoPoint.x = Screen.width * 0.8f;
        }
        else if (newConsumable.transform.position.x < -1)
        {
            gotoPoint.x = Screen.width * 0.2f;
        }
        else
        {
            return;
        }

        GlobalGameObjects.CameraController.ScrollToPoint(newConsumable.transform.position, gotoPoint, 1f);
    }

    public override void OnSolved()
    {
        base.OnSolved();

        TutorialSystem.GetInstance().EnqueueTutorial<TutorialTurnSheep>(3f);
    }
}
