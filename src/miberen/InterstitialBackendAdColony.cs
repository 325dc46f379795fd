/*
 * Registers "adcolony" as a module type of galrerel.InterstitialManager with CreateBackend as its
 * factory, then the plugin "InterstitialBackend-AdColony" at 2.0.0.
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the AdColony video interstitials
///
namespace miberen {
	[Plugin]
	public class InterstitialBackendAdColony {
		public InterstitialBackendAdColony () {
		}

		public static void RegisterPlugin () {
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("adcolony", CreateBackend)
				, typeof (galrerel.InterstitialManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("InterstitialBackend-AdColony", "2.0.0", string.Empty)
			);
		}

		public static InterstitialConnector CreateBackend (string moduleIdentifier, string moduleType) {
			// Each module is Java-backed, with the fixed module class
			// "InterstitialBackendAdColony", this class's own name.
			return new InterstitialConnectorJava (
				moduleIdentifier,
				moduleType,
				"InterstitialBackendAdColony"
			);
		}
	}
}
