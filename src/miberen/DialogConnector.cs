/*
 * Abstract dialog connector whose subclasses answer whether a dialog should be shown for a
 * DialogManager.RequestType and pass on which button was pressed.
 */
namespace miberen {

	public abstract class DialogConnector : AbstractBackendConnector {

		public DialogConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
		}

		public abstract bool CheckShowDialog(galrerel.DialogManager.RequestType requestType);

		public abstract void SendDialogButtonPressed(int buttonIndex);
	}
}
