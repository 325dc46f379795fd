using UnityEngine;

/// <summary>
/// Marks a scene object that tutorials look up by name: it registers with the TutorialSystem
/// while it exists, and running tutorials are told when it appears.
/// </summary>
public class TutorialObject : MonoBehaviour
{
	public string tutorialName;

	private bool mRegistered;

	private void Start()
	{
		TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
		if (tutorialSystem != null && !string.IsNullOrEmpty(tutorialName))
		{
			tutorialSystem.AddTutorialObject(this);
			mRegistered = true;
		}
	}

	private void OnDestroy()
	{
		TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
		if (mRegistered && tutorialSystem != null && tutorialSystem.GetTutorialObject(tutorialName) == this)
		{
			tutorialSystem.RemoveTutorialObject(this);
		}
		mRegistered = false;
	}
}
