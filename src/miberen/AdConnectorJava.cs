using UnityEngine;

namespace miberen {
	internal class AdConnectorJava : AdConnector {
		public AdConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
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
				sManagerClass = new AndroidJavaClass("AdManager");
			}
			// call configure only on the first native java connector is created
			if (sConnectorCount == 0) {
				sManagerClass.CallStatic("configure", galrerel.AdManager.Instance.GetReceiverId());
			}
			sConnectorCount++;
		}

		public static void DisposeStaticData()
		{
			sConnectorCount--;
		}

		//
		// AdConnector functions
		// -------------------------------------------------------------------
		public override bool Create() {
			return sManagerClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(galrerel.AdManager.Instance.GetBackendData(ModuleIdentifier)) });
		}

		public override void Init() {
			sManagerClass.CallStatic("init", ModuleIdentifier);
		}

		public override void Dispose()
		{
			sManagerClass.CallStatic("dispose", ModuleIdentifier);
			DisposeStaticData();
		}
	}
}
