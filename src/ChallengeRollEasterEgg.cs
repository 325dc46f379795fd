/*
 * Offered only while an easter egg manager exists with an active hunt, at the seasonal priority,
 * for three plus the truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Roll a sheep into easter eggs.
/// </summary>
public class ChallengeRollEasterEgg : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_ROLL_EGG";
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
        return GlobalGameObjects.EasterEggManager != null && GlobalGameObjects.EasterEggManager.huntActive;
    }
}
