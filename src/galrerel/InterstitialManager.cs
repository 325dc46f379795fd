using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	/// <summary>
	/// Full-screen ads. Each module requests an interstitial when it is initialised and again after
	/// one has been shown; it can be shown only once it has been received. The module
	/// "AdColonyDoubleDaily" holds the ad that doubles the daily reward.
	/// </summary>
	[Plugin]
	public class InterstitialManager : AbstractManager<InterstitialManager, InterstitialConnector, InterstitialManager.Delegate>, INativeMessageReceiver {

		public const string DOUBLE_DAILY_MODULE_IDENTIFIER = "AdColonyDoubleDaily";

		public interface Delegate {
			/**
			 * Called when an interstitial has been received and can be shown.
			 */
			void OnInterstitialReceived(string moduleIdentifier);

			void OnFailedToReceiveInterstitial(string moduleIdentifier);

			/**
			 * Called when a shown interstitial has been closed.
			 */
			void OnInterstitialClosed(string moduleIdentifier);
		}

		protected override string[] DefaultModuleIdentifiers {
			get { return new string[] { DEFAULT_MODULE_IDENTIFIER, DOUBLE_DAILY_MODULE_IDENTIFIER }; }
		}

		public bool IsInterstitialReady(string moduleIdentifier = null) {
			if (IsInitialized) {
				InterstitialConnector module;
				if ((module = GetModule(moduleIdentifier)) != null) {
					return module.IsReady;
				}
			}
			return false;
		}

		public void ShowInterstitial(string moduleIdentifier = null) {
			if (IsInitialized) {
				InterstitialConnector module;
				if ((module = GetModule(moduleIdentifier)) != null && module.IsReady) {
					module.IsReady = false;
					module.ShowInterstitial();
				}
			}
		}

		public bool IsDoubleDailyInterstitialReady() {
			return IsInterstitialReady(DOUBLE_DAILY_MODULE_IDENTIFIER);
		}

		public void ShowDoubleDailyInterstitial() {
			ShowInterstitial(DOUBLE_DAILY_MODULE_IDENTIFIER);
		}

		/**
		 * Drops the double-daily interstitial still being shown or about to be shown.
		 */
		public void AbortDoubleDailyInterstitial() {
			CallModule(DOUBLE_DAILY_MODULE_IDENTIFIER, module => module.AbortInterstitial());
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("InterstitialManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			InterstitialConnector module = GetModule(moduleIdentifier);
			List<Delegate> delegates = GetDelegates(moduleIdentifier);
			InterstitialConnector.CallbackMethods methodIdentifier = (InterstitialConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case InterstitialConnector.CallbackMethods.CALLBACK_FIRE_ON_INTERSTITIAL_RECEIVED:
				if (module != null) {
					module.IsReady = true;
				}
				delegates.ForEach(d => d.OnInterstitialReceived(moduleIdentifier));
				break;

			case InterstitialConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_INTERSTITIAL:
				if (module != null) {
					module.IsReady = false;
				}
				delegates.ForEach(d => d.OnFailedToReceiveInterstitial(moduleIdentifier));
				break;

			case InterstitialConnector.CallbackMethods.CALLBACK_FIRE_ON_INTERSTITIAL_CLOSED:
				delegates.ForEach(d => d.OnInterstitialClosed(moduleIdentifier));
				if (module != null) {
					module.RequestInterstitial(); // ready for the next one
				}
				break;
			}
		}
	}
}
