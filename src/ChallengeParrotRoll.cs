/*
 * Offered only while a parrot is in the pasture, with a null list counting as none. The reward is
 * three plus the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Roll a sheep into the parrot.
/// </summary>
public class ChallengeParrotRoll : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_PARROT_ROLL";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 3 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropParrot);
        return objects != null && objects.Count > 0;
    }
}
