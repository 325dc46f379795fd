using miberen;

namespace galrerel {

	/// <summary>
	/// A module type a backend plugin offers to a manager (e.g. "googleplay" for the cloud storage
	/// manager) and the factory that creates its connector for a module identifier.
	/// </summary>
	public class ModuleDescriptor {

		public delegate AbstractBackendConnector CreateConnectorDelegate(string moduleIdentifier, string moduleType);

		private CreateConnectorDelegate mFactory;

		public ModuleDescriptor(string moduleType, CreateConnectorDelegate factory) {
			ModuleType = moduleType;
			mFactory = factory;
		}

		public string ModuleType { get; private set; }

		public AbstractBackendConnector CreateConnector(string moduleIdentifier) {
			return mFactory(moduleIdentifier, ModuleType);
		}
	}
}
