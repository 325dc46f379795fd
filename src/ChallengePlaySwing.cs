using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Let sheep play on the swing long enough.
/// </summary>
public class ChallengePlaySwing : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_SWING";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 2 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropSwing);
        return objects != null && objects.Count > 0;
    }

    public static float GetMinimumDuration()
    {
        // Seconds a ride must last to count.
        return 3f;
    }
}
