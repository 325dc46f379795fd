/*
 * Collects rain on a campfire, capped at 100 and draining 4 units per second, and puts out the
 * parent FireController when drenched. If the fire was lit, it also shows the reignite tutorial
 * and advances the campfire-extinguish challenge.
 */
using UnityEngine;

public class FireRainTarget : RainTarget
{
	private FireController mFireController;

	public override void OnMaxRainAmountReached()
	{}

	private void Start()
	{
		maxRainAmount = 100f;
		rainLostPerSecond = 4f;
		mFireController = transform.GetComponentInParent<FireController>();
	}

	private void Update()
	{
		// Drains only while some rain is held.
		if(rainAmount > 0)
			ReduceRainAmount(Time.deltaTime);
	}

	public override void OnDrench()
	{
		// show campfire tutorial if the campfire was lit before
		if(mFireController.fireIsActive)
		{
			TutorialSystem.GetInstance().ShowTutorial<TutorialReignite>(mFireController.gameObject);
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeExtinguishCampfire>(1, true, ItemEnum.PlaceHolder, gameObject.transform.position + Checkmark.OFFSET_PLANT);
		}
		// Called even when the fire is already out; DeactivateFire's own guard makes that case do
		// nothing.
		mFireController.DeactivateFire();
	}
}
