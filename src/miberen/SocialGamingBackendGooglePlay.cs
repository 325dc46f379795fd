/*
 * Registers "googleplay" as a module type of galrerel.SocialGamingManager with CreateBackend as
 * its factory, then the plugin "SocialGamingBackend-GooglePlay" at 2.0.0; each module is a
 * SocialGamingConnectorJava with module class "SocialGamingBackendGooglePlay".
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the GooglePlay Games Service (sign-in, friends' requests, quests)
///
namespace miberen {
	[Plugin]
	public class SocialGamingBackendGooglePlay {
		public SocialGamingBackendGooglePlay () {
		}

		public static void RegisterPlugin () {
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("googleplay", CreateBackend)
				, typeof (galrerel.SocialGamingManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("SocialGamingBackend-GooglePlay", "2.0.0", string.Empty)
			);
		}

		public static SocialGamingConnector CreateBackend (string moduleIdentifier, string moduleType) {
			return new SocialGamingConnectorJava (
				moduleIdentifier,
				moduleType,
				"SocialGamingBackendGooglePlay"
			);
		}
	}
}
