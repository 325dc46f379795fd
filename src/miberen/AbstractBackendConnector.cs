using System.Collections.Generic;
using UnityEngine;

namespace miberen {

	/// <summary>
	/// Base of every module connector: the module identifier it serves, its module type ("dummy",
	/// "googleplay", ...) and the class of the native backend behind it.
	/// </summary>
	public abstract class AbstractBackendConnector {

		public AbstractBackendConnector(string moduleIdentifier, string moduleType, string moduleClass) {
			ModuleIdentifier = moduleIdentifier;
			ModuleType = moduleType;
			ModuleClass = moduleClass;
		}

		public string ModuleIdentifier { get; private set; }

		public string ModuleType { get; private set; }

		public string ModuleClass { get; private set; }

		/// <summary>
		/// Creates the backend; false when it cannot serve the module.
		/// </summary>
		public virtual bool Create() {
			return true;
		}

		public abstract void Init();

		public abstract void Dispose();

		/// <summary>
		/// The module's backend data as a native map, to hand it to a native call.
		/// </summary>
		protected AndroidJavaObject convertDictionary(Dictionary<string, string> data) {
			AndroidJavaObject map = new AndroidJavaObject("HashMap");
			if (data != null) {
				foreach (KeyValuePair<string, string> entry in data) {
					map.Call<string>("put", entry.Key, entry.Value);
				}
			}
			return map;
		}
	}
}
