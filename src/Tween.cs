/*
 * Base for coroutine tweens that can be skipped to their end and report progress; TweenType
 * selects TweenValue's easing curve.
 */
using UnityEngine;
using System.Collections;

public abstract class Tween
{
	public enum TweenType
	{
		kTweenLinear,
		kTweenSineIn,
		kTweenSineOut,
		kTweenSineInOut,
		kTweenElasticOut,
		kTweenElasticIn,
		kTweenQuartic
	}
	
	public abstract void Skip();
	public abstract IEnumerator Run();
	public abstract float GetProgress();
}
