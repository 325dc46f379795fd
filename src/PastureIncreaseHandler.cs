using UnityEngine;

/// <summary>
/// The sign at one edge of the pasture that offers to enlarge it. PastureLimitter places the sign
/// and sets its side; a tap bounces the sign and opens the pasture increase popup for that side,
/// while the game is being played.
/// </summary>
public class PastureIncreaseHandler : MonoBehaviour, IActivatableOnTap
{
	public PastureLimitter.PastureSide side;

	private void OnEnable()
	{
		ActivateOnTap activateOnTap = GetComponentInParent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
	}

	private void OnDisable()
	{
		ActivateOnTap activateOnTap = GetComponentInParent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	}

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (justCleanUp)
		{
			return false;
		}
		StateHandler stateHandler = GlobalGameObjects.StateHandler;
		if (stateHandler != null && stateHandler.GetState() != StateHandler.State.Game)
		{
			return false;
		}
		PastureLimitter pastureLimitter = GlobalGameObjects.PastureLimitter;
		if (pastureLimitter == null || !pastureLimitter.CanIncreasePasture())
		{
			return false;
		}

		BounceOnTap bounce = GetComponent<BounceOnTap>();
		if (bounce != null)
		{
			bounce.TriggerBounce();
		}
		pastureLimitter.OpenPastureIncreasePopup(side);
		return true;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}
}
