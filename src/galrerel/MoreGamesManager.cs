using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	/// <summary>
	/// The "more games" screen a backend may show at start; its play button hands over to the game.
	/// Without a backend there is no module (GetModule answers null) and the game goes on by itself.
	/// </summary>
	[Plugin]
	public class MoreGamesManager : AbstractManager<MoreGamesManager, MoreGamesConnector, MoreGamesManager.Delegate>, INativeMessageReceiver {

		public interface Delegate {
			/**
			 * Called when the player left the more-games screen with its play button.
			 */
			void OnPlayButtonClicked(string moduleIdentifier);
		}

		public void DisplayMoreGames(string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.DisplayMoreGames());
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("MoreGamesManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			MoreGamesConnector.CallbackMethods methodIdentifier = (MoreGamesConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case MoreGamesConnector.CallbackMethods.CALLBACK_FIRE_ON_PLAY_BUTTON_CLICKED: {
					List<Delegate> delegates = GetDelegates(moduleIdentifier);
					delegates.ForEach(d => d.OnPlayButtonClicked(moduleIdentifier));
				}
				break;
			}
		}
	}
}
