using UnityEngine;

/// <summary>
/// Balloon of a running tutorial: its task text, the board animation that shows how to do it and
/// the experience it is worth, with the progress of its steps.
/// </summary>
public class TutorialBalloon : BalloonModule
{
	private string mDescription;
	private string mAnimation;
	private int mExperience;
	private float mProgress;

	public string description { get { return mDescription; } }

	public string animationName { get { return mAnimation; } }

	public int experience { get { return mExperience; } }

	public float progress { get { return mProgress; } }

	public void InitData(string id, string description, string animation, int experience)
	{
		SetIdentifier(id);
		mDescription = description;
		mAnimation = animation;
		mExperience = experience;
		OnProgress(0f);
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
}
