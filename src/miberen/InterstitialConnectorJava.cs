/*
 * Java-backed interstitial connector that forwards request, show and abort to same-named static
 * methods of the Java "InterstitialManager" class, each with ModuleIdentifier as its only
 * argument. One JavaManagerClass is shared by all instances and bound in the constructor with
 * InterstitialManager's receiver id and GetBackendData delegate. None of these methods reads or
 * changes IsReady.
 */
namespace miberen {
	internal class InterstitialConnectorJava : InterstitialConnector {
		static JavaManagerClass sManagerClass = new JavaManagerClass("InterstitialManager");

		public InterstitialConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			UseJavaClass(sManagerClass, galrerel.InterstitialManager.Instance.GetReceiverId(), galrerel.InterstitialManager.Instance.GetBackendData);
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
