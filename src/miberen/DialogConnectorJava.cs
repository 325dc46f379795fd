using UnityEngine;

namespace miberen {
	internal class DialogConnectorJava : DialogConnector {
		public DialogConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			ConfigureStaticData();
		}

		//
		// settings managment
		// -------------------------------------------------------------------
		static AndroidJavaClass sManagerClass = null;
		static int sConnectorCount = 0;

		public static void ConfigureStaticData()
		{
			if (sManagerClass == null) {
				sManagerClass = new AndroidJavaClass("DialogManager");
			}
			// call configure only on the first native java connector is created
			if (sConnectorCount == 0) {
				sManagerClass.CallStatic("configure", galrerel.DialogManager.Instance.GetReceiverId());
			}
			sConnectorCount++;
		}

		public static void DisposeStaticData()
		{
			sConnectorCount--;
		}

		//
		// DialogConnector functions
		// -------------------------------------------------------------------
		public override bool Create() {
			return sManagerClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(galrerel.DialogManager.Instance.GetBackendData(ModuleIdentifier)) });
		}

		public override void Init() {
			sManagerClass.CallStatic("init", ModuleIdentifier);
		}

		public override void Dispose()
		{
			sManagerClass.CallStatic("dispose", ModuleIdentifier);
			DisposeStaticData();
		}

		public override bool CheckShowDialog(galrerel.DialogManager.RequestType requestType)
		{
			return sManagerClass.CallStatic<bool>("checkShowDialog", ModuleIdentifier, (int)requestType);
		}

		public override void SendDialogButtonPressed(int buttonIndex)
		{
			sManagerClass.CallStatic("sendDialogButtonPressed", ModuleIdentifier, buttonIndex);
		}
	}
}
