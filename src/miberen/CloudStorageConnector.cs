using System.Collections.Generic;

using galrerel;

namespace miberen {

	public abstract class CloudStorageConnector : AbstractBackendConnector {

		/// <summary>
		/// Messages of the native side. RECEIVED_SNAPSHOT comes once per snapshot of a list (argument:
		/// its identifier), RECEIVED_SNAPSHOTS_FINISHED ends the list. SNAPSHOT_OPENED carries the
		/// identifier, "1" for a new snapshot or "0", and the data; SNAPSHOT_OPEN_CONFLICT carries the
		/// identifier, the conflict identifier, then description, playtime and timestamp of the local
		/// and of the remote version, and as data the length of the local version (4 bytes), the local
		/// and the remote version. All other messages carry the snapshot identifier.
		/// </summary>
		public enum CallbackMethods {
			CALLBACK_FIRE_ON_RECEIVED_SNAPSHOT,
			CALLBACK_FIRE_ON_RECEIVED_SNAPSHOTS_FINISHED,
			CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_SNAPSHOTS,
			CALLBACK_FIRE_ON_SNAPSHOT_OPENED,
			CALLBACK_FIRE_ON_FAILED_TO_OPEN_SNAPSHOT,
			CALLBACK_FIRE_ON_SNAPSHOT_OPEN_CONFLICT,
			CALLBACK_FIRE_ON_SNAPSHOT_SAVED,
			CALLBACK_FIRE_ON_FAILED_TO_SAVE_SNAPSHOT,
			CALLBACK_FIRE_ON_SNAPSHOT_DELETED,
			CALLBACK_FIRE_ON_FAILED_TO_DELETE_SNAPSHOT,
			CALLBACK_FIRE_ON_SNAPSHOT_SELECTED,
			CALLBACK_FIRE_ON_UI_CLOSED
		}

		public CloudStorageConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
			ReceivedSnapshots = new List<CloudStorageSnapshot>();
		}

		/// <summary>
		/// The snapshots of the list being received.
		/// </summary>
		public List<CloudStorageSnapshot> ReceivedSnapshots { get; private set; }

		public abstract void LoadSnapshots(bool forceReload);

		public abstract void CreateSnapshot(string snapshotIdentifier);

		public abstract void OpenSnapshot(string snapshotIdentifier);

		public abstract void SaveSnapshot(string snapshotIdentifier, byte[] data);

		public abstract void ResolveSnapshotConflict(string snapshotIdentifier, string conflictIdentifier, byte[] data);

		public abstract void DeleteSnapshot(string snapshotIdentifier);

		public abstract void ShowSnapshots(string title);
	}
}
