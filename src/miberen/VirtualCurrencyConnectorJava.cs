/*
 * Java-backed virtual-currency connector that overrides nothing; its constructor only binds the
 * shared "VirtualCurrencyManager" JavaManagerClass with VirtualCurrencyManager's receiver id and
 * GetBackendData delegate.
 */
namespace miberen {
	internal class VirtualCurrencyConnectorJava : VirtualCurrencyConnector {
		static JavaManagerClass sManagerClass = new JavaManagerClass("VirtualCurrencyManager");

		public VirtualCurrencyConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			UseJavaClass(sManagerClass, galrerel.VirtualCurrencyManager.Instance.GetReceiverId(), galrerel.VirtualCurrencyManager.Instance.GetBackendData);
		}
	}
}
