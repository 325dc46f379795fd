/*
 * The reward is one plus the truncated difficulty, and repetitions grow by two per whole
 * difficulty step.
 */
using UnityEngine;

/// <summary>
/// Turn sheep around by tapping them.
/// </summary>
public class ChallengeTurnSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_TURN_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // Difficulty 3.2 gives 2 + 6 = 8 repetitions; the count is always even.
        return 2 + 2 * (int)difficulty;
    }
}
