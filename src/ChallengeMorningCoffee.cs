/*
 * Priority comes from the helper for spending on the coffee item; the reward is two plus the
 * truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Give sleepy sheep a coffee.
/// </summary>
public class ChallengeMorningCoffee : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_MORNING_COFFEE";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToSpendResourceForItem(ItemEnum.ItemCoffee);
    }
}
