/*
 * Sets only the description key and a reward of two plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Colour sheep.
/// </summary>
public class ChallengeMultiColor : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_MULTI_COLOR";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
