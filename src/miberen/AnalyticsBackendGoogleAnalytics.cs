/*
 * Registers "googleanalytics" as a module type of galrerel.AnalyticsManager with CreateBackend as
 * its factory, then the plugin "AnalyticsBackend-GoogleAnalytics" at version 2.0.0.
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the Google Analytics Service
///
namespace miberen {
	[Plugin]
	public class AnalyticsBackendGoogleAnalytics {
		public AnalyticsBackendGoogleAnalytics () {
		}

		public static void RegisterPlugin () {
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("googleanalytics", CreateBackend)
				, typeof (galrerel.AnalyticsManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("AnalyticsBackend-GoogleAnalytics", "2.0.0", string.Empty)
			);
		}

		public static AnalyticsConnector CreateBackend (string moduleIdentifier, string moduleType) {
			// Every analytics module created here is Java-backed, and its module class is the
			// fixed string "AnalyticsBackendGoogleAnalytics", the same as this class's name.
			return new AnalyticsConnectorJava (
				moduleIdentifier,
				moduleType,
				"AnalyticsBackendGoogleAnalytics"
			);
		}
	}
}
