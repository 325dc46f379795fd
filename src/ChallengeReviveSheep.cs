/*
 * Offered while either an ordinary or a special tombstone is in the pasture, with null lists
 * counting as empty. It always has one repetition and rewards four plus the truncated difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Revive dead sheep at their tombstones.
/// </summary>
public class ChallengeReviveSheep : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_DESC_REVIVE_SHEEP";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 4 + (int)difficulty;
    }

    public override bool IsAvailable()
    {
        List<GameObject> normal = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstone);
        List<GameObject> special = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTombstoneSpecial);
        // Either kind of tombstone alone is enough.
        return (normal != null && normal.Count > 0) || (special != null && special.Count > 0);
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        return 1;
    }
}
