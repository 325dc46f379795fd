/*
 * Provides screen dpi and a density scale for sizing UI, each computed on first access and cached
 * for the rest of the run.
 */
using UnityEngine;

public class ScreenData : MonoBehaviour
{
	private const float DEFAULT_DPI = 160f;
	private const float DEFAULT_HEIGHT = 320;
	private const float MIN_DENSITY_SCALE = 0.75f;
	private const float MAX_DENSITY_SCALE = 1f;
	private const float DENSITY_SCALE_FACTOR = 1.5f;

	private static float _dpi = -1;
	public static float dpi
	{
		get
		{
			if (_dpi <= 0)
			{
				// A Screen.dpi of 0 or less falls back to 160.
				_dpi = Screen.dpi <= 0 ? DEFAULT_DPI : Screen.dpi;
			}
			return _dpi;
		}
	}

	private static float _densityScale = -1;
	public static float densityScale
	{
		get
		{
			if (_densityScale <= 0)
			{
				// Example: 320 dpi on a 1920-pixel-high screen gives 2 × 320 / 1920 ≈ 0.33,
				// clamped up to 0.75; 160 dpi at 320 pixels gives exactly 1.
				_densityScale = dpi / DEFAULT_DPI * (DEFAULT_HEIGHT / Screen.height);
				_densityScale = Mathf.Clamp(_densityScale, MIN_DENSITY_SCALE, MAX_DENSITY_SCALE);
			}
			return _densityScale;
		}
	}
}
