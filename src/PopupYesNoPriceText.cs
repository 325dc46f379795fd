using UnityEngine;

/// <summary>
/// A yes/no question with a title, a description, and a price tag between the No and Yes buttons.
/// Yes runs CallbackConfirm, which pays; No, the back button and a tap outside run CallbackCancel.
/// </summary>
public class PopupYesNoPriceText : PopupYesNoPrice
{
	public static Popup Create(PopupQueue.PopupYesNoPriceTextParameters param)
	{
		if (param.ShouldPause)
		{
			StopTimeScale();
		}
		Vector2 size = DEFAULT_SIZE;
		int layer = LayerMask.NameToLayer("UI");
		float currentHeight = DEFAULT_PADDING;
		GameObject root = new GameObject("PopupRoot");
		PopupYesNoPriceText popup = root.AddComponent<PopupYesNoPriceText>();
		popup.mPauseGame = param.ShouldPause;

		float height;
		GameObject title = CreateHeadline(size, param.Title, out height);
		title.transform.parent = root.transform;
		title.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING * DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON;

		GameObject description = popup.CreateDescription(size, param.Text);
		description.transform.parent = root.transform;
		height = description.GetComponentInChildren<Renderer>().bounds.size.y;
		description.transform.localPosition = new Vector3(0f, -currentHeight - height * 0.5f, -1f);
		currentHeight += height + DEFAULT_PADDING;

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

		popup.FinishLayout(root, currentHeight, layer, title, description, priceTag, buttons, background);
		popup.backbuttonCallback += param.CallbackCancel;
		GoogleAnalyticsHandler.LogView("YES_NO_PRICE_TEXT_POPUP");
		return popup;
	}

	/// <summary>
	/// The description text, centred on the returned carrier and fitted into 80% of the popup
	/// width and at most 0.5 of height; its renderer is a child of the carrier.
	/// </summary>
	protected GameObject CreateDescription(Vector2 size, string text)
	{
		GameObject carrier = new GameObject("DescriptionCarrier");
		GameObject textObject = new GameObject("Description");
		textObject.transform.parent = carrier.transform;
		textObject.transform.localPosition = Vector3.zero;
		CCText description = Helper.CreateText(textObject, GlobalGameObjects.PopupProvider.materialChallengeDescription, text);
		description.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		description.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		description.Alignment = CCText.AlignmentMode.Center;
		FitTextBoxInSpace(description, size.x * 0.8f, 0.5f, FONT_SIZE_TEXT);
		return carrier;
	}
}
