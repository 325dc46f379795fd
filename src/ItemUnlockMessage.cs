using UnityEngine;

/// <summary>
/// The notice that items are unlocked: a headline and, beside it, the icons of the unlocked items
/// (mIcons), which the message takes over and destroys with itself.
/// </summary>
public class ItemUnlockMessage : ItemMessage
{
	private const float ICON_HEIGHT = 0.17f;
	private const float ICON_GAP = 0.03f;

	public override void Initialize()
	{
		CreateBackground();
		CreateContent();
		InitializeRenderer();
		AddInputComponents();
		StartCoroutine(InitialCoroutine());
	}

	protected virtual string GetHeadline()
	{
		return galrerel.Language.Get("T_LEVELUP_ITEMS");
	}

	private void CreateContent()
	{
		Vector2 area = new Vector2(1.1f, 0.18f);
		int iconCount = mIcons != null ? mIcons.Count : 0;
		// Up to half the width goes to the icons; the headline takes the rest.
		float iconsWidth = iconCount > 0 ? Mathf.Min(area.x * 0.5f, iconCount * (ICON_HEIGHT + ICON_GAP)) : 0f;
		float iconSize = iconCount > 0 ? Mathf.Min(ICON_HEIGHT, iconsWidth / iconCount - ICON_GAP) : 0f;

		GameObject textObject = new GameObject("Text");
		textObject.layer = gameObject.layer;
		textObject.transform.parent = transform;
		CCText text = Helper.CreateText(textObject, GlobalGameObjects.MessageSystem.textMaterial, GetHeadline());
		float textWidth = area.x - iconsWidth;
		Popup.FitTextBoxInSpace(text, textWidth, area.y, Popup.FONT_SIZE_TEXT);
		textObject.transform.localPosition = new Vector3(-area.x * 0.5f + textWidth * 0.5f, 0f, -0.1f);

		float x = area.x * 0.5f - iconsWidth;
		for (int i = 0; i < iconCount; i++)
		{
			GameObject icon = mIcons[i];
			if (icon == null)
			{
				continue;
			}
			icon.transform.parent = transform;
			icon.transform.localScale = Vector3.one;
			icon.SetActive(true);
			Renderer iconRenderer = icon.GetComponentInChildren<Renderer>();
			if (iconRenderer != null)
			{
				float size = Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y);
				if (size > Mathf.Epsilon)
				{
					icon.transform.localScale = Vector3.one * (iconSize / size);
				}
			}
			icon.transform.localPosition = new Vector3(x + ICON_GAP * 0.5f + iconSize * 0.5f, 0f, -0.1f);
			foreach (Transform child in icon.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = gameObject.layer;
			}
			x += iconSize + ICON_GAP;
		}
	}
}
