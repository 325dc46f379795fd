/*
 * Priority comes from the helper for spending on the flower seedling item; the reward is two plus
 * the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Plant seedlings.
/// </summary>
public class ChallengePlantRandom : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_PLANT_RANDOM";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToSpendResourceForItem(ItemEnum.ItemFlowerSeedling);
    }
}
