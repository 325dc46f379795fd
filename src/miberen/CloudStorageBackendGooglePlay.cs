/*
 * Registers a cloud storage module type named googleplay with CloudStorageManager and records the
 * plugin itself. The module type's factory builds a CloudStorageConnectorJava bound to a fixed
 * Java backend class.
 */
using UnityEngine;

using galrerel;

///
/// BackendPlugin version of the GooglePlay Cloud Service
///
namespace miberen {
	[Plugin]
	public class CloudStorageBackendGooglePlay {
		public CloudStorageBackendGooglePlay () {
		}

		public static void RegisterPlugin () {
			PluginRegistry.RegisterModuleType (
				new ModuleDescriptor ("googleplay", CreateBackend)
				, typeof (galrerel.CloudStorageManager)
			);
			PluginRegistry.RegisterPlugin (
				new PluginDescriptor ("CloudStorageBackend-GooglePlay", "2.0.0", string.Empty) 
			);
		}

		/// <summary>
		/// moduleIdentifier and moduleType are passed through unchanged; only the Java class name
		/// is fixed.
		/// </summary>
		public static CloudStorageConnector CreateBackend (string moduleIdentifier, string moduleType) {
			return new CloudStorageConnectorJava (
				moduleIdentifier, 
				moduleType, 
				"com.hg.framework.CloudStorageBackendGooglePlay"
			);
		}
	}
}
