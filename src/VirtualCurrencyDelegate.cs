using UnityEngine;
using galrerel;

/// <summary>
/// Credits the currency the player earned in an offerwall as gems.
/// </summary>
public class VirtualCurrencyDelegate : VirtualCurrencyManager.Delegate {

	public void OnVirtualCurrencyReceived(string moduleIdentifier, int amount) {
		Debug.Log("VirtualCurrency: " + amount + " gem(s) earned in " + moduleIdentifier);
		if (amount > 0 && GlobalGameObjects.ResourceManager != null) {
			GlobalGameObjects.ResourceManager.AddResource(Resource.Gem, amount, true);
		}
	}
}
