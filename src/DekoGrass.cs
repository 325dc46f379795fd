/*
 * Slides the grass 0.3 units below its start position and back over 0.25 seconds. Show and Hide
 * stop any running slide and continue from the shared progress, so a reversed slide starts where
 * the last one stopped.
 */
using System.Collections;
using UnityEngine;

public class DekoGrass : MonoBehaviour
{
	private float mProgress = 1.0F;
	private Vector3 mDefaultPosition = Vector3.zero;

	// Use this for initialization
	void Start()
	{
		mDefaultPosition = transform.position;
	}

	public void Show()
	{
		StopAllCoroutines();
		StartCoroutine(ShowGrass());
	}

	public void Hide()
	{
		StopAllCoroutines();
		StartCoroutine(HideGrass());
	}

	IEnumerator ShowGrass()
	{
		Vector3 hiddenPosition = mDefaultPosition - Vector3.up * 0.3F;

		while (mProgress < 1)
		{
			mProgress += Time.deltaTime / 0.25F;
			// Lerp clamps t, so with the π/2 factor the grass already rests once progress passes
			// about 0.64.
			transform.position = Vector3.Lerp(hiddenPosition, mDefaultPosition, Mathf.PI * 0.5F * mProgress);
			yield return null;
		}

		mProgress = 1.0F;
		yield return null;
	}

	IEnumerator HideGrass()
	{
		Vector3 hiddenPosition = mDefaultPosition - Vector3.up * 0.3F;

		while (mProgress > 0)
		{
			mProgress -= Time.deltaTime / 0.25F;
			transform.position = Vector3.Lerp(hiddenPosition, mDefaultPosition, Mathf.PI * 0.5F * mProgress);
			yield return null;
		}

		mProgress = 0.0F;
		yield return null;
	}
}
