using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the banners of MessageSystem's important queue. Initialize builds the banner (a
/// subclass adds its children, then calls AddInputComponents and StartMessage); StartMessage
/// slides it from its start to its target, holds it there and slides it back, and the banner then
/// destroys its object, which lets the message system show the next one. A tap sends it back
/// early. Runs in real time, so a stopped game does not hold banners.
/// </summary>
public abstract class ImportantMessage : MonoBehaviour
{
	public const float DEFAULT_DISPLAY_DURATION = 3f;
	private const float SLIDE_DURATION = 0.35f;

	protected MessageSystem mMessageSystem;

	private bool mLeaving = false;
	private Vector3 mStartPosition;
	private Vector3 mTargetPosition;

	public ImportantMessage()
	{
	}

	public virtual void Initialize(MessageSystem messageSystem)
	{
		mMessageSystem = messageSystem;
		gameObject.layer = LayerMask.NameToLayer("UI");
	}

	/// <summary>A collider of the given size centred on the banner, tappable to dismiss it.</summary>
	protected void AddInputComponents(Vector3 size)
	{
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(size.x, size.y, Mathf.Max(size.z, 0.1f));
		ModularInputHandler inputHandler = gameObject.AddComponent<ModularInputHandler>();
		inputHandler.SetPriority(InputHandler.PRIORITY_PAUSE);
		ButtonInputHandler button = gameObject.AddComponent<ButtonInputHandler>();
		button.ShouldBounce(false);
		button.OnInputEnd += OnTapped;
	}

	protected void StartMessage(Vector3 start, Vector3 target, float duration = DEFAULT_DISPLAY_DURATION)
	{
		mStartPosition = start;
		mTargetPosition = target;
		transform.position = start;
		StartCoroutine(MessageRoutine(duration));
	}

	private IEnumerator MessageRoutine(float duration)
	{
		yield return StartCoroutine(Slide(mStartPosition, mTargetPosition));
		float timer = 0f;
		while (timer < duration && !mLeaving)
		{
			timer += RealTimesystem.RealDeltaTime;
			yield return null;
		}
		mLeaving = true;
		yield return StartCoroutine(Slide(transform.position, mStartPosition));
		Destroy(gameObject);
	}

	private IEnumerator Slide(Vector3 from, Vector3 to)
	{
		float timer = 0f;
		while (timer < SLIDE_DURATION)
		{
			timer += RealTimesystem.RealDeltaTime;
			float t = Mathf.Clamp01(timer / SLIDE_DURATION);
			// Ease out: fast at first, slowing into the end point.
			transform.position = Vector3.Lerp(from, to, Mathf.Sin(t * Mathf.PI * 0.5f));
			yield return null;
		}
		transform.position = to;
	}

	protected virtual void OnTapped()
	{
		mLeaving = true;
	}
}
