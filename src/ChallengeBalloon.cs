using System;
using UnityEngine;

/// <summary>
/// Balloon of a running challenge: shows its description, target, reward and progress. A tap
/// opens the challenge popup again, where the player can keep the challenge or skip it.
/// </summary>
public class ChallengeBalloon : BalloonModule
{
	protected string mDescription;
	protected Sprite mIcon;
	protected Sprite mOverlayIcon;
	protected Color mOverlayColor = Color.white;
	protected Resource mResource;
	protected int mTargetAmount;
	protected int mResourceAmount;
	protected int mExperience;
	protected Action mCallbackConfirm;
	protected Action mCallbackRemove;
	protected float mProgress;

	public string description { get { return mDescription; } }

	public int targetAmount { get { return mTargetAmount; } }

	public int resourceAmount { get { return mResourceAmount; } }

	public int experience { get { return mExperience; } }

	public Resource resource { get { return mResource; } }

	/// <summary>
	/// Share of the target reached, 0..1.
	/// </summary>
	public float progress { get { return mProgress; } }

	public void InitData(string id, string description, Sprite icon, Sprite overlayIcon, Color overlayColor,
		Resource resourceType, int targetAmount, int resourceAmount, int experience,
		Action callbackConfirm, Action callbackRemove)
	{
		SetIdentifier(id);
		mDescription = description;
		mIcon = icon;
		mOverlayIcon = overlayIcon;
		mOverlayColor = overlayColor;
		mResource = resourceType;
		mTargetAmount = targetAmount;
		mResourceAmount = resourceAmount;
		mExperience = experience;
		mCallbackConfirm = callbackConfirm;
		mCallbackRemove = callbackRemove;
		OnProgress(0f);
		// A challenge balloon up (also after a reload) points the balloon lesson at it.
		TutorialSystem.GetInstance().ShowTutorial<TutorialReadBalloon>(gameObject);
	}

	public void OnProgress(float progress)
	{
		mProgress = Mathf.Clamp01(progress);
		ProgressBar bar = GetComponentInChildren<ProgressBar>();
		if (bar != null)
		{
			bar.SetValue(Mathf.Lerp(bar.min, bar.max, mProgress));
		}
	}

	protected Challenge GetChallenge()
	{
		if (string.IsNullOrEmpty(identifier) || GlobalGameObjects.ChallengeController == null)
		{
			return null;
		}
		Type type = Type.GetType(identifier);
		return type != null ? GlobalGameObjects.ChallengeController.GetChallenge(type) : null;
	}

	protected override void OnBalloonTapped()
	{
		Challenge challenge = GetChallenge();
		PopupQueue.CreatePopup<PopupChallenge>(new PopupQueue.PopupChallengeParameters
		{
			Description = mDescription,
			TargetIcon = mIcon,
			OverlayIcon = mOverlayIcon,
			OverlayColor = mOverlayColor,
			TargetAmount = mTargetAmount,
			SolvedExpAmount = mExperience,
			SolvedResourceAmount = mResourceAmount,
			ResourceType = mResource,
			CallbackConfirm = mCallbackConfirm,
			CallbackRemove = mCallbackRemove,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true,
			secondsLeft = challenge != null ? challenge.GetSecondsLeft() : 0,
			secondsTotal = challenge != null ? challenge.GetDuration() : 0
		});
	}

	/// <summary>
	/// The callbacks and texts are not saved: they are taken again from the restored challenge.
	/// </summary>
	protected override void OnRestored()
	{
		Challenge challenge = GetChallenge();
		if (challenge == null)
		{
			return;
		}
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		ChallengeController.ChallengeIcon icon = challenge.GetChallengeIcon();
		// The pool hands the balloon out parked off screen; the challenge record holds its place.
		transform.position = challenge.balloonPosition;
		InitData(identifier, challenge.GetChallengeDescription(),
			icon != null ? icon.Icon : null,
			icon != null ? icon.OverlayIcon : null,
			icon != null ? icon.OverlayColor : Color.white,
			controller.GetRewardType(challenge),
			challenge.targetAmount, challenge.rewardAmount, challenge.experience,
			controller.GetChallengeAcceptedCallback(challenge, null, false),
			controller.GetChallengeRefusedCallback(challenge, null));
		OnProgress(challenge.GetProgress());
	}
}
