/*
 * Priority comes from the base helper for creating petals, and reward and repetitions grow with
 * the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Collect petal.
/// </summary>
public class ChallengeCollectPetals : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_COLLECT_PETALS";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToCreateResource(Resource.Petal);
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // Difficulty 1.2 gives 3 + 2 = 5 repetitions; the count is always odd.
        return 3 + 2 * (int)difficulty;
    }
}
