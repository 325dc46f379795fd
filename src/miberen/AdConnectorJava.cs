/*
 * Java-backed ad connector in which one static JavaManagerClass for "AdManager" serves all
 * instances, and each constructor binds it with AdManager's receiver id and its GetBackendData
 * method, passed as a delegate and not called here.
 */
namespace miberen {
	internal class AdConnectorJava : AdConnector {
		static JavaManagerClass sManagerClass = new JavaManagerClass("AdManager");

		public AdConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			UseJavaClass(sManagerClass, galrerel.AdManager.Instance.GetReceiverId(), galrerel.AdManager.Instance.GetBackendData);
		}
	}
}
