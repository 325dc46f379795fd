using System;

/// <summary>
/// One step a tutorial shows: an arrow, a speech bubble, a board or a challenge. The tutorial
/// shows its elements one after another; an element that is done calls End, which runs its
/// callback (that may still queue further elements) and then shows the tutorial's next element.
/// </summary>
public abstract class TutorialElement
{
	protected Tutorial mTutorial;
	private Action mCallback;
	private bool mShown;

	protected TutorialElement(Tutorial tutorial)
	{
		mTutorial = tutorial;
	}

	public bool IsShown
	{
		get { return mShown; }
	}

	public void SetCallback(Action callback)
	{
		mCallback = callback;
	}

	public void Show()
	{
		mShown = true;
		OnShow();
	}

	public void Hide()
	{
		if (mShown)
		{
			mShown = false;
			OnHide();
		}
	}

	protected abstract void OnShow();

	protected virtual void OnHide()
	{
	}

	/// <summary>
	/// Ends the element if it is the tutorial's current one; a second call does nothing.
	/// </summary>
	public void End()
	{
		if (!mShown)
		{
			return;
		}
		Hide();
		if (mCallback != null)
		{
			mCallback();
		}
		mTutorial.ShowNextElement();
	}
}
