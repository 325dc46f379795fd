using UnityEngine;

/// <summary>
/// Balloon of the gem quest. A tap shows the gem quest popup with the time left in its window;
/// a gem quest cannot be skipped.
/// </summary>
public class ChallengeGemBalloon : ChallengeBalloon
{
	protected override void OnBalloonTapped()
	{
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		PopupQueue.CreatePopup<PopupGemChallenge>(new PopupQueue.PopupGemChallengeParameters
		{
			Description = mDescription,
			TargetIcon = mIcon,
			OverlayIcon = mOverlayIcon,
			OverlayColor = mOverlayColor,
			TargetAmount = mTargetAmount,
			SolvedExpAmount = mExperience,
			SolvedResourceAmount = mResourceAmount,
			ResourceType = Resource.Gem,
			CallbackConfirm = mCallbackConfirm,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true,
			secondsLeft = controller.GetRemainingDurationGemChallenge(),
			secondsTotal = controller.GetGemChallengeDuration(),
			Headline = "T_GEM_POPUP_HEADLINE"
		});
	}
}
