using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	/// <summary>
	/// Makes sure the expansion files of the app are on the device before the game loads.
	/// </summary>
	[Plugin]
	public class ExpansionFileManager : AbstractManager<ExpansionFileManager, ExpansionFileConnector, ExpansionFileManager.Delegate>, INativeMessageReceiver {

		public interface Delegate {
			/**
			 * Called when the expansion files are available and the game may load.
			 */
			void OnExpansionFileAvailable(string moduleIdentifier);
		}

		public void CheckForExpansionFiles(string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.CheckForExpansionFiles());
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("ExpansionFileManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			ExpansionFileConnector.CallbackMethods methodIdentifier = (ExpansionFileConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case ExpansionFileConnector.CallbackMethods.CALLBACK_FIRE_ON_EXPANSION_FILE_AVAILABLE: {
					List<Delegate> delegates = GetDelegates(moduleIdentifier);
					delegates.ForEach(d => d.OnExpansionFileAvailable(moduleIdentifier));
				}
				break;
			}
		}

		protected override ExpansionFileConnector CreateDummyConnector(string moduleIdentifier) {
			return new ExpansionFileBackendDummy(moduleIdentifier);
		}
	}
}
