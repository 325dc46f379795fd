using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	[Plugin]
	public class AnalyticsManager : AbstractManager<AnalyticsManager, AnalyticsConnector, AnalyticsManager.Delegate>, INativeMessageReceiver {

		/**
		 * The analytics backends send nothing back.
		 */
		public interface Delegate {
		}

		/**
		 * Reports that a screen or popup is shown.
		 */
		public void LogView(string viewName, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.LogView(viewName));
		}

		/**
		 * Reports an event: its category, the action that caused it and a value.
		 */
		public void LogEvent(string category, string action, int value, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.LogEvent(category, action, value));
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("AnalyticsManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}
	}
}
