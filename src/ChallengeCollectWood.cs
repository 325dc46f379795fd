/*
 * Offered only when a tree stands in the pasture. Priority comes from the helper for creating
 * wood, and reward and repetitions grow with the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collect wood.
/// </summary>
public class ChallengeCollectWood : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_COLLECT_WOOD";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)difficulty;
    }

    public override int GetPriority()
    {
        return GetPriorityToCreateResource(Resource.Wood);
    }

    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTree);
        // A null list counts as no trees.
        return objects != null && objects.Count > 0;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        // Difficulty 0.9 truncates to 0, giving the minimum of 3.
        return 3 + 2 * (int)difficulty;
    }
}
