/*
 * Registers "admob" as a module type of galrerel.AdManager with CreateBackend as its factory, then
 * the plugin "AdBackend-AdMob" at 2.0.0; each module it creates is an AdConnectorJava with the
 * fixed module class "AdBackendAdMob".
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the AdMob banner ads
///
namespace miberen {
	[Plugin]
	public class AdBackendAdMob {
		public AdBackendAdMob () {
		}

		public static void RegisterPlugin () {
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("admob", CreateBackend)
				, typeof (galrerel.AdManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("AdBackend-AdMob", "2.0.0", string.Empty)
			);
		}

		public static AdConnector CreateBackend (string moduleIdentifier, string moduleType) {
			return new AdConnectorJava (
				moduleIdentifier,
				moduleType,
				"AdBackendAdMob"
			);
		}
	}
}
