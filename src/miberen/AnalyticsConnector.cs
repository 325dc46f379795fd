/*
 * Abstract analytics connector declaring the two calls every analytics backend must implement:
 * logging a viewed screen name and a categorized event with an integer value.
 */
namespace miberen {

	public abstract class AnalyticsConnector : AbstractBackendConnector {

		public AnalyticsConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
		}

		public abstract void LogView(string viewName);

		public abstract void LogEvent(string category, string action, int value);
	}
}
