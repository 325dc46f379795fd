/*
 * Runs at low priority with exactly one repetition whatever the difficulty. It rewards five plus
 * the whole part, so difficulty 2.6 gives 7.
 */
using UnityEngine;

/// <summary>
/// Make the pasture bigger.
/// </summary>
public class ChallengeIncreasePasture : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_INCREASE_PASTURE";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 5 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return PRIORITY_LOW;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        return 1;
    }
}
