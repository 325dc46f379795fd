using UnityEngine;

/// <summary>
/// The pasture-increase offer shown at the pasture's edge when the flock presses against it: the
/// same content as PopupIncreasePasture (title, "+N" flock size, price tag between No and Yes),
/// but placed above FollowedTransform and kept there while the camera moves. It does not pause
/// the game.
/// </summary>
public class PopupPastureTooSmall : PopupIncreasePasture
{
	private Transform mFollowedTransform;
	private float mHalfHeight;

	public static Popup Create(PopupQueue.PopupPastureTooSmallParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 size = DEFAULT_SIZE;
		int layer = LayerMask.NameToLayer("UI");
		float currentHeight = DEFAULT_PADDING;
		GameObject root = new GameObject("PopupRoot");
		PopupPastureTooSmall popup = root.AddComponent<PopupPastureTooSmall>();
		popup.mPauseGame = param.ShouldPause;
		popup.mFollowedTransform = param.FollowedTransform;

		float height;
		GameObject title = CreateHeadline(size, param.Title, out height);
		title.transform.parent = root.transform;
		title.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING;

		Vector2 contentSize = new Vector2(size.x * 0.6f, 0.3f);
		GameObject content = popup.CreateContent(contentSize, param.FlockSizeIncrease);
		content.transform.parent = root.transform;
		content.transform.localPosition = new Vector3(0f, -currentHeight - contentSize.y * 0.5f, -1f);
		currentHeight += contentSize.y + DEFAULT_PADDING;

		float priceTagHeight;
		GameObject priceTag = popup.CreatePriceTag(param.Prices, out priceTagHeight);
		priceTag.transform.parent = root.transform;

		GameObject buttons = popup.GetButtons(size, BUTTON_HEIGHT, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, BACKGROUND_BORDER);
		buttons.transform.parent = root.transform;
		float rowHeight = Mathf.Max(BUTTON_HEIGHT, priceTagHeight);
		buttons.transform.localPosition = new Vector3(0f, -currentHeight - rowHeight * 0.5f, -1.1f);
		currentHeight += rowHeight + DEFAULT_PADDING;
		popup.PlacePriceTagBetweenButtons(priceTag, buttons);
		currentHeight += DEFAULT_PADDING;

		GameObject background = popup.CreateBackground(new Vector2(size.x, currentHeight), BACKGROUND_BORDER);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3(-size.x * 0.5f, -currentHeight, 0f);
		popup.customInputPreventer = background.GetComponent<Renderer>();

		popup.FinishLayout(root, currentHeight, layer, title, content, priceTag, buttons, background);
		popup.mHalfHeight = currentHeight * 0.5f * root.transform.localScale.y;
		popup.backbuttonCallback += param.CallbackCancel;
		GoogleAnalyticsHandler.LogView("PASTURE_TOO_SMALL_POPUP");
		return popup;
	}

	/// <summary>The popup and its root start where the followed object is.</summary>
	protected override Vector3 GetPositionForRootObject()
	{
		Vector3 position = GetFollowPosition();
		position.z = transform.position.z;
		transform.position = position;
		return position;
	}

	/// <summary>Moves the root so that the popup stays on the followed object.</summary>
	private void LateUpdate()
	{
		if (mRoot != null && mFollowedTransform != null && !mClosed)
		{
			Vector3 delta = GetFollowPosition() - transform.position;
			delta.z = 0f;
			mRoot.transform.position += delta;
		}
	}

	/// <summary>
	/// The followed object's screen point in the UI camera's world, raised by half the popup so the
	/// popup stands on it, and kept inside the screen.
	/// </summary>
	private Vector3 GetFollowPosition()
	{
		Camera uiCamera = GlobalGameObjects.UICamera;
		Camera worldCamera = Camera.main;
		if (mFollowedTransform == null || uiCamera == null || worldCamera == null)
		{
			return transform.position;
		}
		Vector3 screen = worldCamera.WorldToScreenPoint(mFollowedTransform.position);
		Vector3 position = uiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
		position.y += mHalfHeight;
		Vector3 lowerLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
		Vector3 upperRight = ScreenHelper.GetScreenUpperRightCorner(true);
		float halfWidth = DEFAULT_SIZE.x * 0.5f * transform.lossyScale.x;
		position.x = Mathf.Clamp(position.x, lowerLeft.x + halfWidth, Mathf.Max(lowerLeft.x + halfWidth, upperRight.x - halfWidth));
		position.y = Mathf.Clamp(position.y, lowerLeft.y + mHalfHeight, Mathf.Max(lowerLeft.y + mHalfHeight, upperRight.y - mHalfHeight));
		return position;
	}
}
