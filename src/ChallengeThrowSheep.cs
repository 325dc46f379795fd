using UnityEngine;

/// <summary>
/// Throw sheep into the air.
/// </summary>
public class ChallengeThrowSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_THROW_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }
}
