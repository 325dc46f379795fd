/*
 * Priority comes from the helper for spending on buying a sheep; the reward is three plus the
 * truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Get new sheep: bought, born or revived.
/// </summary>
public class ChallengeNewSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_NEW_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToSpendResourceForItem(ItemEnum.ItemBuySheep);
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // Difficulty is quartered before truncating: 7.9 gives 1 + 1 = 2, and anything from 0 up
        // to below 4 gives 1.
        return 1 + (int)(difficulty / 4f);
    }
}
