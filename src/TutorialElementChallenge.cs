using System;

/// <summary>
/// Gives the player a challenge as the tutorial's task: the challenge popup opens, and once the
/// player accepts, the tutorial is active and is finished when the challenge is solved.
/// </summary>
public class TutorialElementChallenge : TutorialElement
{
	private Type mChallengeType;
	private Challenge mChallenge;

	public TutorialElementChallenge(Tutorial tutorial, Type challengeType)
		: base(tutorial)
	{
		mChallengeType = challengeType;
	}

	public Type challengeType { get { return mChallengeType; } }

	public Challenge challenge { get { return mChallenge; } }

	protected override void OnShow()
	{
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		mChallenge = controller.GetChallenge(mChallengeType);
		if (mChallenge == null)
		{
			mChallenge = controller.StartChallenge(mChallengeType, mTutorial.GetTarget(), this);
		}
		if (mChallenge != null)
		{
			mChallenge.tutorialType = mTutorial.GetType();
		}
		else
		{
			End();
		}
	}

	/// <summary>
	/// Called when the player accepts the challenge in its popup.
	/// </summary>
	public void OnConfirm()
	{
		End();
	}
}
