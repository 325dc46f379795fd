/*
 * Overrides UpdateVisual with an empty body, so consumption changes nothing here.
 */
using UnityEngine;

public class GrowingConsumable : Consumable
{
	public override void UpdateVisual ()
	{
	}
}
