/*
 * Each store answer is checked against GlobalGameObjects.InAppPurchaseManager and passed on
 * without its moduleIdentifier. When no manager exists, the answer is dropped without queueing or
 * retry.
 */
using UnityEngine;
using galrerel;

/// <summary>
/// Hands the answers of the store to the game's InAppPurchaseManager, which credits the purchased
/// items and tells its observers.
/// </summary>
public class InAppPurchaseDelegate : BillingManager.Delegate {

	public void OnInAppPurchaseAvailable(string moduleIdentifier, bool inAppPurchaseAvailable) {
		if (GlobalGameObjects.InAppPurchaseManager != null) {
			GlobalGameObjects.InAppPurchaseManager.OnInAppPurchaseAvailable(inAppPurchaseAvailable);
		}
	}

	public void OnPurchaseSuccess(string moduleIdentifier, string itemIdentifier) {
		if (GlobalGameObjects.InAppPurchaseManager != null) {
			GlobalGameObjects.InAppPurchaseManager.OnPurchaseSuccess(itemIdentifier);
		}
	}

	public void OnPurchaseRestored(string moduleIdentifier, string itemIdentifier) {
		if (GlobalGameObjects.InAppPurchaseManager != null) {
			GlobalGameObjects.InAppPurchaseManager.OnPurchaseRestored(itemIdentifier);
		}
	}

	/// <summary>
	/// The store's error code goes on unchanged, next to the item identifier.
	/// </summary>
	public void OnPurchaseFailure(string moduleIdentifier, string itemIdentifier, BillingManager.Error errorCode) {
		if (GlobalGameObjects.InAppPurchaseManager != null) {
			GlobalGameObjects.InAppPurchaseManager.OnPurchaseFailure(itemIdentifier, errorCode);
		}
	}

	/// <summary>
	/// This callback carries no data, so only the fact that product information arrived is passed
	/// on.
	/// </summary>
	public void OnReceivedProductInformation(string moduleIdentifier) {
		if (GlobalGameObjects.InAppPurchaseManager != null) {
			GlobalGameObjects.InAppPurchaseManager.OnReceivedProductInformation();
		}
	}
}
