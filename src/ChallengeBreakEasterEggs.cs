/*
 * Offered only while an easter egg manager exists and its hunt is active, at the seasonal
 * priority, for two plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Break easter eggs.
/// </summary>
public class ChallengeBreakEasterEggs : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_BREAK_EGGS";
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
        // A missing manager gives false rather than an exception.
        return GlobalGameObjects.EasterEggManager != null && GlobalGameObjects.EasterEggManager.huntActive;
    }
}
