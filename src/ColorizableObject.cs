using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints the sprites of an object by the lights and shadows it stands in. Each light or shadow is
/// kept under the object that casts it (a ColorZone, a prop being placed), so it can be changed or
/// taken back by that source alone. The resulting colour of a sprite is its default colour, darkened
/// by the shadows (each lerped from white to its colour by its strength) and brightened by the
/// lights (each colour times its strength). Alpha stays the default's.
/// </summary>
public class ColorizableObject : MonoBehaviour
{
	private struct Tint
	{
		public Color color;
		public float strength;
	}

	public bool receiveLight = true;
	public bool receiveShadows = true;

	private Dictionary<SpriteRenderer, Color> mDefaultColors = new Dictionary<SpriteRenderer, Color>();
	private Dictionary<GameObject, Tint> mLights = new Dictionary<GameObject, Tint>();
	private Dictionary<GameObject, Tint> mShadows = new Dictionary<GameObject, Tint>();
	private bool mInitialized;

	protected virtual void Awake()
	{
		UpdateColorTypes();
	}

	/// <summary>
	/// Looks up the object's sprite renderers again (sprites may have been swapped, e.g. after an
	/// environment change). A renderer seen for the first time takes its current colour as its
	/// default; known renderers keep theirs; destroyed ones are forgotten.
	/// </summary>
	public virtual void UpdateColorTypes()
	{
		mInitialized = true;
		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
		Dictionary<SpriteRenderer, Color> defaults = new Dictionary<SpriteRenderer, Color>();
		for (int i = 0; i < renderers.Length; i++)
		{
			Color color;
			if (!mDefaultColors.TryGetValue(renderers[i], out color))
			{
				color = renderers[i].color;
			}
			defaults[renderers[i]] = color;
		}
		mDefaultColors = defaults;
	}

	/// <summary>
	/// Sets the colour a renderer has without lights and shadows.
	/// </summary>
	public void UpdateDefaultColorForRenderer(SpriteRenderer spriteRenderer, Color color)
	{
		if (spriteRenderer == null)
		{
			return;
		}
		if (!mInitialized)
		{
			UpdateColorTypes();
		}
		mDefaultColors[spriteRenderer] = color;
	}

	/// <summary>
	/// Puts every renderer back to its default colour; the lights and shadows stay recorded and
	/// apply again with the next UpdateColor.
	/// </summary>
	public void SetRendererToDefaultColor()
	{
		if (!mInitialized)
		{
			UpdateColorTypes();
		}
		foreach (KeyValuePair<SpriteRenderer, Color> pair in mDefaultColors)
		{
			if (pair.Key != null)
			{
				pair.Key.color = pair.Value;
			}
		}
	}

	/// <summary>
	/// Records the light that source casts on this object; a strength of 0 or less removes it.
	/// </summary>
	public void SetLight(GameObject source, Color color, float strength)
	{
		SetTint(mLights, source, color, strength);
	}

	/// <summary>
	/// Records the shadow that source casts on this object; a strength of 0 or less removes it.
	/// </summary>
	public void SetShadow(GameObject source, Color color, float strength)
	{
		SetTint(mShadows, source, color, strength);
	}

	public void RemoveLight(GameObject source)
	{
		if (source != null)
		{
			mLights.Remove(source);
		}
	}

	public void RemoveShadow(GameObject source)
	{
		if (source != null)
		{
			mShadows.Remove(source);
		}
	}

	public void UpdateColor()
	{
		UpdateColor(false);
	}

	/// <summary>
	/// Applies the recorded lights and shadows to the renderers. Without force, a renderer whose
	/// colour is already right is left alone.
	/// </summary>
	public virtual void UpdateColor(bool force)
	{
		if (!mInitialized)
		{
			UpdateColorTypes();
		}

		Color shadow = Color.white;
		Color light = Color.black;
		if (receiveShadows)
		{
			foreach (KeyValuePair<GameObject, Tint> pair in mShadows)
			{
				if (pair.Key == null) continue;
				Color c = Color.Lerp(Color.white, pair.Value.color, Mathf.Clamp01(pair.Value.strength));
				shadow = new Color(shadow.r * c.r, shadow.g * c.g, shadow.b * c.b, 1f);
			}
		}
		if (receiveLight)
		{
			foreach (KeyValuePair<GameObject, Tint> pair in mLights)
			{
				if (pair.Key == null) continue;
				light += pair.Value.color * pair.Value.strength;
			}
		}

		foreach (KeyValuePair<SpriteRenderer, Color> pair in mDefaultColors)
		{
			if (pair.Key == null) continue;
			Color d = pair.Value;
			Color target = new Color(
				Mathf.Clamp01(d.r * shadow.r + light.r),
				Mathf.Clamp01(d.g * shadow.g + light.g),
				Mathf.Clamp01(d.b * shadow.b + light.b),
				d.a);
			if (force || pair.Key.color != target)
			{
				pair.Key.color = target;
			}
		}
	}

	private static void SetTint(Dictionary<GameObject, Tint> tints, GameObject source, Color color, float strength)
	{
		if (source == null)
		{
			return;
		}
		if (strength <= 0f)
		{
			tints.Remove(source);
			return;
		}
		Tint tint;
		tint.color = color;
		tint.strength = strength;
		tints[source] = tint;
	}
}
