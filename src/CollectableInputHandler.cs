using System.Collections;
using UnityEngine;

/// <summary>
/// Module of something lying on the pasture that is collected: by a tap (through the ActivateOnTap
/// on its object), by a gamepad cursor moving over it, or on its own once autoCollectTimer has run
/// out. Collecting bounces it and then calls OnHit, where subclasses do the actual collecting.
/// Pooled objects are reset in OnActivated.
/// </summary>
[RequireComponent(typeof(ModularInputHandler))]
[RequireComponent(typeof(ActivateOnTap))]
public class CollectableInputHandler : IInputModule, IActivatableOnTap, IPoolable
{
	private const float DEFAULT_AUTO_COLLECT_DELAY = 5.0f;
	// Seconds a collectable that could not be collected stays before it vanishes.
	private const float DESTROY_DELAY = 30.0f;
	private const float VANISH_DURATION = 0.3f;
	private const float BOUNCE_DURATION = 0.2f;
	private const float BOUNCE_SCALE = 1.2f;
	// World units per second a gamepad cursor pulls a collectable at, at the edge of its reach.
	private const float ATTRACT_SPEED = 2.0f;

	/// <summary>
	/// Seconds left until the collectable collects itself; set it to collect sooner, e.g. 0.1 for
	/// dropped wool.
	/// </summary>
	public float autoCollectTimer = DEFAULT_AUTO_COLLECT_DELAY;

	/// <summary>
	/// Off keeps the collectable until it is tapped.
	/// </summary>
	public bool autoCollect = true;

	/// <summary>
	/// Set while a collection is under way; subclasses clear it when collecting failed, so it can
	/// be tried again.
	/// </summary>
	protected bool mWasTapped = false;

	/// <summary>
	/// The running DestroyLater, if any.
	/// </summary>
	protected IEnumerator DestroyCoroutine;

	private float mDefaultAutoCollectTimer = DEFAULT_AUTO_COLLECT_DELAY;
	private ActivateOnTap mActivateOnTap;

	//===================================================================================
	//MONOBEHAVIOUR
	//===================================================================================
	private void Awake()
	{
		mDefaultAutoCollectTimer = autoCollectTimer;
	}

	protected override void Start()
	{
		base.Start();
		RegisterWithActivateOnTap();
	}

	protected virtual void OnDestroy()
	{
		if (mActivateOnTap != null)
		{
			mActivateOnTap.UnregisterActivatable(this);
		}
	}

	private void Update()
	{
		if (!autoCollect || !WantsToClaim())
		{
			return;
		}

		autoCollectTimer -= Time.deltaTime;
		if (autoCollectTimer <= 0.0f)
		{
			// Armed again, so a collectable that could not be collected is tried again later.
			autoCollectTimer = Mathf.Max(mDefaultAutoCollectTimer, 1.0f);
			UseObject(false);
		}
	}

	private void RegisterWithActivateOnTap()
	{
		if (mActivateOnTap == null)
		{
			mActivateOnTap = GetComponent<ActivateOnTap>();
		}
		if (mActivateOnTap != null)
		{
			mActivateOnTap.RegisterActivatable(this);
		}
	}

	//===================================================================================
	//CLAIMING
	//===================================================================================
	public override bool WantsToClaim()
	{
		return isActiveAndEnabled && !mWasTapped;
	}

	//===================================================================================
	//COLLECTING
	//===================================================================================
	/// <summary>
	/// Starts collecting, once: bounce, then OnHit. isInput tells whether the player did it on
	/// purpose (a tap or A), not the timer or a passing cursor.
	/// </summary>
	public void UseObject(bool isInput)
	{
		if (mWasTapped)
		{
			return;
		}
		mWasTapped = true;

		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(BounceAndActivate(isInput));
		}
		else
		{
			OnHit(isInput);
		}
	}

	protected virtual IEnumerator BounceAndActivate(bool isInput)
	{
		Vector3 start = transform.localScale;
		Vector3 peak = start * BOUNCE_SCALE;
		float half = BOUNCE_DURATION * 0.5f;

		float timer = 0.0f;
		while (timer < half)
		{
			timer += Time.deltaTime;
			transform.localScale = Vector3.Lerp(start, peak, timer / half);
			yield return null;
		}

		timer = 0.0f;
		while (timer < half)
		{
			timer += Time.deltaTime;
			transform.localScale = Vector3.Lerp(peak, start, timer / half);
			yield return null;
		}
		transform.localScale = start;

		OnHit(isInput);
	}

	/// <summary>
	/// Collects the object; a plain collectable just leaves the pasture.
	/// </summary>
	protected virtual void OnHit(bool isInput)
	{
		RemoveFromPasture();
	}

	/// <summary>
	/// Lets a collectable that could not be collected vanish after a while.
	/// </summary>
	protected IEnumerator DestroyLater()
	{
		float timer = 0.0f;
		while (timer < DESTROY_DELAY)
		{
			timer += Time.deltaTime;
			yield return null;
		}

		Vector3 start = transform.localScale;
		timer = 0.0f;
		while (timer < VANISH_DURATION)
		{
			timer += Time.deltaTime;
			transform.localScale = Vector3.Lerp(start, Vector3.zero, timer / VANISH_DURATION);
			yield return null;
		}

		DestroyCoroutine = null;
		RemoveFromPasture();
	}

	private void RemoveFromPasture()
	{
		ObjectPool.GetInstance().TryToPoolObject(gameObject);
	}

	//===================================================================================
	//GAMEPAD
	//===================================================================================
	/// <summary>
	/// Called by GamePadController while the cursor of gamePad is right over the collectable.
	/// </summary>
	public virtual void CollectWithGamepad(GamePad gamePad)
	{
		UseObject(WasTapped(gamePad));
	}

	/// <summary>
	/// True if the player presses A, so collecting with the cursor counts as input.
	/// </summary>
	public bool WasTapped(GamePad gamePad)
	{
		return gamePad != null && gamePad.GetButton(GamePadButton.kButtonA);
	}

	public virtual bool CanBeAttracted()
	{
		return isActiveAndEnabled && !mWasTapped;
	}

	/// <summary>
	/// Pulls the collectable towards the point under the cursor of gamePad, in the collectable's
	/// depth plane, faster the closer it is (maximumDistanceSqr is the squared reach).
	/// </summary>
	public void MoveTowards(GamePad gamePad, float maximumDistanceSqr)
	{
		Camera mainCamera = Camera.main;
		if (mainCamera == null || gamePad == null)
		{
			return;
		}

		Ray ray = mainCamera.ScreenPointToRay(gamePad.GetCursorScreenPosition());
		if (Mathf.Abs(ray.direction.z) < 0.00001f)
		{
			return;
		}

		Vector3 position = transform.position;
		float distanceAlongRay = (position.z - ray.origin.z) / ray.direction.z;
		Vector3 target = ray.origin + distanceAlongRay * ray.direction;
		Vector3 offset = target - position;
		float distance = offset.magnitude;
		if (distance <= 0.0f)
		{
			return;
		}

		float closeness = 1.0f - Mathf.Clamp01(offset.sqrMagnitude / Mathf.Max(maximumDistanceSqr, 0.0001f));
		float step = Mathf.Min(distance, ATTRACT_SPEED * (1.0f + 2.0f * closeness) * Time.deltaTime);
		transform.position = position + offset / distance * step;
	}

	//===================================================================================
	//IActivatableOnTap
	//===================================================================================
	/// <summary>
	/// Collects on touch-down and consumes the press.
	/// </summary>
	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (!WantsToClaim())
		{
			return false;
		}
		UseObject(true);
		return true;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public int GetPriority()
	{
		return 10;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}

	//===================================================================================
	//IPoolable
	//===================================================================================
	public virtual void OnCreated()
	{
	}

	/// <summary>
	/// A pooled object starts over: not tapped, full auto-collect delay, no pending removal.
	/// </summary>
	public virtual void OnActivated()
	{
		mWasTapped = false;
		autoCollectTimer = mDefaultAutoCollectTimer;
		StopDestroyCoroutine();
		RegisterWithActivateOnTap();
	}

	public virtual void OnDeactivated()
	{
		StopDestroyCoroutine();
	}

	public int GetPoolPriority()
	{
		return 0;
	}

	private void StopDestroyCoroutine()
	{
		if (DestroyCoroutine != null)
		{
			StopCoroutine(DestroyCoroutine);
			DestroyCoroutine = null;
		}
	}
}
