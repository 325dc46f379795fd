/*
 * Waits a fixed time counted with RealTimesystem.RealDeltaTime, clamping the timer so progress
 * ends at exactly 1; a 2 second delay reports 0.25 after half a second.
 */
using UnityEngine;
using System.Collections;

public class TweenDelay : Tween 
{
	private float mDelay;
	private float mTimer;
	
	public TweenDelay(float delay)
	{
		this.mDelay = delay;
	}
	
	public override IEnumerator Run()
	{
		mTimer = 0.0f;
		while (mTimer < mDelay) 
		{
			mTimer = Mathf.Min(mTimer + RealTimesystem.RealDeltaTime, mDelay);
			yield return null;
		}
	}
	
	public override void Skip() { }
	
	public override float GetProgress()
	{
		return mTimer / mDelay;
	}
}
