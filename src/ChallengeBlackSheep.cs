using UnityEngine;

/// <summary>
/// Get black sheep: born or revived.
/// </summary>
public class ChallengeBlackSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_BLACK_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 5 + 2 * (int)difficulty;
    }

    public override int GetPriority()
    {
        return PRIORITY_LOW;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // Black sheep are rare: one is enough.
        return 1;
    }
}
