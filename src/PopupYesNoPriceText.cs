using UnityEngine;

/// <summary>
/// A yes/no question with a title, a description, and a price tag between the No and Yes buttons.
/// Yes runs CallbackConfirm, which pays; No, the back button and a tap outside run CallbackCancel.
/// </summary>
public class PopupYesNoPriceText : PopupYesNoPrice
{
	public static Popup Create(PopupQueue.PopupYesNoPriceTextParameters param)
	{
		return Build<PopupYesNoPriceText>(param, (popup, size) => popup.CreateDescription(size, param.Text), "YES_NO_PRICE_TEXT_POPUP");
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
