using UnityEngine;

/// <summary>
/// The water of a puddle as a consumable: sheep drink it, rain refills it (PuddleWaterController)
/// and it dries away. Its look is the puddle's size, which follows the water left: a puddle more
/// than half full is a big one (PuddleMeshGenerator.SetSize).
/// </summary>
public class PuddleConsumable : SaveableConsumable
{
	public override void UpdateVisual()
	{
		PuddleMeshGenerator puddle = GetComponent<PuddleMeshGenerator>();
		if (puddle != null && maxConsumeValue > 0f)
		{
			puddle.SetSize(consumeValue / maxConsumeValue);
		}
	}
}
