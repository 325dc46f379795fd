/*
 * Offered only in the winter environment, at the seasonal priority, for two plus the truncated
 * difficulty.
 */
using UnityEngine;

/// <summary>
/// Roll sheep through the snow into snowballs.
/// </summary>
public class ChallengeSnowball : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SNOWBALL";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return PRIORITY_SEASONAL;
    }

    public override bool IsAvailable()
    {
        return GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter;
    }
}
