/*
 * This is a gem-quest challenge for wood. It differs from its siblings only in being offered when
 * the pasture has trees.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gem quest: collect wood within the gem quest window.
/// </summary>
public class GemChallengeCollectWood : Challenge
{
    public override string GetChallengeDescription()
    {
        return "T_CHALLENGE_GEM_DESC_COLLECT_WOOD";
    }

    protected override int GetRewardAmount(float difficulty)
    {
        return 1 + (int)(difficulty / 4f);
    }

    /// <summary>
    /// The quest is offered only when the pool lists at least one tree in the pasture. A null list
    /// counts as none, so a treeless pasture never gets this quest.
    /// </summary>
    public override bool IsAvailable()
    {
        List<GameObject> objects = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kPropTree);
        return objects != null && objects.Count > 0;
    }

    protected override int GetAmountOfRepititions(float difficulty)
    {
        return 10 + 5 * (int)difficulty;
    }

    protected override int GetExperienceAmount(float difficulty)
    {
        return 10 + 2 * (int)difficulty;
    }

    public override ChallengeType GetChallengeType()
    {
        return ChallengeType.GemQuest;
    }
}
