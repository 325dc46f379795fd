/*
 * Abstract interstitial connector. Its callback ids are 0 for received, 1 for failed to receive
 * and 2 for closed, following enum order. IsReady is a plain auto-property that any holder may
 * set, and subclasses supply request, show and abort.
 */
namespace miberen {

	public abstract class InterstitialConnector : AbstractBackendConnector {

		public enum CallbackMethods {
			CALLBACK_FIRE_ON_INTERSTITIAL_RECEIVED,
			CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_INTERSTITIAL,
			CALLBACK_FIRE_ON_INTERSTITIAL_CLOSED
		}

		public InterstitialConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
		}

		/// <summary>
		/// Whether an interstitial has been received and not shown yet.
		/// </summary>
		public bool IsReady { get; set; }

		public abstract void RequestInterstitial();

		public abstract void ShowInterstitial();

		public abstract void AbortInterstitial();
	}
}
