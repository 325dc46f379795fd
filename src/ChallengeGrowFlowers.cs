using UnityEngine;

/// <summary>
/// Grow flowers by filling puddles.
/// </summary>
public class ChallengeGrowFlowers : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_GROW_FLOWERS";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
