using UnityEngine;

namespace miberen {
	/// <summary>
	/// Used where no expansion file backend exists: the game ships everything it needs, so its
	/// expansion files are always available.
	/// </summary>
	public class ExpansionFileBackendDummy : ExpansionFileConnector {

		public ExpansionFileBackendDummy(string moduleIdentifier) : base (moduleIdentifier, "dummy", string.Empty) {
		}

		public override bool Create() {
			return true;
		}

		public override void Init() {
		}

		public override void Dispose() {
		}

		public override void CheckForExpansionFiles() {
			NativeMessageHandler.FireNativeCallback(galrerel.ExpansionFileManager.Instance.GetReceiverId(), (int)CallbackMethods.CALLBACK_FIRE_ON_EXPANSION_FILE_AVAILABLE, ModuleIdentifier);
		}
	}
}
