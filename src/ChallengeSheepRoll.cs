/*
 * Sets only the description key and a reward of one plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Roll sheep.
/// </summary>
public class ChallengeSheepRoll : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SHEEP_ROLL";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }
}
