using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	/// <summary>
	/// Offerwalls: each module asks its backend on initialisation for the currency the player has
	/// earned there, and hands every amount to the delegates.
	/// </summary>
	[Plugin]
	public class VirtualCurrencyManager : AbstractManager<VirtualCurrencyManager, VirtualCurrencyConnector, VirtualCurrencyManager.Delegate>, INativeMessageReceiver {

		public interface Delegate {
			/**
			 * Called with an amount of currency the player earned; forward it to the player!
			 */
			void OnVirtualCurrencyReceived(string moduleIdentifier, int amount);
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("VirtualCurrencyManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			VirtualCurrencyConnector.CallbackMethods methodIdentifier = (VirtualCurrencyConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case VirtualCurrencyConnector.CallbackMethods.CALLBACK_FIRE_ON_VIRTUAL_CURRENCY_RECEIVED: {
					int amount = int.Parse(messageArguments[0]);
					List<Delegate> delegates = GetDelegates(moduleIdentifier);
					delegates.ForEach(d => d.OnVirtualCurrencyReceived(moduleIdentifier, amount));
				}
				break;
			}
		}
	}
}
