/*
 * Abstract base for ad connectors that adds only callback ids: received is 0 and failed to receive
 * is 1, the enum's implicit values.
 */
namespace miberen {

	public abstract class AdConnector : AbstractBackendConnector {

		public enum CallbackMethods {
			CALLBACK_FIRE_ON_AD_RECEIVED,
			CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_AD
		}

		public AdConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
		}
	}
}
