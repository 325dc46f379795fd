using UnityEngine;

/// <summary>
/// The info page of the settings: a headline with the info icon, the info text in a scroll area
/// with a scrollbar when it is longer than the box, and a close button. Closing (button, back,
/// tap outside) runs CallbackClose once.
/// </summary>
public class PopupInfo : PopupSettingsPage
{
	public static Popup Create(PopupQueue.PopupInfoParameters param)
	{
		Vector2 size = new Vector2(2f, 1.6f);
		Vector2 headlineSize = PopupConfiguration.InfoHeadlineSize();
		float border;
		PopupInfo popup = CreatePage<PopupInfo>("Popup_Info", size, param.ShouldPause, param.CallbackClose, param.Target,
			param.Headline, headlineSize, PopupConfiguration.InfoIcon(), new Vector4(1f, 0.85f, 0.25f, 1f), out border);

		// The text box fills the popup below the headline, leaving room for the scrollbar on the
		// right.
		StretchBox textBox = new StretchBox(size.x - 2f * border - SCROLLBAR_WIDTH, size.y - headlineSize.y - 2f * border, border * 0.5f, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		textBox.SetColor(new Color(0.99607843137f, 0.99607843137f, 0.85490196078f, 1f));
		textBox.gameObject.transform.parent = popup.transform;
		textBox.gameObject.transform.localPosition = new Vector3(border, border, -0.04f);

		ModularInputHandler scrollInputHandler;
		GameObject scrollRoot = popup.CreateScrollArea(new Vector2(textBox.width, textBox.height), border, out scrollInputHandler);

		float textBorder = border * 0.5f;
		GameObject textCarrier = CreateScrollbarText(textBox, textBorder, param.Text, popup.mIsMainMenu, scrollInputHandler, PopupConfiguration.InfoText());
		textCarrier.transform.parent = scrollRoot.transform;
		textCarrier.transform.localPosition = new Vector3(textBorder, textBox.height - textBorder, -0.01f);
		CCText text = textCarrier.GetComponentInChildren<CCText>();
		text.mesh.RecalculateBounds();
		float textHeight = text.GetComponent<Renderer>().bounds.size.y;
		popup.AddScrollbar(scrollRoot, size, border, textBox.height, Mathf.Max(0f, textHeight - (textBox.height - 2f * textBorder)));

		popup.CreatePageCloseButton(PopupConfiguration.CloseButtonYellow(), size, border);
		popup.FinishPage(size, "INFO_POPUP");
		return popup;
	}
}
