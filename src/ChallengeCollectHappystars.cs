/*
 * Priority comes from the base helper for creating happy stars, and both reward and repetitions
 * grow with the whole part of the difficulty.
 */
using UnityEngine;

/// <summary>
/// Collect happystars.
/// </summary>
public class ChallengeCollectHappystars : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_COLLECT_HAPPYSTARS";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToCreateResource(Resource.HappyStars);
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // Difficulty 2.5 truncates to 2, giving 3 + 4 = 7; the count is always odd.
        return 3 + 2 * (int)difficulty;
    }
}
