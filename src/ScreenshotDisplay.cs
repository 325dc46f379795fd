/*
 * Shows a screenshot button in the lower right corner that slides off the right edge while hidden.
 * DisableButton and EnableButton count nested hide requests. One coroutine at a time moves the
 * button toward whichever end the counter calls for.
 */
using UnityEngine;
using System.Collections;
public class ScreenshotDisplay : MonoBehaviour 
{
	public Sprite buttonSprite;

	private GameObject mButton;

	private Vector3 mPositionVisible = Vector3.zero;
	private Vector3 mPositionHidden = Vector3.zero;

	private int mHideCounter = 0;
	private IEnumerator mMoveAction = null;

	private void Start()
	{
		// Clicking calls TakeScreenshot, and the size follows ScreenData.densityScale.
		mButton = BasicButton.CreateButton("ScreenshotButton", buttonSprite, TakeScreenshot, transform, 5000, true);
		mButton.transform.localScale = Vector3.one * 0.3f * ScreenData.densityScale;

		// Two hints show the upper shoulder buttons, one on each side below the button.
		GamePadButtonHint hint = mButton.AddComponent<GamePadButtonHint>();
		hint.button = GamePadButton.kButtonLeftShoulderUpper;
		hint.spriteOffset = new Vector3(-0.35f, -0.5f, -0.2f);
		hint.scale = Vector3.one * 0.8f;

		hint = mButton.AddComponent<GamePadButtonHint>();
		hint.button = GamePadButton.kButtonRightShoulderUpper;
		hint.spriteOffset = new Vector3(0.35f, -0.5f, -0.2f);
		hint.scale = Vector3.one * 0.8f;

		Vector3 lowerLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
		Vector3 upperRight = ScreenHelper.GetScreenUpperRightCorner(true, true);
		SpriteRenderer rend = mButton.GetComponent<SpriteRenderer>();
		// The visible position is inset from the lower right corner by the sprite's half size plus
		// a small margin, so the whole sprite stays on screen.
		mPositionVisible = new Vector3(upperRight.x, lowerLeft.y, 3f);
		mPositionVisible.x -= rend.bounds.extents.x + 0.025f;
		mPositionVisible.y += rend.bounds.extents.y + 0.08f;
		mButton.transform.position = mPositionVisible;
		mPositionHidden = mPositionVisible;
		// The hidden position lies past the right edge by the half size plus 0.25, so the sprite
		// is fully off screen.
		mPositionHidden.x = ScreenHelper.GetScreenUpperRightCorner(false, true).x + rend.bounds.extents.x + 0.25f;
	}

	private void TakeScreenshot()
	{
		GlobalGameObjects.ScreenshotManager.TakeScreenshot(Camera.main.pixelWidth, Camera.main.pixelHeight, Camera.main);
	}

	public void EnableButton()
	{
		// The counter never drops below zero, so extra enables cannot cancel later disables; the
		// button shows only once every disable is matched.
		this.mHideCounter = Mathf.Max(this.mHideCounter - 1, 0);
		this.MoveButton();
	}

	public void DisableButton()
	{
		this.mHideCounter++;
		this.MoveButton();
	}

	private void MoveButton()
	{
		// Only one move runs at a time; a running coroutine reads the counter each frame, so it
		// changes direction itself.
		if (mMoveAction == null)
		{
			mMoveAction = this.UpdateVisibility();
			StartCoroutine(mMoveAction);
		}
	}

	public GameObject GetButton()
	{
		return this.mButton;
	}

	private IEnumerator UpdateVisibility()
	{
		float speed = 1.5f;

		// Moves at least one step per start, 1.5 units per unit of RealTimesystem.RealDeltaTime,
		// and stops once the button is clamped at either end.
		do
		{
			yield return null;
			if (this.mHideCounter > 0)
			{
				mButton.transform.position += Vector3.right * RealTimesystem.RealDeltaTime * speed;
				if (mButton.transform.position.x > mPositionHidden.x)
				{
					mButton.transform.position = mPositionHidden;
				}
			}
			else
			{
				mButton.transform.position += Vector3.left * RealTimesystem.RealDeltaTime * speed;
				if (mButton.transform.position.x < mPositionVisible.x)
				{
					mButton.transform.position = mPositionVisible;
				}
			}
		}
		while (mButton.transform.position.x > mPositionVisible.x && mButton.transform.position.x < mPositionHidden.x);

		// Clearing the handle lets the next EnableButton or DisableButton call start a new move.
		mMoveAction = null;
	}
}
