using UnityEngine;

/// <summary>
/// Give sheep something to drink.
/// </summary>
public class ChallengeSheepDrink : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SHEEP_DRINK";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }
}
