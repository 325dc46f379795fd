/*
 * Offered only in the winter environment; the reward is three plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Roll a snowball into a snowman.
/// </summary>
public class ChallengeSnowmanRoll : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SNOWMAN_ROLL";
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
