using UnityEngine;

/// <summary>
/// A speech bubble with a text over the tutorial's target; closing it (a tap) moves on to the
/// next element.
/// </summary>
public class TutorialElementSpeechBubble : TutorialElement
{
	private string mTextKey;
	private bool mPauseGame;

	/// <param name="textKey">The key of the text; a text without entry is shown as it is.</param>
	/// <param name="pauseGame">The game pauses while the bubble is shown.</param>
	public TutorialElementSpeechBubble(Tutorial tutorial, string textKey, bool pauseGame = true)
		: base(tutorial)
	{
		mTextKey = textKey;
		mPauseGame = pauseGame;
	}

	public string textKey { get { return mTextKey; } }

	protected override void OnShow()
	{
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		GameObject target = mTutorial.GetTarget();
		if (target == null)
		{
			End();
			return;
		}

		GameObject anchor = target;
		SheepPartHead head = target.GetComponentInChildren<SheepPartHead>();
		if (head != null)
		{
			anchor = head.gameObject;
		}

		PopupQueue.PopupSpeechbubbleParameters parameters = new PopupQueue.PopupSpeechbubbleParameters();
		parameters.Target = anchor;
		parameters.Description = galrerel.Language.Get(mTextKey);
		parameters.faceLeft = target.transform.localScale.x > 0f;
		parameters.ShouldPause = mPauseGame;
		parameters.CallbackCancel = End;
		PopupQueue.CreatePopup<PopupSpeechbubble>(parameters);
	}
}
