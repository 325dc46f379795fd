/*
 * Registers "sponsorpay" as a module type of galrerel.VirtualCurrencyManager with CreateBackend as
 * its factory, then the plugin "VirtualCurrencyBackend-SponsorPay" at 2.0.0.
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the SponsorPay offerwall
///
namespace miberen {
	[Plugin]
	public class VirtualCurrencyBackendSponsorPay {
		public VirtualCurrencyBackendSponsorPay () {
		}

		public static void RegisterPlugin () {
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("sponsorpay", CreateBackend)
				, typeof (galrerel.VirtualCurrencyManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("VirtualCurrencyBackend-SponsorPay", "2.0.0", string.Empty)
			);
		}

		public static VirtualCurrencyConnector CreateBackend (string moduleIdentifier, string moduleType) {
			// Each module is a VirtualCurrencyConnectorJava whose module class is the fixed string
			// "VirtualCurrencyBackendSponsorPay".
			return new VirtualCurrencyConnectorJava (
				moduleIdentifier,
				moduleType,
				"VirtualCurrencyBackendSponsorPay"
			);
		}
	}
}
