/*
 * Holds a Transform and start and end vectors; the protected TweenValue constructor leaves
 * UpdateValue empty, so each subclass adds its own ChangeValue.
 */
using UnityEngine;

public abstract class TweenValueTransform : TweenValue
{
	protected Transform mValue;
	protected Vector3 mStart;
	protected Vector3 mEnd;
	
	public TweenValueTransform(Transform value, Vector3 start, Vector3 end, float duration, TweenType type) : base(duration, type)
	{
		mValue = value;
		mStart = start;
		mEnd = end;
	}
	
	public abstract override void ChangeValue(float progress);
}
