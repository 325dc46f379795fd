using UnityEngine;

/// <summary>
/// Hit other sheep with a rolling sheep.
/// </summary>
public class ChallengeHitSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_HIT_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        return GlobalGameObjects.FlockManager.mSheeps.Count >= 2;
    }
}
