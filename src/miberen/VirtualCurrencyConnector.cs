namespace miberen {

	public abstract class VirtualCurrencyConnector : AbstractBackendConnector {

		/// <summary>
		/// VIRTUAL_CURRENCY_RECEIVED carries the amount the player earned in the offerwall.
		/// </summary>
		public enum CallbackMethods {
			CALLBACK_FIRE_ON_VIRTUAL_CURRENCY_RECEIVED
		}

		public VirtualCurrencyConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
		}
	}
}
