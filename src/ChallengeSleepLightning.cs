using UnityEngine;

/// <summary>
/// Wake sleeping sheep with lightning.
/// </summary>
public class ChallengeSleepLightning : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SLEEP_LIGHTNING";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }
}
