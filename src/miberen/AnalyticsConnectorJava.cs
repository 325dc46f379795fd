/*
 * Sends view and event logs to static methods of the Java "AnalyticsManager" class through one
 * JavaManagerClass shared by every instance, after the constructor binds it with
 * AnalyticsManager's receiver id and GetBackendData delegate.
 */
namespace miberen {
	internal class AnalyticsConnectorJava : AnalyticsConnector {
		static JavaManagerClass sManagerClass = new JavaManagerClass("AnalyticsManager");

		public AnalyticsConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			UseJavaClass(sManagerClass, galrerel.AnalyticsManager.Instance.GetReceiverId(), galrerel.AnalyticsManager.Instance.GetBackendData);
		}

		public override void LogView(string viewName)
		{
			// ModuleIdentifier leads every call because the static class is shared by all modules;
			// viewName is passed on unchanged, with no null substitution.
			sManagerClass.CallStatic("logView", ModuleIdentifier, viewName);
		}

		public override void LogEvent(string category, string action, int value)
		{
			sManagerClass.CallStatic("logEvent", ModuleIdentifier, category, action, value);
		}
	}
}
