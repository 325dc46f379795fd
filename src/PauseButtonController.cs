/*
 * A corner button that opens the settings menu when tapped, unless the game is already paused, and
 * shows the play sprite once the pause handler reports a pause. Start creates the sprite renderer,
 * scales it by screen density, places it at the upper-left corner, and subscribes to pause and
 * ad-config events; OnDestroy removes those subscriptions. Other code can hide the button with
 * DisablePauseButton and show it again with EnablePauseButton. Those calls are counted, and a
 * coroutine animates the scale to zero or back to default, blocking input while the button is
 * hidden.
 */
using System.Collections;
using UnityEngine;

public class PauseButtonController : ButtonInputHandler
{
	public Sprite pauseButtonSprite;
	public Sprite playButtonSprite;

	protected SpriteRenderer mSpriteRenderer;
	private bool mIsPaused = false;

	/// <summary>
	/// Counts DisablePauseButton calls not yet matched by EnablePauseButton; the button is shown
	/// only while this is zero or below.
	/// </summary>
	private int removeClaims = 0;

	private ModularInputHandler mInputHandler;
	/// <summary>
	/// Ads state captured once in Start; Update repositions the button whenever the current
	/// Config.HasAds differs from it.
	/// </summary>
	private bool mAdsDisablesAtStart = false;

	#region INPUT_HANDLER
	public override bool WantsToClaim()
	{
		return true;
	}
	#endregion
	
	protected override void Start()
	{
		base.Start();

		mAdsDisablesAtStart = Config.HasAds;
		mInputHandler = GetComponent<ModularInputHandler>();

		mHandler.SetPriority(10000f);
		mSpriteRenderer = gameObject.AddComponent<SpriteRenderer>();
		mSpriteRenderer.sprite = pauseButtonSprite;
		// For example, a densityScale of 2 gives a uniform scale of 0.4.
		mDefaultScale = Vector3.one * 0.2f * ScreenData.densityScale;
		transform.localScale = mDefaultScale;

		// Must come after mDefaultScale and the sprite are set, because the position is computed
		// from both.
		SetToDefaultPosition();

		GlobalGameObjects.PauseHandler.OnGamePaused += OnGamePaused;

		Config.OnAdsDisabled += SetToDefaultPosition;
		Config.OnAdsEnabled += SetToDefaultPosition;

		this.OnInputEnd += this.OnTapped;

		GamePadButtonHint btnHint = this.gameObject.AddComponent<GamePadButtonHint>();
		btnHint.button = GamePadButton.kButtonB;
		// Puts the gamepad B hint 45% of the unscaled sprite size up and right of the centre,
		// slightly in front on z.
		btnHint.spriteOffset = new Vector3(mSpriteRenderer.sprite.bounds.size.x * 0.45f,
								           mSpriteRenderer.sprite.bounds.size.y * 0.45f,
										   -0.01f);
		btnHint.scale = Vector3.one;
	}

	private void SetToDefaultPosition()
	{
		Vector3 urc = ScreenHelper.GetScreenUpperRightCorner(true, false);
		Vector3 llc = ScreenHelper.GetScreenLowerLeftCorner(true);
		float zPos = 3f;
		
		// Insets the centre by half the scaled sprite size plus padding. With scale 0.4 and a
		// sprite 1 unit wide, x is the left edge + 0.2 + padding.
		transform.position = new Vector3(llc.x + (mDefaultScale.x * 0.5f * mSpriteRenderer.sprite.bounds.size.x) + Config.GetPaddingForZPosition(zPos),
		                                 urc.y - (mDefaultScale.y * 0.5f * mSpriteRenderer.sprite.bounds.size.y) - Config.GetPaddingForZPosition(zPos),
		                                 zPos);
	}

	protected void OnDestroy()
	{
		// Guards against the pause handler already being gone when this object is destroyed.
		if (GlobalGameObjects.PauseHandler != null)
		{
			GlobalGameObjects.PauseHandler.OnGamePaused -= OnGamePaused;
		}
		
		Config.OnAdsDisabled -= SetToDefaultPosition;
		Config.OnAdsEnabled -= SetToDefaultPosition;

		this.OnInputEnd -= this.OnTapped;
	}

	private void OnTapped()
	{
		// Taps do nothing while paused.
		if (GlobalGameObjects.PauseHandler.IsPaused()) return;
		
		GlobalGameObjects.MainMenuController.OpenSettingsMenu(false, false);
	}

	protected void UnPause()
	{
		GlobalGameObjects.PauseHandler.UnPause();
		mIsPaused = false;

		mSpriteRenderer.sprite = mIsPaused ? playButtonSprite : pauseButtonSprite;
	}

	private void Update()
	{
		if(mAdsDisablesAtStart != Config.HasAds)
		{
			SetToDefaultPosition();
		}
	}

	#region EVENTS
	public void OnGamePaused()
	{
		mIsPaused = true;

		mSpriteRenderer.sprite = mIsPaused ? playButtonSprite : pauseButtonSprite;
	}

	private void UpdatePauseButtonVisibility()
	{
		// Stops any running scale animation first, so two coroutines never fight over localScale.
		if(mAction != null)
		{
			StopCoroutine(mAction);
		}

		// Two Disable calls followed by one Enable leave the count at 1, so the button stays
		// hidden.
		if(removeClaims <= 0)
		{
			// Show
			mAction = Scale(true);
			StartCoroutine(mAction);
		}
		else if(gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			// Hide
			mAction = Scale(false);
			StartCoroutine(mAction);
		}
	}

	public void DisablePauseButton()
	{
		removeClaims++;
		UpdatePauseButtonVisibility();
	}
	
	public void EnablePauseButton()
	{
		removeClaims--;
		UpdatePauseButtonVisibility();
	}

	private IEnumerator Scale(bool up)
	{
		if(mInputHandler == null)
		{
			mInputHandler = this.GetComponent<ModularInputHandler>();
		}
		if(!up)
		{
			// Input is blocked as soon as hiding starts, and unblocked only after a show animation
			// completes.
			mInputHandler.BlockInput(true);
		}
		Vector3 startScale = this.transform.localScale;
		float timer = 0f;
		float duration = 0.25f;
		Vector3 targetScale = up ? mDefaultScale : Vector3.zero;
		// Lerps from the current scale, so an interrupted animation continues from where it
		// stopped, over 0.25 s measured with RealTimesystem.RealDeltaTime.
		while(timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			yield return new WaitForEndOfFrame();
			this.transform.localScale = Vector3.Lerp(startScale, targetScale, timer / duration);
		}
		// Snaps to the exact target, because the last lerp step can overshoot or fall short.
		this.transform.localScale = targetScale;
		if(up)
		{
			mInputHandler.BlockInput(false);
		}
	}
	#endregion
}
