/*
 * Offered only while the flock holds at least one lamb. Its priority comes from the base helper
 * for the milk bottle item.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Feed milk bottles to baby sheep.
/// </summary>
public class ChallengeBabyMilk : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_BABY_MILK";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        // The cast truncates, so difficulty 1.9 gives 2 + 1 = 3.
        return 2 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToSpendResourceForItem(ItemEnum.ItemMilkBottle);
    }

    public override bool IsAvailable()
    {
        // Returns at the first lamb found; an empty flock gives false.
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
}
