/*
 * Offered only while a swing is in the pasture, with a null list counting as none. The reward is
 * three plus the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Swing a sheep in a full loop.
/// </summary>
public class ChallengeFullLoop : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SWING_FULL_LOOP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropSwing);
        return objects != null && objects.Count > 0;
    }
}
