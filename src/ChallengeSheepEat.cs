/*
 * Sets only the description key and a reward of two plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Feed sheep.
/// </summary>
public class ChallengeSheepEat : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SHEEP_EAT";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
