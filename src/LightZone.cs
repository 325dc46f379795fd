using UnityEngine;

/// <summary>
/// A lit area, e.g. around a campfire or a stove: it brightens what stands in it and warms the
/// sheep in it by heat per second (0 while the fire is out).
/// </summary>
public class LightZone : ColorZone
{
	public Color lightColor = new Color(0.25f, 0.15f, 0.05f, 1f);
	public float lightStrength = 1f;

	protected override void ApplyTint(ColorizableObject colorizable)
	{
		colorizable.SetLight(gameObject, lightColor, lightStrength);
	}

	protected override void RemoveTint(ColorizableObject colorizable)
	{
		colorizable.RemoveLight(gameObject);
	}
}
