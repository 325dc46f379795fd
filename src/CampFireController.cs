/*
 * Animates a campfire on top of the FireController base: while lit, the log shadows wobble and
 * sparks follow the day/night state, and once unlit the log light fades out. Init hooks the
 * activation and deactivation callbacks, and each of them starts a ScaleFire coroutine that grows
 * or shrinks the fire between zero and maxFireScale over stateChangeDuration. mScaleAction holds
 * the running coroutine, so a new state change stops the old one first. mSparksActive is shared by
 * Update and the spark methods.
 */
using UnityEngine;
using System.Collections;

public class CampFireController : FireController {

	public SpriteRenderer logLightRenderer;
	public GameObject logShadows;
	public GameObject[] sparks;

	float mAnimationTimer = 0f;

	protected Transform mScalingHelper;
	Vector3 mLogShadowOffset;
	bool mSparksActive = false;
	IEnumerator mScaleAction = null;

	[SaveGameValue]
	public float maxFireScale { get; set; }

	protected override void Init() {
		base.Init();

		mScalingHelper = transform.FindChild("Complete_Root/ScalingHelper");
		// The helper's starting x scale becomes the full size, and ScaleFire applies it uniformly
		// to all three axes.
		maxFireScale = mScalingHelper.transform.localScale.x;
		mLogShadowOffset = logShadows.transform.localPosition;

		activateFireCallback += OnFireActivated;
		deactivateFireCallback += OnFireDeactivated;
	}

	protected void Update() {
		if (fireIsActive) {
			// A random extra of up to 0.005 per frame keeps the sway from repeating exactly.
			mAnimationTimer += Time.deltaTime + Random.Range(0f, 0.005f);
			Vector3 newPosition = new Vector3(Mathf.Sin(mAnimationTimer * Mathf.PI) * 0.005f, Mathf.Cos(mAnimationTimer * Mathf.PI * 0.75f) * 0.01f, 0f);
			logShadows.transform.localPosition = mLogShadowOffset + newPosition;

			// The previous state is kept so sparks are switched only on a day/night transition,
			// not every frame.
			bool sparksActive = mSparksActive;
			mSparksActive = GlobalGameObjects.DayController.IsNight();
			if (sparksActive != mSparksActive) {
				if (mSparksActive) {
					ActivateSparks();
				} else {
					DeactivateSparks();
				}
			}
		} else {
			logShadows.transform.localPosition = mLogShadowOffset;

			if (logLightRenderer.enabled) {
				Color color = logLightRenderer.color;
				// Alpha drops by 2 per second, so a fade from full white takes 0.5 seconds.
				color.a -= Time.deltaTime / 0.5f;
				color.a = Mathf.Max(color.a, 0f);
				logLightRenderer.color = color;
				if (color.a <= 0f) {
					logLightRenderer.enabled = false;
				}
			}
		}
	}

	void OnFireActivated() {
		if (mSparksActive) {
			ActivateSparks();
		}
		logLightRenderer.enabled = true;
		logLightRenderer.color = Color.white;

		// Stopping the running scale coroutine keeps two of them from writing localScale at once.
		if (mScaleAction != null) {
			StopCoroutine(mScaleAction);
		}
		mScaleAction = ScaleFire(true);
		StartCoroutine(mScaleAction);
	}

	void OnFireDeactivated() {
		DeactivateSparks();

		if (mScaleAction != null) {
			StopCoroutine(mScaleAction);
		}
		mScaleAction = ScaleFire(false);
		StartCoroutine(mScaleAction);
	}

	void ActivateSparks() {
		mSparksActive = true;
		foreach (GameObject spark in sparks) {
			spark.SetActive(true);
		}
	}

	void DeactivateSparks() {
		mSparksActive = false;
		foreach (GameObject spark in sparks) {
			spark.SetActive(false);
		}
	}

	IEnumerator ScaleFire(bool fadeIn) {
		float timer = 0f;
		while (timer < stateChangeDuration) {
			yield return new WaitForEndOfFrame();
			timer += Time.deltaTime;
			// Example: with stateChangeDuration 2 and timer 0.5, percentage is 0.25, so a fade-out
			// sets the scale to 0.75 of maxFireScale.
			float percentage = timer / stateChangeDuration;
			mScalingHelper.transform.localScale = Vector3.one * maxFireScale * (fadeIn ? percentage : 1f - percentage);
		}
		// The timer can overshoot the duration, so the scale is snapped to exactly full or zero at
		// the end.
		mScalingHelper.transform.localScale = Vector3.one * maxFireScale * (fadeIn ? 1 : 0);
		mScaleAction = null;
	}

}
