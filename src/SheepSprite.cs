/*
 * Marks a sprite as default or wool and caches this object's SpriteRenderer on first access. The
 * lookup repeats on each access while no SpriteRenderer is found.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/SheepSprite")]
public class SheepSprite : MonoBehaviour
{
    public enum SheepSpriteType
    {
        kDefault,
        kWool
    }

    public SheepSpriteType spriteType = SheepSpriteType.kDefault;

    private SpriteRenderer _spriteRenderer;

	public SpriteRenderer spriteRenderer 
	{
		get
		{
			if(_spriteRenderer == null)
			{
				_spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
			}
			
			return _spriteRenderer;
		}
	}
}
