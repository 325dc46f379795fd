using UnityEngine;

/// <summary>
/// Colours the particles of a particle system: the default colour is set by the spawner (e.g. an
/// egg's colour for its shards) and drawn through the particle renderer's material.
/// </summary>
public class ColorizableParticleSystem : MonoBehaviour
{
	private Color mDefaultColor = Color.white;
	private Color mAppliedColor;
	private bool mApplied;

	public void SetDefaultcolor(Color color)
	{
		mDefaultColor = color;
		UpdateColor(true);
	}

	public Color GetDefaultColor()
	{
		return mDefaultColor;
	}

	/// <summary>
	/// Hands the default colour to the renderer's material; without force only when it changed.
	/// </summary>
	public void UpdateColor(bool force)
	{
		if (!force && mApplied && mAppliedColor == mDefaultColor)
		{
			return;
		}
		Renderer particleRenderer = GetComponent<Renderer>();
		if (particleRenderer != null && particleRenderer.material != null)
		{
			particleRenderer.material.color = mDefaultColor;
		}
		mAppliedColor = mDefaultColor;
		mApplied = true;
	}
}
