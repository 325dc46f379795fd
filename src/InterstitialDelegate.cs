using UnityEngine;
using galrerel;

/// <summary>
/// Hears the interstitial backend; the game asks InterstitialManager itself whether an ad is ready.
/// </summary>
public class InterstitialDelegate : InterstitialManager.Delegate {

	public void OnInterstitialReceived(string moduleIdentifier) {
		Debug.Log("Interstitials: ready (" + moduleIdentifier + ")");
	}

	public void OnFailedToReceiveInterstitial(string moduleIdentifier) {
		Debug.Log("Interstitials: none available (" + moduleIdentifier + ")");
	}

	public void OnInterstitialClosed(string moduleIdentifier) {
		Debug.Log("Interstitials: closed (" + moduleIdentifier + ")");
	}
}
