using UnityEngine;

/// <summary>
/// The lights and shadows on a sheep, with the wool sprites tinted in the sheep's wool colour as
/// their default colour.
/// </summary>
public class ColorizableSheep : ColorizableObject
{
	/// <summary>
	/// Looks up the sheep's sprites again (e.g. after the roll sprite was swapped in), gives the
	/// wool sprites the wool colour and applies lights and shadows.
	/// </summary>
	public void UpdateSprites()
	{
		UpdateColorTypes();

		BaseAnimationController animationController = GetComponent<BaseAnimationController>();
		if (animationController != null)
		{
			Color woolColor = animationController.GetWoolColor();
			SheepSprite[] sprites = GetComponentsInChildren<SheepSprite>(true);
			for (int i = 0; i < sprites.Length; i++)
			{
				if (sprites[i].spriteType == SheepSprite.SheepSpriteType.kWool && sprites[i].spriteRenderer != null)
				{
					UpdateDefaultColorForRenderer(sprites[i].spriteRenderer, woolColor);
				}
			}
		}

		UpdateColor(true);
	}
}
