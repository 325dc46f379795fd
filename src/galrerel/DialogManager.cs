using UnityEngine;

using miberen;

namespace galrerel {

	/// <summary>
	/// Dialogs the backend times (such as the rate-me dialog, module "RateMeDialog", whose timeouts
	/// come as backend data): the game asks whether to show the dialog now, shows it itself and
	/// reports the button the player pressed.
	/// </summary>
	[Plugin]
	public class DialogManager : AbstractManager<DialogManager, DialogConnector, DialogManager.Delegate>, INativeMessageReceiver {

		public enum RequestType {
			DIALOG_REQUEST_TYPE_DEFAULT
		}

		/**
		 * The dialog backends send nothing back.
		 */
		public interface Delegate {
		}

		/**
		 * Whether the dialog of the module is due now.
		 */
		public bool CheckShowDialog(RequestType requestType, string moduleIdentifier = null) {
			if (IsInitialized) {
				DialogConnector module;
				if ((module = GetModule(moduleIdentifier)) != null) {
					return module.CheckShowDialog(requestType);
				}
			}
			return false;
		}

		/**
		 * Reports the button the player pressed in the dialog (0: the positive one).
		 */
		public void SendDialogButtonPressed(int buttonIndex, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.SendDialogButtonPressed(buttonIndex));
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("DialogManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}
	}
}
