using UnityEngine;

/// <summary>
/// Collect happy stars from a single sheep; the tutorial's challenge.
/// </summary>
public class ChallengeCollectHappystarSingle : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_HAPPY_STARS";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        // Only given by TutorialPlay, never offered on its own.
        return false;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // A collected star counts 5, a roll or fall 1.
        return 5;
    }
}
