using UnityEngine;

namespace miberen {
	internal class InterstitialConnectorJava : InterstitialConnector {
		public InterstitialConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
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
				sManagerClass = new AndroidJavaClass("InterstitialManager");
			}
			// call configure only on the first native java connector is created
			if (sConnectorCount == 0) {
				sManagerClass.CallStatic("configure", galrerel.InterstitialManager.Instance.GetReceiverId());
			}
			sConnectorCount++;
		}

		public static void DisposeStaticData()
		{
			sConnectorCount--;
		}

		//
		// InterstitialConnector functions
		// -------------------------------------------------------------------
		public override bool Create() {
			return sManagerClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(galrerel.InterstitialManager.Instance.GetBackendData(ModuleIdentifier)) });
		}

		public override void Init() {
			sManagerClass.CallStatic("init", ModuleIdentifier);
		}

		public override void Dispose()
		{
			sManagerClass.CallStatic("dispose", ModuleIdentifier);
			DisposeStaticData();
		}

		public override void RequestInterstitial()
		{
			sManagerClass.CallStatic("requestInterstitial", ModuleIdentifier);
		}

		public override void ShowInterstitial()
		{
			sManagerClass.CallStatic("showInterstitial", ModuleIdentifier);
		}

		public override void AbortInterstitial()
		{
			sManagerClass.CallStatic("abortInterstitial", ModuleIdentifier);
		}
	}
}
