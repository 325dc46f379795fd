/*
 * Points at the on-screen display of a resource that has hit its storage limit, after a board
 * explaining how to increase storage.
 */
using System;
using UnityEngine;

public class TutorialIncreaseStorage : Tutorial {

    protected override bool OnStart() {
        if (base.OnStart()) {
            enqueueOnTargetRemoved = false;
            mTutorialElements.Enqueue(new TutorialElementBoard(this, "T_TUTORIAL_INCREASE_STORAGE_01", "increase storage", 3));
            mTutorialElements.Enqueue(new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kRight, mTarget, true, 0.25f, false, true));
            canBeSolvedDuringHighlight = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks resources in enum declaration order and targets the display of the first one at its
    /// limit; returns null when none is.
    /// </summary>
    public override GameObject FindTarget() {
        Resource[] resources = (Resource[])Enum.GetValues(typeof(Resource));
        for (int i = 0; i < resources.Length; i++) {
            if (GlobalGameObjects.ResourceManager.IsAtResourceLimit(resources[i])) {
                return GlobalGameObjects.ResourceDisplay.GetResourceDisplay(resources[i]);
            }
        }

        return null;
    }
}
