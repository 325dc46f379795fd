using UnityEngine;
using galrerel;

/// <summary>
/// The game's entry to analytics: screen views and events are handed to the backend framework's
/// AnalyticsManager (module "DefaultModule"), and only while the player has agreed to analytics
/// (Config.AllowGoogleAnalytics, asked once on the first start).
/// </summary>
public static class GoogleAnalyticsHandler
{
	private const string MODULE_IDENTIFIER = "DefaultModule";
	private const string DUMMY_MODULE_TYPE = "dummy";

	/// <summary>
	/// True when a real analytics backend is registered for the default module, i.e. not the
	/// framework's dummy stand-in. The consent popup is offered only then.
	/// </summary>
	public static bool IsAnalyticsAvailable()
	{
		AnalyticsManager manager = AnalyticsManager.Instance;
		if (manager == null)
		{
			return false;
		}

		string moduleType = manager.GetModuleType(MODULE_IDENTIFIER);
		return !string.IsNullOrEmpty(moduleType) && moduleType != DUMMY_MODULE_TYPE;
	}

	/// <summary>
	/// Reports that a screen or popup is shown, e.g. "MAIN_MENU_SCREEN".
	/// </summary>
	public static void LogView(string viewName)
	{
		if (!CanSend() || string.IsNullOrEmpty(viewName))
		{
			return;
		}

		AnalyticsManager.Instance.LogView(viewName, MODULE_IDENTIFIER);
	}

	/// <summary>
	/// Reports an event: its category (e.g. "SPENT_RESOURCE_GEM"), what caused it (e.g.
	/// "increase storage") and a value such as the amount spent.
	/// </summary>
	public static void LogEvent(string category, string action, int value)
	{
		if (!CanSend() || string.IsNullOrEmpty(category))
		{
			return;
		}

		AnalyticsManager.Instance.LogEvent(category, action ?? string.Empty, value, MODULE_IDENTIFIER);
	}

	private static bool CanSend()
	{
		return Config.AllowGoogleAnalytics && AnalyticsManager.Instance != null;
	}
}
