using UnityEngine;

/// <summary>
/// Place decoration objects of any kind.
/// </summary>
public class ChallengeDecoItems : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_DECO_ITEMS";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
