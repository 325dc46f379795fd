using UnityEngine;

/// <summary>
/// A notice with an icon at its left end and the text beside it. MessageSystem drops a second
/// notice with the same text and sprite while the first is queued or showing.
/// </summary>
public class TextWithIconMessage : TextOnlyMessage
{
	public Sprite sprite;

	protected override void CreateContent()
	{
		float iconHeight = TEXT_AREA.y;
		float left = -TEXT_AREA.x * 0.5f;
		float iconWidth = 0f;
		if (sprite != null)
		{
			GameObject icon = new GameObject("Icon");
			icon.layer = gameObject.layer;
			icon.transform.parent = transform;
			SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
			iconRenderer.sprite = sprite;
			float size = Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y);
			if (size > Mathf.Epsilon)
			{
				icon.transform.localScale = Vector3.one * (iconHeight / size);
			}
			iconWidth = iconRenderer.bounds.size.x;
			icon.transform.localPosition = new Vector3(left + iconWidth * 0.5f, 0f, -0.1f);
			iconWidth += 0.04f;
		}
		float textWidth = TEXT_AREA.x - iconWidth;
		CreateTextObject(new Vector3(left + iconWidth, 0f, 0f), textWidth, CCText.HorizontalAnchorMode.Left, CCText.AlignmentMode.Left);
	}
}
