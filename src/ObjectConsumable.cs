using UnityEngine;

/// <summary>
/// A consumable drawn as an object of its own (a tuft of grass, a mushroom, a flower) rather than
/// sprite stages: the object shrinks as it is eaten. Its scale goes from minScale of the full
/// size at an empty consumable to the full size at maxConsumeValue, and it is hidden when nothing
/// is left.
/// </summary>
public class ObjectConsumable : SaveableConsumable, Highlightable
{
	/// <summary>
	/// The part of the object that is scaled; the object itself when not set.
	/// </summary>
	public Transform visual;
	public float minScale = 0.3f;

	private Vector3 mFullScale = Vector3.zero;

	public override void UpdateVisual()
	{
		Transform target = visual != null ? visual : transform;
		if (mFullScale == Vector3.zero)
		{
			mFullScale = target.localScale;
			if (mFullScale == Vector3.zero)
			{
				mFullScale = Vector3.one;
			}
		}

		float fill = maxConsumeValue > 0f ? Mathf.Clamp01(consumeValue / maxConsumeValue) : 0f;
		if (visual != null)
		{
			visual.gameObject.SetActive(fill > 0f);
		}
		if (fill > 0f)
		{
			target.localScale = mFullScale * Mathf.Lerp(minScale, 1f, fill);
		}
	}

	/// <summary>
	/// A flower or a mushroom by its pool type; other consumables are not highlighted.
	/// </summary>
	public int GetHighlightMask()
	{
		if (poolType == ObjectPool.ObjectType.kConsumableFlower)
		{
			return HighlightProperties.HIGHLIGHT_FLOWER;
		}
		return poolType == ObjectPool.ObjectType.kConsumableMushroom ? HighlightProperties.HIGHLIGHT_MUSHROOM : 0;
	}
}
