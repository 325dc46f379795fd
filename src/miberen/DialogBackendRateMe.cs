/*
 * Registers "rateme" as a module type of galrerel.DialogManager with CreateBackend as its factory,
 * then the plugin "DialogBackend-RateMe" at 2.0.0; modules it creates are DialogConnectorJava with
 * module class "DialogBackendRateMe".
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the rate-me dialog
///
namespace miberen {
	[Plugin]
	public class DialogBackendRateMe {
		public DialogBackendRateMe () {
		}

		public static void RegisterPlugin () {
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("rateme", CreateBackend)
				, typeof (galrerel.DialogManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("DialogBackend-RateMe", "2.0.0", string.Empty)
			);
		}

		public static DialogConnector CreateBackend (string moduleIdentifier, string moduleType) {
			return new DialogConnectorJava (
				moduleIdentifier,
				moduleType,
				"DialogBackendRateMe"
			);
		}
	}
}
