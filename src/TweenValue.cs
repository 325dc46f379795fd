/*
 * Drives a value from 0 to 1 over a duration, shapes it with an easing curve and passes the result
 * to the UpdateValue delegate every frame. The public constructor wires UpdateValue to give
 * Lerp(start, end) to an optional callback and then call ChangeValue; the protected one leaves
 * UpdateValue to subclasses.
 */
using UnityEngine;
using System.Collections;
using System;

public class TweenValue : Tween
{
	public delegate void ProgressAction(float progress);

	public ProgressAction UpdateValue;

	private float mStart;
	private float mEnd;
	private float mDuration;
	private float mCurrentDuration;

	private float mProgress = 0;

	private TweenType mType;
	
	private System.Action<float> mCallback;

	protected TweenValue(float duration, TweenType type)
	{
		mDuration = duration;
		mCurrentDuration = duration;
		mType = type;
	
	}

	public TweenValue(float start, float end, float duration, TweenType type, Action<float> callback = null)
	{
		mCallback = callback;
		mStart = start;
		mEnd = end;

		UpdateValue += ValueUpdate;
		
		mDuration = duration;
		mCurrentDuration = duration;
		mType = type;
	}
	
	/// <summary>
	/// Applies the curve's value at 1 once; the tween's own progress and timer stay unchanged.
	/// </summary>
	public override void Skip()
	{
		float progress = CalculateProgress(1.0f);
		UpdateValue(progress);

	}
	
	/// <summary>
	/// At 0.5 the sine curves give 0.293 for SineIn, 0.707 for SineOut and 0.5 for SineInOut.
	/// </summary>
	private float CalculateProgress(float progress)
	{
		switch(mType)
		{
		case TweenType.kTweenSineIn:
			progress =  1.0f - Mathf.Cos(progress * Mathf.PI / 2.0f);
			break;
		case TweenType.kTweenSineOut:
			progress =  Mathf.Sin(progress * Mathf.PI / 2.0f);
			break;
		case TweenType.kTweenSineInOut:
			progress =  (1.0f - Mathf.Cos(progress * Mathf.PI)) / 2.0f;
			break;
		case TweenType.kTweenLinear:
			break;
		// A polynomial that equals 1 at p = 1 and overshoots before it, about 1.056 at p = 0.5.
		case TweenType.kTweenElasticOut:
			if(progress == 0.0f || progress == 1.0f) break;
			float pSq = progress * progress;
			float pCub = pSq * progress;
			progress = 2.3025f * pCub * pSq - 2.4575f * pSq * pSq - 0.69f * pCub - 1.205f * pSq + 3.05f * progress;
			break;
		case TweenType.kTweenElasticIn:
			// Mirror of ElasticOut, computed as 1 - f(1 - p), so it dips below 0 early: about
			// -0.056 at p = 0.5.
			if(progress == 0.0f || progress == 1.0f) break;
			progress = 1.0f - progress;
			float pSqIn = progress * progress;
			float pCubIn = pSqIn * progress;
			progress = 2.3025f * pCubIn * pSqIn - 2.4575f * pSqIn * pSqIn - 0.69f * pCubIn - 1.205f * pSqIn + 3.05f * progress;
			progress = 1.0f - progress;
			break;
		case TweenType.kTweenQuartic:
			// Rises and falls back: 0 at p = 0, 0.667 at 1/6, 1 at 0.5, 0.667 at 5/6 and 0 at 1,
			// so the tween ends at its start value.
			if(progress < 1.0f/6.0f)
				progress = 24f * progress * progress;
			else if(progress < 5.0f/6.0f)
				progress = (3f - Mathf.Pow(3f * progress - 1.5f, 4)) / 3.0f;
			else
				progress = 8.0f * Mathf.Pow(3f * progress - 3f, 2.0f) / 3.0f;
			break;
		}
		
		return progress;
	}

	public override IEnumerator Run()
	{
		bool keepRunning = true;
		while (keepRunning)
		{
			mCurrentDuration -= RealTimesystem.RealDeltaTime;
			// Linear in elapsed time: a 2 second tween gives 0.25 after 0.5 seconds. A zero or
			// negative duration finishes in one update.
			mProgress = (mDuration <= 0) ? 1 : 1  - mCurrentDuration / mDuration;
			
			if (mProgress >= 1.0f)
			{
				mProgress = 1.0f;
				keepRunning = false;
			}
			
			float progress = CalculateProgress(mProgress);
			
            UpdateValue(progress);
			
			yield return null;
		}

		// Resets the timer so the same tween can run again.
		mCurrentDuration = mDuration;
		yield return null;
	}
	
	private void ValueUpdate(float progress)
	{
		if (mCallback != null)
		{
			// Mathf.Lerp clamps its factor to 0..1, so the callback never sees an elastic
			// overshoot.
			mCallback(Mathf.Lerp(mStart, mEnd, progress));
		}
		
		ChangeValue(progress);
	}
	
	public virtual void ChangeValue(float progress) { }

	public override float GetProgress()
	{
		return mProgress;
	}
}
