using UnityEngine;

/// <summary>
/// The task of a tutorial: a tutorial balloon over the target with the task text, the board
/// animation that shows how it is done and its experience. The tutorial is then active and waits
/// for the game event that finishes it; the balloon stays until the tutorial is cleaned up.
/// </summary>
public class TutorialElementBoard : TutorialElement
{
	private string mTextKey;
	private string mAnimation;
	private int mExperience;

	public TutorialElementBoard(Tutorial tutorial, string textKey, string animation, int experience)
		: base(tutorial)
	{
		mTextKey = textKey;
		mAnimation = animation;
		mExperience = experience;
	}

	public string textKey { get { return mTextKey; } }

	public string animation { get { return mAnimation; } }

	public int experience { get { return mExperience; } }

	protected override void OnShow()
	{
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);

		GameObject target = mTutorial.GetTarget();
		Vector3 position = target != null ? target.transform.position + Vector3.up * 2f : Vector3.up * 3f;
		string animationName = mAnimation;
		if (GamePadController.GetActiveGamePads().Count > 0)
		{
			animationName = TutorialSystem.GetInstance().GetAnimationNameForGamepad(mAnimation);
		}
		GlobalGameObjects.ChallengeController.CreateTutorialBalloon(mTutorial.GetType().ToString(),
			position, mTextKey, animationName, mExperience);

		End();
	}
}
