/*
 * Registers "googleplay" as a module type of galrerel.BillingManager with CreateBackend as its
 * factory, then the plugin "BillingBackend-GooglePlay" at version 2.0.0.
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the GooglePlay Billing Service
///
namespace miberen {
	[Plugin]
	public class BillingBackendGooglePlay {
		public BillingBackendGooglePlay () {
		}

		public static void RegisterPlugin () {
			// The same "googleplay" key is registered by SocialGamingBackendGooglePlay, there
			// against SocialGamingManager instead of BillingManager.
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("googleplay", CreateBackend)
				, typeof (galrerel.BillingManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("BillingBackend-GooglePlay", "2.0.0", string.Empty)
			);
		}

		public static BillingConnector CreateBackend (string moduleIdentifier, string moduleType) {
			return new BillingConnectorJava (
				moduleIdentifier,
				moduleType,
				"BillingBackendGooglePlay"
			);
		}
	}
}
