using UnityEngine;

/// <summary>
/// Roll a sheep or snowball far.
/// </summary>
public class ChallengeFarRoll : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_FAR_ROLL";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
