/*
 * Offered only in the winter environment while a sledge is in the pasture; the reward is four plus
 * the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Jump the sled off the ramp.
/// </summary>
public class ChallengeSledRamp : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SLED_RAMP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 4 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        // The environment is checked first, so the pool is queried only in winter.
        if (GlobalGameObjects.EnvironmentsManager.CurrentEnvironment != Environments.kWinter)
        {
            return false;
        }
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropSledge);
        return objects != null && objects.Count > 0;
    }
}
