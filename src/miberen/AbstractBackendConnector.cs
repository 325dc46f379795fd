using System;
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

		private JavaManagerClass mJavaClass = null;
		private Func<string, Dictionary<string, string>> mBackendData = null;

		/// <summary>
		/// Makes this a connector to the native side: Create, Init and Dispose reach the manager
		/// class there, which is configured with the receiver id of the C# manager and gets the
		/// manager's backend data of the module.
		/// </summary>
		protected void UseJavaClass(JavaManagerClass javaClass, int receiverId, Func<string, Dictionary<string, string>> backendData) {
			javaClass.Configure(receiverId);
			mJavaClass = javaClass;
			mBackendData = backendData;
		}

		/// <summary>
		/// Creates the backend; false when it cannot serve the module.
		/// </summary>
		public virtual bool Create() {
			if (mJavaClass == null) {
				return true;
			}
			return mJavaClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(mBackendData(ModuleIdentifier)) });
		}

		public virtual void Init() {
			mJavaClass.CallStatic("init", ModuleIdentifier);
		}

		public virtual void Dispose() {
			mJavaClass.CallStatic("dispose", ModuleIdentifier);
			mJavaClass.Release();
		}

		/// <summary>
		/// The module's backend data as a native map, to hand it to a native call.
		/// </summary>
		protected AndroidJavaObject convertDictionary(Dictionary<string, string> data) {
			AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap");
			if (data != null) {
				foreach (KeyValuePair<string, string> entry in data) {
					map.Call<string>("put", entry.Key, entry.Value);
				}
			}
			return map;
		}
	}
}
