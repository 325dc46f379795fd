/*
 * Forwards successful taps on the sledge to its SledgeController through ActivateOnTap. It
 * registers in Start and unregisters on destroy, so the tap dispatcher does not keep a destroyed
 * module.
 */
using UnityEngine;

public class SledgeInputModule : IInputModule, IActivatableOnTap
{
	private SledgeController mSledge;

	protected override void Start()
	{
		base.Start();

		mSledge = GetComponent<SledgeController>();

		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();

		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
	}

	private void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();

		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	}

	#region IActivatableOnTap Interface

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUpActivatedByInputMethod, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// Forwards every successful tap, whatever justCleanUpActivatedByInputMethod holds, and
		// returns false.
		mSledge.OnTapped();

		return false;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return false;
	}
	#endregion
}
