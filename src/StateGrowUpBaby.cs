/*
 * Turns a baby into an adult. The state plays the baby grow-up animation and sound, and when the
 * clip is nearly over, or the state ends earlier, CreateAdultSheep spawns an adult next to it. The
 * adult gets the baby's name, colour, hat, gender and status values, is forced into
 * StateGrowUpAdult, and the baby returns to the pool. mStartedSpawning makes the spawn happen once
 * and blocks aborts after it.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class StateGrowUpBaby : ISheepState
{
    private float mTimer = 0.0f;
    private GameObject mAdultSheep = null;
    private bool mStartedSpawning = false;

    /// <summary>
    /// Before spawning, input and shop-item aborts are allowed only once the love tutorial is
    /// finished. Other abort types are refused.
    /// </summary>
    public override bool CanBeAborted(AbortType abortType)
    {
        if (mStartedSpawning == false)
        {
            if (abortType == AbortType.kAbortByInput || abortType == AbortType.kAbortByShopItem)
            {
                if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialLove>() == true)
                {
                    return true;
                }
            }
        }
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepAnimationController.PlayAnimation(Animations.BabyFullGrowUp);
        mTimer = mSheepAnimationController.GetAnimationDuration(Animations.BabyFullGrowUp);
        // Spawning starts 0.1 before the clip ends.
        mTimer -= 0.1f;

        MasterAudio.PlaySound3DAtVector3AndForget("SheepGrowing", transform.position, 1.0f, null, 0.0f, "sfx_baby_grow_up");
    }

    protected override void EndState(ISheepState nextState)
    {
        if (mTimer <= 0)
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else
        {
            if (OnStateFailed != null)
            {
                OnStateFailed();
            }
        }

        // A grow-up that is cut short still produces the adult.
        if (mStartedSpawning == false)
        {
            CreateAdultSheep();
        }
    }

    void Update()
    {
        mTimer -= Time.deltaTime;
        if (mTimer <= 0.0f && mStartedSpawning == false)
        {
            CreateAdultSheep();
        }
    }

    private void CreateAdultSheep()
    {
        // Guarded so that Update and EndState together spawn at most one adult.
        if (mStartedSpawning == false)
        {
            mStartedSpawning = true;

            bool mustFaceLeft = transform.localScale.x < 0.0f;
            // The adult is placed 0.1 further in the direction the baby faces and is turned the
            // same way.
            float offsetX = mustFaceLeft ? -0.1f : +0.1f;
            Vector3 position = transform.position + Vector3.right * offsetX;
            mAdultSheep = GlobalGameObjects.SheepSpawner.SpawnSheep(position, false);

            SheepAnimationController sheepAnimationController = mAdultSheep.GetComponent<SheepAnimationController>();
            sheepAnimationController.SetSheepColor(mSheepAnimationController.GetWoolColorType(), true);
            sheepAnimationController.SetHatSprite(mSheepAnimationController.GetHatSprite(), mSheepAnimationController.GetHatType());

            GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/prefabGrowUpParticle");
            // Subtracting (0, -1, 0.05) puts the particle effect 1 above the spawn point and 0.05
            // lower in z.
            GameObject.Instantiate(prefab, position - new Vector3(0.0f, -1.0f, 0.05f), Quaternion.identity);

            mAdultSheep.transform.position = position;
            mAdultSheep.GetComponent<SheepMover>().TurnAround(mustFaceLeft, true);

            FlockSheep flockSheep = mAdultSheep.GetComponent<FlockSheep>();

            flockSheep.Name = mFlockSheep.Name;

            //NOTE MVP set gender
            flockSheep.gender = mFlockSheep.gender;

            //copy status values
            flockSheep.food.value = mFlockSheep.food.value;
            flockSheep.water.value = mFlockSheep.water.value;
            flockSheep.energy.value = mFlockSheep.energy.value;
            flockSheep.love.value = mFlockSheep.love.value;
            flockSheep.heat.value = mFlockSheep.heat.value;
            flockSheep.poison.value = mFlockSheep.poison.value;
            flockSheep.health.value = mFlockSheep.health.value;
            flockSheep.playValue.value = mFlockSheep.playValue.value;
            flockSheep.mood = mFlockSheep.mood;
            flockSheep.statisticsLifeTime = mFlockSheep.statisticsLifeTime;

            SheepStateMachine stateMachine = mAdultSheep.GetComponent<SheepStateMachine>();
            StateGrowUpAdult state = mAdultSheep.AddComponent<StateGrowUpAdult>();
            // The adult finishes the grow-up in its own state.
            stateMachine.ForceState(state);

            // The tutorial system is told the adult replaces the baby before the baby object goes
            // back to the pool.
            TutorialSystem.GetInstance().OnObjectRemoved(this.gameObject, mAdultSheep);
            ObjectPool.GetInstance().PoolObject(this.gameObject, ObjectPool.ObjectType.kSheepBaby, 0, true);
        }
    }

    public override bool CanBeCrashed()
    {
        return false;
    }

    public override bool BounceOffTrampoline()
    {
        return false;
    }
}
