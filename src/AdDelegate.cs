using UnityEngine;
using galrerel;

/// <summary>
/// Hears the banner backend; the game lays out its screen from Config and needs nothing more.
/// </summary>
public class AdDelegate : AdManager.Delegate {

	public void OnAdReceived(string moduleIdentifier) {
		Debug.Log("Ads: banner received (" + moduleIdentifier + ")");
	}

	public void OnFailedToReceiveAd(string moduleIdentifier) {
		Debug.Log("Ads: no banner (" + moduleIdentifier + ")");
	}
}
