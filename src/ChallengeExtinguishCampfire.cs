/*
 * Offered only while a campfire is in the pasture, with a null pool list counting as none. The
 * reward is two plus the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put out campfires with rain.
/// </summary>
public class ChallengeExtinguishCampfire : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropCampfire);
        return objects != null && objects.Count > 0;
    }
}
