/*
 * Scales the given transforms between night and day sizes by DayController.dayTimeValue, where 0
 * gives scaleNight and 1 gives scaleDay.
 */
using UnityEngine;

public class ScaleByDaytime : MonoBehaviour {

	public Vector3 scaleDay = Vector3.one;
	public Vector3 scaleNight = Vector3.one;

	public Transform[] transforms;

	private float mLastDayTimeValue;

	private void Update() {
		float dayTimeValue = DayController.dayTimeValue;

		// Reapplies only on a change; OnEnable applies at once so a re-enabled object is not left
		// at an old scale.
		if (dayTimeValue != mLastDayTimeValue) {
			SetScaleByDayTimeValue(dayTimeValue);
		}
	}

	private void OnEnable() {
		SetScaleByDayTimeValue(DayController.dayTimeValue);
	}

	private void SetScaleByDayTimeValue(float dayTimeValue) {
		Vector3 dayTimeScale = Vector3.Lerp(scaleNight, scaleDay, dayTimeValue);
		for (int i=0; i<transforms.Length; i++) {
			transforms[i].localScale = dayTimeScale;
		}
		mLastDayTimeValue = dayTimeValue;
	}
	
}
