/*
 * Defines the puddle-filling challenge by its text key and a difficulty-based reward.
 */
using UnityEngine;

/// <summary>
/// Fill puddles with rain.
/// </summary>
public class ChallengePuddles : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_PUDDLES";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        // The cast truncates, so a difficulty of 1.9 rewards 3.
        return 2 + (int)difficulty;
    }
}
