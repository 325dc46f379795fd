using UnityEngine;
using System.Collections;

public class Grow : MonoBehaviour
{
	[HideInInspector] public Vector3 startScale = Vector3.zero;
	[HideInInspector] public float duration = 0.5f;
	[HideInInspector] public float factor = 0.75f;
	[HideInInspector] public float shrinkFactor = 0.4f;
	private Vector3 targetScale;
	
	public void Start()
	{
		StartCoroutine(GrowAction());
	}
	
	public void Finish()
	{
		// If Finish runs before the coroutine has read the scale, targetScale is zero and the
		// current scale is kept.
		transform.localScale = targetScale.sqrMagnitude == 0f ? transform.localScale : targetScale;
		Object.Destroy(this);
	}

	private IEnumerator GrowAction()
	{
		targetScale = transform.localScale;
		// Only the y of startScale is squashed; with the default zero start this has no effect.
		startScale.y *= (1 - shrinkFactor);

		// Overshoots to 130% of the final scale and then settles back, for a pop-in.
		Vector3 temporaryTargetScale = targetScale * 1.3f;
		
		// Animation can be interrupted and the target scale can be changed
		// by calling Finish(). The animation then ends prematurely.
		// This is the desired behavior for cases where the animation is to interrupted
		// and replaced with another state.
		
		float time = 0f;
		while(time < duration)
		{
			if(time < factor*duration)
			{
				float percentage = time / (duration * factor);
				float sin = Mathf.Sin(percentage * Mathf.PI / 2f);
				transform.localScale = Vector3.Lerp(startScale, temporaryTargetScale, sin);
			}
			else
			{
				float percentage = (time - duration*factor) / (duration * (1-factor));
				float cos = (1 + Mathf.Cos(percentage * Mathf.PI)) / 2;
				// The settle phase uses only the x of the target and scales uniformly, so a
				// non-uniform target scale only appears at the final assignment.
				float scale = targetScale.x + cos * (temporaryTargetScale.x - targetScale.x);
				transform.localScale = new Vector3(scale,scale,scale);
			}

			time += Time.deltaTime;
			yield return null;
		}

		transform.localScale = targetScale;
		Object.Destroy(this);

		yield return null;
	}
}
