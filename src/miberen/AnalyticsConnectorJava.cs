using UnityEngine;

namespace miberen {
	internal class AnalyticsConnectorJava : AnalyticsConnector {
		public AnalyticsConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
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
				sManagerClass = new AndroidJavaClass("AnalyticsManager");
			}
			// call configure only on the first native java connector is created
			if (sConnectorCount == 0) {
				sManagerClass.CallStatic("configure", galrerel.AnalyticsManager.Instance.GetReceiverId());
			}
			sConnectorCount++;
		}

		public static void DisposeStaticData()
		{
			sConnectorCount--;
		}

		//
		// AnalyticsConnector functions
		// -------------------------------------------------------------------
		public override bool Create() {
			return sManagerClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(galrerel.AnalyticsManager.Instance.GetBackendData(ModuleIdentifier)) });
		}

		public override void Init() {
			sManagerClass.CallStatic("init", ModuleIdentifier);
		}

		public override void Dispose()
		{
			sManagerClass.CallStatic("dispose", ModuleIdentifier);
			DisposeStaticData();
		}

		public override void LogView(string viewName)
		{
			sManagerClass.CallStatic("logView", ModuleIdentifier, viewName);
		}

		public override void LogEvent(string category, string action, int value)
		{
			sManagerClass.CallStatic("logEvent", ModuleIdentifier, category, action, value);
		}
	}
}
