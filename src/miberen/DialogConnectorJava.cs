/*
 * Java-backed dialog connector in which one static JavaManagerClass for "DialogManager" serves all
 * instances, bound in the constructor with DialogManager's receiver id and GetBackendData
 * delegate.
 */
namespace miberen {
	internal class DialogConnectorJava : DialogConnector {
		static JavaManagerClass sManagerClass = new JavaManagerClass("DialogManager");

		public DialogConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			UseJavaClass(sManagerClass, galrerel.DialogManager.Instance.GetReceiverId(), galrerel.DialogManager.Instance.GetBackendData);
		}

		public override bool CheckShowDialog(galrerel.DialogManager.RequestType requestType)
		{
			// Unlike the other calls, this one returns an answer: the enum goes over as its int
			// value and the Java method's bool is returned directly.
			return sManagerClass.CallStatic<bool>("checkShowDialog", ModuleIdentifier, (int)requestType);
		}

		public override void SendDialogButtonPressed(int buttonIndex)
		{
			sManagerClass.CallStatic("sendDialogButtonPressed", ModuleIdentifier, buttonIndex);
		}
	}
}
