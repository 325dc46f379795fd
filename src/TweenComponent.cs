/*
 * Plays tweens one after another as nested coroutines, looping while repeatForever is set and
 * removing the component at the end if destroyOnFinish is set. mIndex marks the running tween and
 * is -1 when idle.
 */
using UnityEngine;
using System.Collections;

public class TweenComponent : MonoBehaviour 
{
	public bool repeatForever;
	public bool destroyOnFinish = true;
	
	private IEnumerator mainCoroutine;
	private IEnumerator currentCoroutine;
	
	private Tween[] mTweens;
	private int mIndex = -1;
    
	/// <summary>
	/// Skips the running tween and every later one, then stops the coroutines so none of them
	/// resumes.
	/// </summary>
	public void Skip()
	{
		if (mTweens != null && mTweens.Length > 0 && mIndex >= 0 && mIndex < mTweens.Length)
		{ 
			for (int i = mIndex; i < mTweens.Length; i++)
			{
				mTweens[i].Skip();
			}
			
			if (mainCoroutine != null)
			{
				StopCoroutine(mainCoroutine);
			}
			
			if (currentCoroutine != null)
			{
				StopCoroutine(currentCoroutine);
			}
		}
	}
	
	/// <summary>
	/// Starting here stores the outer coroutine so Skip can stop it; when Run is started elsewhere,
	/// Skip stops only the current tween's coroutine.
	/// </summary>
	public void RunInternally(params Tween[] tweens)
	{
		mainCoroutine = Run(tweens);;
		StartCoroutine(mainCoroutine);
	}
	
	public IEnumerator Run(params Tween[] tweens) 
	{
		mTweens = tweens;
		do
		{
			mIndex = 0;
			while (mIndex < tweens.Length)
			{
				currentCoroutine = tweens[mIndex].Run();
				yield return StartCoroutine(currentCoroutine);
				mIndex++;
			}
		}
		while (repeatForever);
		mIndex = -1;
		
		if (destroyOnFinish)
			GameObject.Destroy(this);
		yield return null;
	}
	
	/// <summary>
	/// Reports only the running tween's own progress, not that of the whole list; 1 when idle.
	/// </summary>
	public float GetProgress()
	{
		if (mIndex >= 0 && mIndex < mTweens.Length)
		{
			return mTweens[mIndex].GetProgress();
		}
		return 1;
	}
}
