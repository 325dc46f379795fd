/*
 * Only the description key and a reward of two plus the truncated difficulty are set.
 */
using UnityEngine;

/// <summary>
/// Drench sheep with rain.
/// </summary>
public class ChallengeDrenchSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_DRENCH_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
