/*
 * Wraps a callback as a tween that calls it when run, or on Skip if it hasn't run yet; progress is
 * 0 before the call and 1 after.
 */
using UnityEngine;
using System.Collections;

public class TweenAction : Tween 
{
	public delegate void Action();
	
	private Action RunAction;
	
	private bool mActionPerformed;
		
	public TweenAction(Action action)
	{
		this.RunAction = action;
	}
	
	public override IEnumerator Run()
	{
		RunAction();
		mActionPerformed = true;
		yield return null;
	}
	
	public override void Skip()
	{
		if (!mActionPerformed)
		{
			RunAction();
			mActionPerformed = true;
		}
	}
	
	public override float GetProgress()
	{
		return mActionPerformed ? 1 : 0;
	}
}
