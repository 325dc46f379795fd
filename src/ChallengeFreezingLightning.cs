using UnityEngine;

/// <summary>
/// Strike freezing sheep with lightning to warm them.
/// </summary>
public class ChallengeFreezingLightning : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_FREEZING_LIGHTNING";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        return GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter;
    }
}
