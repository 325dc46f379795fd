/*
 * Offered only while a ramp is in the pasture, with a null list counting as none. The reward is
 * three plus the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Jump a sheep or snowball off the ramp.
/// </summary>
public class ChallengeRamp : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_RAMP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropRamp);
        return objects != null && objects.Count > 0;
    }
}
