/*
 * Abstract expansion-file connector with one callback id, 0 for an expansion file being available,
 * and a check for such files left to subclasses.
 */
namespace miberen {

	public abstract class ExpansionFileConnector : AbstractBackendConnector {

		public enum CallbackMethods {
			CALLBACK_FIRE_ON_EXPANSION_FILE_AVAILABLE
		}

		public ExpansionFileConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
		}

		public abstract void CheckForExpansionFiles();
	}
}
