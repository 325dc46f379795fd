/*
 * Offered only while the current environment is winter; the reward is three plus the truncated
 * difficulty.
 */
using UnityEngine;

/// <summary>
/// Free sheep from snowballs.
/// </summary>
public class ChallengeSnowballRescue : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SNOWBALL_RESCUE";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        return GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter;
    }
}
