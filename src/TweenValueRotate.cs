/*
 * Rotates a Transform's local Euler angles with Mathf.LerpAngle, which takes the shorter way
 * around 360 degrees: from 350 to 10 it turns 20 degrees through 0.
 */
using UnityEngine;

public class TweenValueRotate : TweenValueTransform
{
	public TweenValueRotate(Transform value, Vector3 start, Vector3 end, float duration, TweenType type) : base(value, start, end, duration, type)
	{
		UpdateValue += ChangeValue;
	}
	
	public override void ChangeValue(float progress)
	{
		mValue.localEulerAngles = new Vector3(Mathf.LerpAngle(mStart.x, mEnd.x, progress), Mathf.LerpAngle(mStart.y, mEnd.y, progress), Mathf.LerpAngle(mStart.z, mEnd.z, progress));
	}
}
