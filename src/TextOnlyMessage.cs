using UnityEngine;

/// <summary>
/// A notice showing one line of text on the message background. MessageSystem drops a second
/// notice with the same text while the first is queued or showing.
/// </summary>
public class TextOnlyMessage : IMessageType
{
	public string MessageText = string.Empty;

	protected static readonly Vector2 TEXT_AREA = new Vector2(1.1f, 0.18f);

	public override void Initialize()
	{
		CreateBackground();
		CreateContent();
		InitializeRenderer();
		AddInputComponents();
		StartCoroutine(InitialCoroutine());
	}

	/// <summary>The text, centred on the message.</summary>
	protected virtual void CreateContent()
	{
		CreateTextObject(Vector3.zero, TEXT_AREA.x, CCText.HorizontalAnchorMode.Center, CCText.AlignmentMode.Center);
	}

	protected CCText CreateTextObject(Vector3 localPosition, float width, CCText.HorizontalAnchorMode anchor, CCText.AlignmentMode alignment)
	{
		GameObject textObject = new GameObject("Text");
		textObject.layer = gameObject.layer;
		textObject.transform.parent = transform;
		textObject.transform.localPosition = Vector3.zero;
		CCText text = Helper.CreateText(textObject, GlobalGameObjects.MessageSystem.textMaterial, MessageText);
		text.HorizontalAnchor = anchor;
		text.Alignment = alignment;
		Popup.FitTextBoxInSpace(text, width, TEXT_AREA.y, Popup.FONT_SIZE_TEXT);
		textObject.transform.localPosition = localPosition + new Vector3(0f, 0f, -0.1f);
		return text;
	}
}
