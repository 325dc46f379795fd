/*
 * Drives a puddle that, after a delay, spawns one grass or flower plant at ground height beneath
 * it and then shrinks. Start and Reset each schedule a single spawn. The delay is a fixed 4
 * seconds while the small-puddle tutorial is active, otherwise a random time between the min and
 * max. After one spawn, or a ForbidSpawn call, nothing more spawns until Reset.
 */
using UnityEngine;
using System.Collections;

public class PuddleController : MonoBehaviour, IResetable {

    public float minTimeToSpawnObject;
    public float maxTimeToSpawnObject;
    public float flowerSpawnProbability;

    float tutorialTimeToSpawnObject = 4f;
    private bool mCanSpawnObjects = true;
    private WorldGenerator mWorldgen;

    void Start() {
        if (TutorialSystem.GetInstance().IsTutorialActive<TutorialPuddlesSmall>()) {
            StartCoroutine(SpawnObjectInSeconds(tutorialTimeToSpawnObject));
        } else {
            // Random.value lies in [0, 1]; for example, min 10, max 20 and value 0.3 give 10 + 10
            // × 0.3 = 13 seconds.
            StartCoroutine(SpawnObjectInSeconds(minTimeToSpawnObject + (maxTimeToSpawnObject - minTimeToSpawnObject) * Random.value));
        }

        // Setting this after the coroutine starts works because the coroutine yields at its wait
        // before it can reach SpawnObject.
        mWorldgen = GlobalGameObjects.WorldGenerator;
    }

    IEnumerator SpawnObjectInSeconds(float time) {
        yield return new WaitForSeconds(time);
        // Checked after the wait, so a ForbidSpawn during the delay cancels the spawn.
        if (mCanSpawnObjects) {
            SpawnObject();
        }
    }

    void SpawnObject() {
        // Flowers are possible only once the small-puddle tutorial has finished. Until then grass
        // is always chosen, and SpawnGrass finishes that tutorial.
        if (Random.value < flowerSpawnProbability && TutorialSystem.GetInstance().IsTutorialFinished<TutorialPuddlesSmall>()) {
            SpawnFlower();
        } else {
            SpawnGrass();
        }

        // Blocks any later spawn until Reset.
        mCanSpawnObjects = false;
        GetComponent<PuddleMeshGenerator>().Shrink();
    }

    void SpawnGrass() {
        TutorialSystem.GetInstance().FinishTutorial<TutorialPuddlesSmall>();

        Vector3 spawnPos = transform.position;
        spawnPos.y = mWorldgen.GetGroundHeight(transform.position);
        GameObject grassObject = mWorldgen.SpawnGrass(spawnPos, false);
        // Challenge progress counts only when the world generator actually returned a plant.
        if (grassObject != null) {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeGrowGrass>(1, position: transform.position + Checkmark.OFFSET_PLANT);
        }
    }

    void SpawnFlower() {
        Vector3 spawnPos = transform.position;
        spawnPos.y = mWorldgen.GetGroundHeight(transform.position);
        GameObject flowerObject = mWorldgen.SpawnFlower(spawnPos, false);
        if (flowerObject != null) {
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeGrowFlowers>(1, position: transform.position + new Vector3(0, 1, 0));
        }
    }

    public void ForbidSpawn() {
        mCanSpawnObjects = false;
    }

    public void Reset () {
        mCanSpawnObjects = true;
        // Cancels a pending wait so that only the newly scheduled spawn can fire.
        StopAllCoroutines ();
        if (TutorialSystem.GetInstance().IsTutorialActive<TutorialPuddlesSmall>()) {
            StartCoroutine(SpawnObjectInSeconds(tutorialTimeToSpawnObject));
        } else {
            StartCoroutine(SpawnObjectInSeconds(minTimeToSpawnObject + (maxTimeToSpawnObject - minTimeToSpawnObject) * Random.value));
        }
    }
}
