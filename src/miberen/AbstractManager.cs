using System;
using System.Collections.Generic;
using UnityEngine;

using galrerel;

namespace miberen {

	/// <summary>
	/// Base of the framework's managers: one singleton per manager, holding one connector per module
	/// identifier, the delegates that hear the native answers and the backend data of each module.
	///
	/// Init creates the modules: "DefaultModule" (plus DefaultModuleIdentifiers of the manager) and
	/// every module that was given backend data before. A module gets the first module type a
	/// plugin registered for the manager; without one, or when that backend cannot be created, the
	/// manager's dummy connector serves it, and a manager without a dummy leaves the module out
	/// (GetModule answers null).
	/// </summary>
	public abstract class AbstractManager<TManager, TConnector, TDelegate> : INativeMessageReceiver
		where TManager : AbstractManager<TManager, TConnector, TDelegate>, new()
		where TConnector : AbstractBackendConnector
		where TDelegate : class {

		public const string DEFAULT_MODULE_IDENTIFIER = "DefaultModule";
		public const string DUMMY_MODULE_TYPE = "dummy";

		private static TManager sInstance = null;

		private Dictionary<string, TConnector> mModules = new Dictionary<string, TConnector>();
		private Dictionary<string, Dictionary<string, string>> mBackendData = new Dictionary<string, Dictionary<string, string>>();
		private List<KeyValuePair<string, TDelegate>> mDelegates = new List<KeyValuePair<string, TDelegate>>();
		private int mReceiverId;

		public static TManager Instance {
			get {
				if (sInstance == null) {
					sInstance = new TManager();
				}
				return sInstance;
			}
		}

		protected AbstractManager() {
			mReceiverId = NativeMessageHandler.RegisterReceiver(this);
		}

		public bool IsInitialized { get; private set; }

		/// <summary>
		/// The modules every instance of this manager serves, besides those with backend data.
		/// </summary>
		protected virtual string[] DefaultModuleIdentifiers {
			get { return new string[] { DEFAULT_MODULE_IDENTIFIER }; }
		}

		public void Init() {
			if (IsInitialized) {
				return;
			}

			List<string> moduleIdentifiers = new List<string>(DefaultModuleIdentifiers);
			foreach (string moduleIdentifier in mBackendData.Keys) {
				if (!moduleIdentifiers.Contains(moduleIdentifier)) {
					moduleIdentifiers.Add(moduleIdentifier);
				}
			}

			for (int i = 0; i < moduleIdentifiers.Count; ++i) {
				TConnector module = CreateModule(moduleIdentifiers[i]);
				if (module != null) {
					mModules[moduleIdentifiers[i]] = module;
				}
			}

			IsInitialized = true;

			foreach (TConnector module in mModules.Values) {
				module.Init();
			}
		}

		private TConnector CreateModule(string moduleIdentifier) {
			List<ModuleDescriptor> moduleTypes = PluginRegistry.GetModuleTypes(typeof(TManager));
			if (moduleTypes.Count > 0) {
				try {
					TConnector module = moduleTypes[0].CreateConnector(moduleIdentifier) as TConnector;
					if (module != null && module.Create()) {
						return module;
					}
					Debug.LogWarning(typeof(TManager).Name + ": module type \"" + moduleTypes[0].ModuleType + "\" could not be created for " + moduleIdentifier);
				}
				catch (Exception e) {
					Debug.LogWarning(typeof(TManager).Name + ": module type \"" + moduleTypes[0].ModuleType + "\" is not available for " + moduleIdentifier + ": " + e.Message);
				}
			}

			TConnector dummy = CreateDummyConnector(moduleIdentifier);
			if (dummy != null && dummy.Create()) {
				return dummy;
			}
			return null;
		}

		public TConnector GetModule(string moduleIdentifier) {
			TConnector module;
			if (mModules.TryGetValue(moduleIdentifier ?? DEFAULT_MODULE_IDENTIFIER, out module)) {
				return module;
			}
			return null;
		}

		/// <summary>
		/// Calls the module once the manager is initialized; nothing when there is no such module.
		/// </summary>
		protected void CallModule(string moduleIdentifier, Action<TConnector> call) {
			if (IsInitialized) {
				TConnector module = GetModule(moduleIdentifier);
				if (module != null) {
					call(module);
				}
			}
		}

		/// <summary>
		/// The type of the module; before Init, the type it is going to get.
		/// </summary>
		public string GetModuleType(string moduleIdentifier) {
			TConnector module = GetModule(moduleIdentifier);
			if (module != null) {
				return module.ModuleType;
			}
			if (!IsInitialized) {
				List<ModuleDescriptor> moduleTypes = PluginRegistry.GetModuleTypes(typeof(TManager));
				if (moduleTypes.Count > 0) {
					return moduleTypes[0].ModuleType;
				}
			}
			return DUMMY_MODULE_TYPE;
		}

		/// <summary>
		/// Adds a delegate for one module, or for all modules when moduleIdentifier is null.
		/// </summary>
		public void AddDelegate(TDelegate managerDelegate, string moduleIdentifier = null) {
			for (int i = 0; i < mDelegates.Count; ++i) {
				if (mDelegates[i].Key == moduleIdentifier && mDelegates[i].Value == managerDelegate) {
					return;
				}
			}
			mDelegates.Add(new KeyValuePair<string, TDelegate>(moduleIdentifier, managerDelegate));
		}

		/// <summary>
		/// The delegates that hear the given module: its own and those added for all modules. A
		/// delegate that is a destroyed component hears no more and is dropped.
		/// </summary>
		public List<TDelegate> GetDelegates(string moduleIdentifier) {
			List<TDelegate> delegates = new List<TDelegate>();
			mDelegates.RemoveAll(d => d.Value is UnityEngine.Object && (d.Value as UnityEngine.Object) == null);
			for (int i = 0; i < mDelegates.Count; ++i) {
				if (mDelegates[i].Key == null || mDelegates[i].Key == moduleIdentifier) {
					delegates.Add(mDelegates[i].Value);
				}
			}
			return delegates;
		}

		public void SetBackendData(string moduleIdentifier, string key, string value) {
			moduleIdentifier = moduleIdentifier ?? DEFAULT_MODULE_IDENTIFIER;
			Dictionary<string, string> data;
			if (!mBackendData.TryGetValue(moduleIdentifier, out data)) {
				data = new Dictionary<string, string>();
				mBackendData.Add(moduleIdentifier, data);
			}
			data[key] = value;
		}

		public Dictionary<string, string> GetBackendData(string moduleIdentifier) {
			Dictionary<string, string> data;
			if (mBackendData.TryGetValue(moduleIdentifier ?? DEFAULT_MODULE_IDENTIFIER, out data)) {
				return data;
			}
			return new Dictionary<string, string>();
		}

		public int GetReceiverId() {
			return mReceiverId;
		}

		public virtual void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
		}

		/// <summary>
		/// The connector for a module no backend can serve; null leaves the module out.
		/// </summary>
		protected virtual TConnector CreateDummyConnector(string moduleIdentifier) {
			return null;
		}
	}
}
