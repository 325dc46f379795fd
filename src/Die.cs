/*
 * Added to an object to animate it away, then either returns it to the ObjectPool or destroys it.
 * The coroutine waits until the child ModularInputHandler has no user input, blocks input, briefly
 * grows the object and shrinks it to zero over duration, optionally waits delay, and then unblocks
 * input. Pool deactivation stops the animation, restores the scale and removes this component.
 */
using UnityEngine;
using System.Collections;

public class Die : MonoBehaviour, IPoolable
{
	public float duration = 0.25f;
	public float delay = 0f;
	IEnumerator mDieAction;

	Vector3 mStartScale = Vector3.zero;
	
	void Start ()
	{
		mStartScale = transform.localScale;
		mDieAction = DieAction();
		StartCoroutine(mDieAction);
	}

	IEnumerator DieAction()
	{
        ModularInputHandler inputHandler = GetComponentInChildren<ModularInputHandler>();
        while (inputHandler != null && inputHandler.HasUserInput())
            yield return null;

        if (inputHandler != null)
            inputHandler.BlockInput(true);

		float temporaryTargetScale = 1.1f * mStartScale.x;
		float time = 0f;
		float scale = 1f;
		float factor = 0f;

		while(time < duration)
		{
			time += Time.deltaTime;
            factor = time/duration;

			if(factor < 0.5f)
			{	
                // Only the x scale is used. The first half eases up to 1.1 times that scale with a
                // cosine curve, and the second half falls to zero; with duration 0.25, the scale
                // is 1.1x at 0.125 s and zero at 0.25 s.
                scale = mStartScale.x + (temporaryTargetScale - mStartScale.x) * (1.0f - Mathf.Cos(2 * factor * Mathf.PI)) / 2.0f;
			}
			else
			{
                scale = temporaryTargetScale * Mathf.Cos((factor - 0.5f) * Mathf.PI);
			}

			transform.localScale = new Vector3(scale,scale,scale);
            
			yield return new WaitForEndOfFrame();
		}

		transform.localScale = Vector3.zero;
		
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}


        if (inputHandler != null)
            inputHandler.BlockInput(false);

        SaveGameObjectPool sgop = GetComponent<SaveGameObjectPool>();
        if(sgop != null && sgop.type != ObjectPool.ObjectType.kNone)
        {
            transform.localScale = mStartScale;
            ObjectPool.GetInstance().PoolObject(gameObject,sgop.type,sgop.variation,true);
        }
        else
        {
            DestroyImmediate(gameObject);
        }

		yield break;
	}

	public void OnActivated()
	{
		
	}
	
	public void OnDeactivated()
	{
		if(mDieAction != null)
		{
			StopCoroutine(mDieAction);
			mDieAction = null;
		}
		transform.localScale = mStartScale;

		Destroy(this);
	}
	
	public void OnCreated()
	{

	}
	
	public int GetPoolPriority()
	{
		return 1;
	}
}
