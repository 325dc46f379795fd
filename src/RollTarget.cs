/*
 * Cross-fades into a left or right bounce state and, after that state has played, fades back to
 * the default. Bounce stops any running coroutine first, so only the latest bounce schedules the
 * return fade.
 */
using System.Collections;

using UnityEngine;
public class RollTarget : MonoBehaviour 
{
	public string bounceFromRightAnimation;
	public string bounceFromLeftAnimation;
	public string defaultAnimation;
	
	private Animator mAnimator;
	
	private IEnumerator bounceAnimation;
	
	protected void Awake() 
	{
		mAnimator = GetComponent<Animator>();	
	}
	
	public void Bounce(bool fromRight) 
	{
		if (bounceAnimation != null)
			StopCoroutine(bounceAnimation);
		
		bounceAnimation = AsyncBounce(fromRight);
		
		StartCoroutine(bounceAnimation);
	}
	
	private IEnumerator AsyncBounce(bool fromRight)
	{
		float transitionDuration = 0.25f;
		if (fromRight) {
			CrossFadeInFixedTime(bounceFromRightAnimation, transitionDuration);
		} else {
			CrossFadeInFixedTime(bounceFromLeftAnimation, transitionDuration);
		}
		// Waits the current state's length minus half the transition: a 1 second state with 0.25
		// gives 0.875 seconds.
		yield return new WaitForSeconds(mAnimator.GetCurrentAnimatorStateInfo(0).length - transitionDuration * 0.5f);
		CrossFadeInFixedTime(defaultAnimation, transitionDuration);
	}
	
	private void CrossFadeInFixedTime(string animationName, float transitionDuration)
	{
		// CrossFade takes a fraction of the current state's length, so 0.25 seconds over a 2
		// second state becomes 0.125.
		float normalizedTransitionDuration = transitionDuration / mAnimator.GetCurrentAnimatorStateInfo(0).length;
        mAnimator.CrossFade(animationName, normalizedTransitionDuration);
	}
}
