/*
 * Offered only while an easter egg manager exists and its hunt is active, at the seasonal
 * priority, for three plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Break easter eggs by letting them fall.
/// </summary>
public class ChallengeBreakEasterEggFall : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_BREAK_EGG_FALL";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return PRIORITY_SEASONAL;
    }

    public override bool IsAvailable()
    {
        // The null check comes first, so a scene without the manager yields false instead of
        // throwing.
        return GlobalGameObjects.EasterEggManager != null && GlobalGameObjects.EasterEggManager.huntActive;
    }
}
