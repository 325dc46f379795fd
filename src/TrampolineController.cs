using System.Collections;
using UnityEngine;

/// <summary>
/// Trampoline toy. A sheep that falls onto it slowly enough and towards its middle starts
/// StateUseTrampoline (StateFalling decides), as does one carried onto it (its use state); a sheep
/// that only bounces off it makes the mat bounce too. Every bounce squashes the mat for a moment and
/// wears the trampoline a little.
/// </summary>
public class TrampolineController : Toy, Highlightable
{
	public const float BOUNCE_DURATION = 0.3f;
	public const float BOUNCE_SQUASH = 0.25f;

	/// <summary>
	/// The part squashed by a bounce; the trampoline itself when not set.
	/// </summary>
	public Transform mat;

	private Vector3 mMatScale = Vector3.zero;
	private IEnumerator mBounceAction;

	private void Awake()
	{
		ShowTutorialOnUnlock<TutorialTrampoline>();
	}

	/// <summary>
	/// A carried sheep is offered the trampoline (ObjectHighlightHandler) while it can be used.
	/// </summary>
	public int GetHighlightMask()
	{
		return CanBeUsed(transform.position) ? HighlightProperties.HIGHLIGHT_TOYS : 0;
	}

	public void StartBounce()
	{
		TutorialSystem.GetInstance().FinishTutorial<TutorialTrampoline>(0, true, transform.position + Checkmark.OFFSET_SHEEP);
		Transform target = mat != null ? mat : transform;
		if (mBounceAction != null)
		{
			StopCoroutine(mBounceAction);
			target.localScale = mMatScale;
		}
		else
		{
			mMatScale = target.localScale;
		}
		if (mDecayHandler != null)
		{
			mDecayHandler.OnObjectUse();
		}
		mBounceAction = Bounce(target);
		StartCoroutine(mBounceAction);
	}

	private IEnumerator Bounce(Transform target)
	{
		float timer = 0f;
		while (timer < BOUNCE_DURATION)
		{
			timer += Time.deltaTime;
			// Down and back up once: sin runs 0..1..0 over the bounce.
			float squash = Mathf.Sin(Mathf.Clamp01(timer / BOUNCE_DURATION) * Mathf.PI) * BOUNCE_SQUASH;
			target.localScale = new Vector3(mMatScale.x * (1f + squash * 0.5f), mMatScale.y * (1f - squash), mMatScale.z);
			yield return null;
		}
		target.localScale = mMatScale;
		mBounceAction = null;
	}
}
