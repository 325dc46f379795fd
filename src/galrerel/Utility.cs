using System.Collections.Generic;

namespace galrerel {

	public static class Utility {

		/// <summary>
		/// The value of a key in a module's backend data, or the default when the key is not set.
		/// </summary>
		public static string GetStringProperty(string key, Dictionary<string, string> data, string defaultValue) {
			string value;
			if (data != null && key != null && data.TryGetValue(key, out value)) {
				return value;
			}
			return defaultValue;
		}
	}
}
