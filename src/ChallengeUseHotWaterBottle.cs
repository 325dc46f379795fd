using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Warm freezing sheep with the hot water bottle; the heat tutorial's challenge.
/// </summary>
public class ChallengeUseHotWaterBottle : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_HOT_WATER_BOTTLE";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return PRIORITY_SHEEP_NEEDS_CRITICAL;
    }

    public override bool IsAvailable()
    {
        // Offered on its own only while a sheep is freezing.
        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
        for (int i = 0; i < sheeps.Count; i++)
        {
            if (sheeps[i].heat.isFreezing)
            {
                return true;
            }
        }
        return false;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        return 1;
    }
}
