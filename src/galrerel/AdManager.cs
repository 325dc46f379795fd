using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	/// <summary>
	/// Banner ads: each module requests its banner when it is initialised and reports whether one
	/// could be received.
	/// </summary>
	[Plugin]
	public class AdManager : AbstractManager<AdManager, AdConnector, AdManager.Delegate>, INativeMessageReceiver {

		public interface Delegate {
			/**
			 * Called when a banner has been received and is shown.
			 */
			void OnAdReceived(string moduleIdentifier);

			/**
			 * Called when no banner could be received.
			 */
			void OnFailedToReceiveAd(string moduleIdentifier);
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("AdManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			List<Delegate> delegates = GetDelegates(moduleIdentifier);
			AdConnector.CallbackMethods methodIdentifier = (AdConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case AdConnector.CallbackMethods.CALLBACK_FIRE_ON_AD_RECEIVED:
				delegates.ForEach(d => d.OnAdReceived(moduleIdentifier));
				break;

			case AdConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_AD:
				delegates.ForEach(d => d.OnFailedToReceiveAd(moduleIdentifier));
				break;
			}
		}
	}
}
