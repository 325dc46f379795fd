/*
 * Ties a campfire's decay to its FireController. Decay runs over time only while the fire is lit,
 * because the fire's activate and deactivate callbacks toggle mDecayOverTime. When decay
 * completes, the fire goes out and the firewood tutorial is shown. Building puts the fire out
 * until the build is done, rebuilding relights it, and pool activation and deactivation reset
 * decayValue to 1.
 */
using UnityEngine;

public class FireDecayHandler : DecayHandler, IPoolable
{
	private FireController mFireController;
	private bool mIsInPasture;
	private bool mBuildAnimationRunning = true;

	protected override void Init()
	{
		base.Init();
		mFireController = GetComponent<FireController>();
		// Init runs on the same object as the FireController, so these callbacks receive every
		// later state change of that fire.
		mFireController.activateFireCallback += OnFireActivated;
		mFireController.deactivateFireCallback += OnFireDeactivated;
		mDecayOverTime = true;
	}

	private void OnFireActivated()
	{
		mDecayOverTime = true;
	}

	private void OnFireDeactivated()
	{
		mDecayOverTime = false;
		// Putting out the fire counts as an object use only after the build animation has finished
		// and while the object is pooled-active. This keeps the DeactivateFire call in OnBuild
		// from triggering it.
		if(!mBuildAnimationRunning && mIsInPasture)
			OnObjectUse();
	}

	protected override void OnDecayed()
	{
		TutorialSystem.GetInstance().ShowTutorial<TutorialFireWood>(gameObject);
		// The guard skips the call when the fire is already out, for example after rain has
		// drenched it.
		if(mFireController.fireIsActive)
			mFireController.DeactivateFire();
	}

	public override void OnBuild()
	{
		base.OnBuild();
		mBuildAnimationRunning = true;
		mFireController.DeactivateFire();
	}

	protected override void OnBuildDone()
	{
		base.OnBuildDone();
		mFireController.ActivateFire();
		mBuildAnimationRunning = false;
	}

	protected override void OnWillBeRemoved()
	{}

	protected override string GetPopupDescription()
	{
		return galrerel.Language.Get("T_POPUP_REBUILD_CAMPFIRE");
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		
		ThunderTarget thunderTarget = GetComponentInChildren<ThunderTarget>();
		if(thunderTarget != null)
			thunderTarget.lightningHitCallback -= OnObjectUse;
		
		// mFireController stays null if Init never ran, so the unsubscribe is guarded.
		if(mFireController != null)
		{
			mFireController.activateFireCallback -= OnFireActivated;
			mFireController.deactivateFireCallback -= OnFireDeactivated;
		}
	}

	protected override void OnRebuild()
	{
		base.OnRebuild();
		TutorialSystem.GetInstance().FinishTutorial<TutorialFireWood>(0);
	    mFireController.ActivateFire();
	}

    public override void OnActivated() {
        base.OnActivated();
        mIsInPasture = true;
        decayValue = 1f;
    }

    public override void OnDeactivated() {
        base.OnDeactivated();
        mIsInPasture = false;
        decayValue = 1f;
    }
}
