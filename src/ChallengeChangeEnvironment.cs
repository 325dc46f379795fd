using UnityEngine;

/// <summary>
/// Travel to another scenario.
/// </summary>
public class ChallengeChangeEnvironment : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_ENVIRONMENT";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        // Another scenario must be unlocked: from level 4 on (Winter).
        return GlobalGameObjects.PlayerStats.Level >= 4;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        return 1;
    }
}
