// Stand-in of the Java side: the analytics of the framework. Each screen view and event is logged
// and kept in Events, in the order sent.
using System.Collections.Generic;

namespace AndroidSide
{
    public static class AnalyticsManager
    {
        /// <summary>Everything sent so far, e.g. "view MAIN_MENU_SCREEN" or "event CATEGORY action 3".</summary>
        public static readonly List<string> Events = new List<string>();

        public static void configure(int receiverId) { }

        public static bool create(string moduleIdentifier, string moduleClass, HashMap data)
        {
            return true;
        }

        public static void init(string moduleIdentifier) { }

        public static void dispose(string moduleIdentifier) { }

        public static void logView(string moduleIdentifier, string viewName)
        {
            Keep("view " + viewName);
        }

        public static void logEvent(string moduleIdentifier, string category, string action, int value)
        {
            Keep("event " + category + " " + action + " " + value);
        }

        private static void Keep(string entry)
        {
            lock (Events) Events.Add(entry);
            NativeCallbacks.Log("Analytics", entry);
        }
    }
}
