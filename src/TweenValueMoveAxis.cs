/*
 * Like TweenValueMove, except that each axis with equal start and end keeps its current local
 * coordinate every frame, so other code can move that axis meanwhile; start (0,1,0) and end
 * (4,1,0) change only x.
 */
using UnityEngine;

public class TweenValueMoveAxis : TweenValueTransform
{
	public TweenValueMoveAxis(Transform value, Vector3 start, Vector3 end, float duration, TweenType type) : base(value, start, end, duration, type)
	{
		UpdateValue += ChangeValue;
	}
	
	public override void ChangeValue(float progress)
	{
		mValue.localPosition = new Vector3(
			mStart.x == mEnd.x ? mValue.localPosition.x : mStart.x + (mEnd.x - mStart.x)*progress, 
			mStart.y == mEnd.y ? mValue.localPosition.y : mStart.y + (mEnd.y - mStart.y)*progress, 
			mStart.z == mEnd.z ? mValue.localPosition.z : mStart.z + (mEnd.z - mStart.z)*progress
		);
	}
}
