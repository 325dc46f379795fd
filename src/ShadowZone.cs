using UnityEngine;

/// <summary>
/// A shaded area, e.g. under a cloud: it darkens what stands in it towards shadowColor and
/// changes the heat of the sheep in it by heat per second (negative: cooling).
/// </summary>
public class ShadowZone : ColorZone
{
	public Color shadowColor = Color.gray;
	public float shadowStrength = 1f;

	protected override void ApplyTint(ColorizableObject colorizable)
	{
		colorizable.SetShadow(gameObject, shadowColor, shadowStrength);
	}

	protected override void RemoveTint(ColorizableObject colorizable)
	{
		colorizable.RemoveShadow(gameObject);
	}
}
