using UnityEngine;

/// <summary>
/// Component that reacts to taps collected by an ActivateOnTap on its object. Returning true from
/// a callback consumes the tap, so activatables of lower priority do not get it.
/// </summary>
public interface IActivatableOnTap
{
	bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod);

	/// <summary>
	/// Called when the press ends. justCleanUp is true when the press was no tap (moved, held too
	/// long or taken by another module), so only state has to be reset.
	/// </summary>
	bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod);

	int GetPriority();

	/// <summary>
	/// True to be activated also by hits, when the handler was hit by a press it did not claim.
	/// </summary>
	bool ReceiveHitEvents();
}
