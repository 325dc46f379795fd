/*
 * Offered only when a trampoline stands in the pasture and the flock holds at least one lamb; the
 * reward is three plus the whole part of the difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Let baby sheep jump on the trampoline.
/// </summary>
public class ChallengeBabyTrampoline : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_BABY_TRAMPOLINE";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        // The trampoline is checked first, so the flock is scanned only when one exists.
        if (!HasTrampoline())
        {
            return false;
        }
        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
        for (int i = 0; i < sheeps.Count; i++)
        {
            if (sheeps[i].IsBaby())
            {
                return true;
            }
        }
        return false;
    }

    private static bool HasTrampoline()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTrampoline);
        // A null list from the pool counts as no trampoline.
        return objects != null && objects.Count > 0;
    }
}
