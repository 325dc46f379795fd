using UnityEngine;

/// <summary>
/// Counts the popups that are open (reached as GlobalGameObjects.PopupManager). PopupQueue reports
/// each popup it opens, Popup each one that closes; game logic asks IsPopupOpen, e.g. to hold the
/// quest timer while a popup is shown.
/// </summary>
public class PopupManager : MonoBehaviour
{
	private int mOpenPopups = 0;

	public bool IsPopupOpen()
	{
		return mOpenPopups > 0;
	}

	public void PopupOpened()
	{
		mOpenPopups++;
	}

	/// <summary>
	/// The count never goes below zero, so an extra close cannot hide a later open popup.
	/// </summary>
	public void PopupClosed()
	{
		mOpenPopups = Mathf.Max(0, mOpenPopups - 1);
	}
}
