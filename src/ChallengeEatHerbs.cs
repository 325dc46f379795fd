using UnityEngine;

/// <summary>
/// Feed herbs to a poisoned sheep; the poison tutorial's challenge.
/// </summary>
public class ChallengeEatHerbs : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_INJECTION";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2;
    }

    public override int GetPriority()
    {
        return PRIORITY_SHEEP_NEEDS_CRITICAL;
    }

    public override bool IsAvailable()
    {
        // Only given by TutorialPoison.
        return false;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        return 1;
    }
}
