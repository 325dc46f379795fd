/*
 * Tracks how wet an object is: rain raises rainAmount up to maxRainAmount, subclasses call
 * ReduceRainAmount to dry it, and the abstract callbacks report drenching and saturation.
 */
using UnityEngine;

[AddComponentMenu("")]
public abstract class RainTarget : MonoBehaviour {

	// warn: do not access fields directly !
	// warn: NEVER CHANGE SETTINGS AT RUNTIME!
	[HideInInspector]
	public float rainAmount;
	[HideInInspector]
	public float maxRainAmount = 100;
	[HideInInspector]
	public float rainLostPerSecond = 20;
	[HideInInspector]
	public bool isDrenched;

	public abstract void OnMaxRainAmountReached();
	public abstract void OnDrench();


	public virtual float HitByRain(float amount) {
		float oldAmount = rainAmount;
		if (rainAmount < maxRainAmount) {
			rainAmount += amount;

			// Drenched is set above half full but cleared only at a quarter or less, so it does
			// not flicker around one threshold.
			if (!isDrenched && rainAmount > maxRainAmount * 0.5f) {
				isDrenched = true;
				OnDrench();
			}

			if (rainAmount >= maxRainAmount) {
				// Runs before the clamp, so the callback sees the overshoot. Example: max 100, 90
				// + 20 gives 110, then clamps to 100 and returns 10.
				OnMaxRainAmountReached();
				rainAmount = maxRainAmount;
			}
		}
		// Returns the rain actually absorbed, which is 0 once full.
		return rainAmount - oldAmount;
	}

	protected virtual void ReduceRainAmount(float dt) {
		if (rainAmount > 0) {
			rainAmount -= dt * rainLostPerSecond;

			if (isDrenched && rainAmount <= maxRainAmount * 0.25f) {
				isDrenched = false;
			}

			if (rainAmount < 0)
				rainAmount = 0;
		}
	}
}
