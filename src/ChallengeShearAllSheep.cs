using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shear every sheep of the flock; the target follows the flock size.
/// </summary>
public class ChallengeShearAllSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SHEAR_ALL_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToCreateResource(Resource.Wool);
    }

    public override bool IsAvailable()
    {
        return GlobalGameObjects.FlockManager.mSheeps.Count > 0;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        return Mathf.Max(1, GlobalGameObjects.FlockManager.mSheeps.Count);
    }

    public override void OnFlockSizeChange()
    {
        // The flock grew or shrank: the target is the flock again, but never below what is done.
        targetAmount = Mathf.Max(currentAmount, GlobalGameObjects.FlockManager.mSheeps.Count);
    }
}
