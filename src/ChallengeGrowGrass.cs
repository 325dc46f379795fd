using UnityEngine;

/// <summary>
/// Grow grass by filling puddles.
/// </summary>
public class ChallengeGrowGrass : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_GROW_GRASS";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
