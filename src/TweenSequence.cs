/*
 * Runs tweens in order, each as its own coroutine on this component, then removes the component;
 * it first stops this component's other coroutines.
 */
using UnityEngine;
using System.Collections;

public class TweenSequence : MonoBehaviour 
{	
    public IEnumerator Run(params Tween[] tweens) 
	{
		StopAllCoroutines();
		foreach (Tween tween in tweens)
		{
			yield return StartCoroutine(tween.Run());
		}
		GameObject.Destroy(this);
		yield return null;
	}
}
