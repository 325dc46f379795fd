/*
 * Moves a Transform's localPosition from start to end by the eased progress without clamping, so
 * elastic curves overshoot, reaching about 1.056 of the way.
 */
using UnityEngine;

public class TweenValueMove : TweenValueTransform
{
	public TweenValueMove(Transform value, Vector3 start, Vector3 end, float duration, TweenType type)
		: base(value, start, end, duration, type)
	{
		UpdateValue += ChangeValue;
	}

	public override void ChangeValue(float progress)
	{
		mValue.localPosition = new Vector3(mStart.x + (mEnd.x - mStart.x)*progress, mStart.y + (mEnd.y - mStart.y)*progress, mStart.z + (mEnd.z - mStart.z)*progress);
	}
}
