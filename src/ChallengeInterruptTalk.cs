/*
 * Offered only while the flock list has at least two entries; the reward is three plus the
 * truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Interrupt talking sheep with lightning.
/// </summary>
public class ChallengeInterruptTalk : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_INTERRUPT_TALK";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        return GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
    }
}
