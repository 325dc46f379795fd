using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Throw a sheep so it lands on the ramp start.
/// </summary>
public class ChallengeRampStart : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_START_RAMP";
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
