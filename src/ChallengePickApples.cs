/*
 * Offered only while an apple tree is in the pasture, with a null pool list counting as none. The
 * reward is two plus the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pick apples from apple trees.
/// </summary>
public class ChallengePickApples : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_PICK_APPLES";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropAppleTree);
        return objects != null && objects.Count > 0;
    }
}
