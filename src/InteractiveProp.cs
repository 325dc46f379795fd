using UnityEngine;

/// <summary>
/// A part of a prop that answers when it is touched (tapped, or hit by a rolling sheep): it plays
/// its tap animation and says one of its lines in a speech bubble.
/// </summary>
public class InteractiveProp : MonoBehaviour
{
	public string tapAnimation = string.Empty;
	public string[] dialogKeys = new string[0];

	public void OnTapped()
	{
		if (!string.IsNullOrEmpty(tapAnimation))
		{
			Animator animator = GetComponentInChildren<Animator>();
			if (animator != null)
			{
				animator.Play(tapAnimation, 0, 0f);
			}
		}

		if (dialogKeys != null && dialogKeys.Length > 0 && !PopupQueue.PopupCurrentlyActive<PopupSpeechbubble>())
		{
			PopupQueue.PopupSpeechbubbleParameters parameters = new PopupQueue.PopupSpeechbubbleParameters();
			parameters.Target = gameObject;
			parameters.Description = galrerel.Language.Get(dialogKeys[Random.Range(0, dialogKeys.Length)]);
			parameters.ShouldPause = false;
			PopupQueue.CreatePopup<PopupSpeechbubble>(parameters);
		}
	}
}
