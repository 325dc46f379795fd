/*
 * Maps each cloud-storage call onto a static method of the Java "CloudStorageManager" class
 * through one JavaManagerClass shared by all instances, always passing ModuleIdentifier first. The
 * constructor binds that class with CloudStorageManager's receiver id and GetBackendData delegate.
 * Every method is void, so no result comes back from these calls themselves.
 */
namespace miberen {
	internal class CloudStorageConnectorJava : CloudStorageConnector {
		static JavaManagerClass sManagerClass = new JavaManagerClass("CloudStorageManager");

		public CloudStorageConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			UseJavaClass(sManagerClass, galrerel.CloudStorageManager.Instance.GetReceiverId(), galrerel.CloudStorageManager.Instance.GetBackendData);
		}

		public override void LoadSnapshots(bool forceReload)
		{
			sManagerClass.CallStatic("loadSnapshots", ModuleIdentifier, forceReload);
		}

		public override void CreateSnapshot(string snapshotIdentifier)
		{
			// Create and open share the Java method openSnapshot and differ only in the trailing
			// bool: true here, false in OpenSnapshot.
			sManagerClass.CallStatic("openSnapshot", ModuleIdentifier, snapshotIdentifier, true);
		}

		public override void OpenSnapshot(string snapshotIdentifier)
		{
			sManagerClass.CallStatic("openSnapshot", ModuleIdentifier, snapshotIdentifier, false);
		}

		public override void SaveSnapshot(string snapshotIdentifier, byte[] data)
		{
			// Null data is sent as an empty byte array, so the Java side never receives null here;
			// ResolveSnapshotConflict does the same.
			sManagerClass.CallStatic("saveSnapshot", ModuleIdentifier, snapshotIdentifier, data ?? new byte[0]);
		}

		public override void ResolveSnapshotConflict(string snapshotIdentifier, string conflictIdentifier, byte[] data)
		{
			sManagerClass.CallStatic("resolveSnapshotConflict", ModuleIdentifier, snapshotIdentifier, conflictIdentifier, data ?? new byte[0]);
		}

		public override void DeleteSnapshot(string snapshotIdentifier)
		{
			sManagerClass.CallStatic("deleteSnapshot", ModuleIdentifier, snapshotIdentifier);
		}

		public override void ShowSnapshots(string title)
		{
			// A null title likewise becomes an empty string.
			sManagerClass.CallStatic("showSnapshots", ModuleIdentifier, title ?? string.Empty);
		}
	}
}
