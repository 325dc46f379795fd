using UnityEngine;

/// <summary>
/// The body sprites of a rolling adult sheep, one per wool size (index = wool size, from no wool
/// to maximum), set in the scene.
/// </summary>
public class WoolSpriteProvider : MonoBehaviour
{
	public Sprite[] rollSprites = new Sprite[0];

	public Sprite GetRollSpriteForWoolSize(WoolSizeController.WoolSize woolSize)
	{
		if (rollSprites == null || rollSprites.Length == 0)
		{
			return null;
		}
		int index = Mathf.Clamp((int)woolSize, 0, rollSprites.Length - 1);
		return rollSprites[index];
	}
}
