/*
 * Scales a Transform's localScale from start to end by the eased progress, unclamped, so elastic
 * curves overshoot the end scale.
 */
using UnityEngine;

public class TweenValueScale : TweenValueTransform
{
	public TweenValueScale(Transform value, Vector3 start, Vector3 end, float duration, TweenType type) : base(value, start, end, duration, type)
	{
		UpdateValue += ChangeValue;
	}
	
	public override void ChangeValue(float progress)
	{
		mValue.localScale = new Vector3(mStart.x + (mEnd.x - mStart.x)*progress, mStart.y + (mEnd.y - mStart.y)*progress, mStart.z + (mEnd.z - mStart.z)*progress);
	}
}
