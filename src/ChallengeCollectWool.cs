/*
 * Priority comes from the helper for creating wool, and reward and repetitions grow with the
 * truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Collect wool.
/// </summary>
public class ChallengeCollectWool : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_COLLECT_WOOL";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToCreateResource(Resource.Wool);
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // Difficulty 3 gives 3 + 6 = 9 repetitions.
        return 3 + 2 * (int)difficulty;
    }
}
