/*
 * This is a gem-quest challenge whose reward, required count and experience are integer formulas
 * over a truncated difficulty.
 */
using UnityEngine;

/// <summary>
/// Gem quest: collect petal within the gem quest window.
/// </summary>
public class GemChallengeCollectPetals : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_GEM_DESC_COLLECT_PETALS";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)(difficulty / 4f);
    }

    /// <summary>
    /// Difficulty 2.9 truncates to 2, so 10 + 5 * 2 = 20 petals are required.
    /// </summary>
    protected override int GetAmountOfRepititions(float difficulty)
    {
        return 10 + 5 * (int)difficulty;
    }

    protected override int GetExperienceAmount(float difficulty)
    {
        return 10 + 2 * (int)difficulty;
    }

    public override ChallengeType GetChallengeType()
    {
        return ChallengeType.GemQuest;
    }
}
