/*
 * Offered only while the current environment is winter; the reward is three plus the truncated
 * difficulty.
 */
using UnityEngine;

/// <summary>
/// Build snowmen.
/// </summary>
public class ChallengeSnowman : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SNOWMAN";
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
