/*
 * Priority is taken from the base helper for spending on the basecap hat item; the reward is two
 * plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Put hats on sheep.
/// </summary>
public class ChallengeHatRandom : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_HAT_RANDOM";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToSpendResourceForItem(ItemEnum.ItemHatBasecap);
    }
}
