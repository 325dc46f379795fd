/*
 * Adds snowball stacking to a tossable sheep: a release over a highlighted snowball stacks this
 * one on it and reports progress, and any other release hands the ball back to physics. Grab, drag
 * and tap events are forwarded to the SnowballController.
 */
using UnityEngine;

public class SnowballInputModule : TossableItem
{
	private SnowballController mSnowballController;

    protected override void Start()
    {
		base.Start();

		mSnowballController = GetComponent<SnowballController>();
    }

    protected override void OnObjectReleased()
    {
		// The highlight target is read first, and then this object's highlight request is dropped
		// in every case.
		InputHandler baseSnow = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);

		GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);

		if (baseSnow != null)
		{
			SnowballController snowBall = baseSnow.GetComponent<SnowballController>();

            if(snowBall != null)
            {
			    snowBall.SetChild(mSnowballController);
                // Stacking counts toward the snowman challenge, shown at the sheep's position plus
                // the checkmark offset, and toward the squad achievement; two babies also count
                // toward the mini-snowman achievement.
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSnowman>(1, true, position: base.gameObject.transform.position + Checkmark.OFFSET_SHEEP);
			    GlobalGameObjects.AchievementManager.AddProgress(GameCenterAchievements.Achievements.SnowmanSquad, 1);

				if(snowBall.sheepData.isBaby && mSnowballController.sheepData.isBaby)
				{
					GlobalGameObjects.AchievementManager.AddProgress(GameCenterAchievements.Achievements.Minisnowman, 1);
				}

			    // A stacked ball returns here and skips the physics wake-up below.
			    return;
            }
		}

        mPhysicObject.PerformUpdate(true);
        mPhysicObject.WakeUp();
    }

	protected override void OnObjectGrabbed()
    {
        base.OnObjectGrabbed();
        mSnowballController.ClampTimer();
		mSnowballController.SetNewRandomWobbleTime();
    }

	protected override void OnObjectDragged()
	{
		base.OnObjectDragged();

		// Dragging pulls the ball off any stack.
		mSnowballController.UnStack();
	}

    protected override void OnObjectTapped()
    {
        mSnowballController.OnTapped();
        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
    }
}
