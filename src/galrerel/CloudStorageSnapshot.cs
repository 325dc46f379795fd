namespace galrerel {

	/// <summary>
	/// A saved game in the cloud: its name, its data once opened, and the two versions when opening
	/// it ran into a conflict.
	/// </summary>
	public class CloudStorageSnapshot {

		public CloudStorageSnapshot(string snapshotIdentifier) {
			SnapshotIdentifier = snapshotIdentifier;
		}

		public string SnapshotIdentifier { get; private set; }

		public byte[] Data { get; set; }

		public CloudStorageConflictData ConflictData { get; internal set; }
	}
}
