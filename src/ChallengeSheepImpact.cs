using UnityEngine;

/// <summary>
/// Throw sheep hard onto the ground.
/// </summary>
public class ChallengeSheepImpact : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SHEEP_IMPACT";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
