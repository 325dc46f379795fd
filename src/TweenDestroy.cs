/*
 * Destroys a GameObject when run. Progress becomes 1 only if there was an object to destroy, and
 * Skip leaves it in place.
 */
using UnityEngine;
using System.Collections;

public class TweenDestroy : Tween
{
	public TweenDestroy(GameObject target)
	{
		mTarget = target;	
	}
	
	private GameObject mTarget;
	private float mProgress;
	
	public override IEnumerator Run()
	{
		if (mTarget != null)
		{
			GameObject.Destroy(mTarget);
			mProgress = 1;
		}
		yield return null;
	}
	
	public override void Skip() { }
	
	public override float GetProgress()
	{
		return mProgress;
	}
}
