using UnityEngine;

/// <summary>
/// Turn a sheep around a few times.
/// </summary>
public class ChallengeTurnSheepSingle : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_TURN_SHEEP_SINGLE";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)(difficulty / 2f);
    }

    public override int GetPriority()
    {
        return PRIORITY_LOW;
    }
}
