/*
 * Builds a challenge popup that stores the remaining seconds and runs the cancel callback after
 * removing itself.
 */
using UnityEngine;

public class PopupGemChallenge : PopupChallengeBase
{
	private int mSecondsLeft;

	public static Popup Create(PopupQueue.PopupGemChallengeParameters param)
	{
		GameObject gameObject = new GameObject("Popup_Challenge");
		PopupGemChallenge popupGemChallenge = gameObject.AddComponent<PopupGemChallenge>();
		// The seconds are set before the base Create call runs.
		popupGemChallenge.mSecondsLeft = param.secondsLeft;
		popupGemChallenge.Create(gameObject, param, "SPECIAL_QUEST_POPUP", null);
		return popupGemChallenge;
	}

	public override void ClosePopup()
	{
		Popup.RemovePopup(base.gameObject);
		if (mCancelCallback != null)
		{
			mCancelCallback();
		}
	}
}
