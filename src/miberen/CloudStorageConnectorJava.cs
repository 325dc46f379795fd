using UnityEngine;

namespace miberen {
	internal class CloudStorageConnectorJava : CloudStorageConnector {
		public CloudStorageConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			ConfigureStaticData();
		}

		//
		// settings managment
		// -------------------------------------------------------------------
		static AndroidJavaClass sManagerClass = null;
		static int sConnectorCount = 0;

		public static void ConfigureStaticData()
		{
			if (sManagerClass == null) {
				sManagerClass = new AndroidJavaClass("CloudStorageManager");
			}
			// call configure only on the first native java connector is created
			if (sConnectorCount == 0) {
				sManagerClass.CallStatic("configure", galrerel.CloudStorageManager.Instance.GetReceiverId());
			}
			sConnectorCount++;
		}

		public static void DisposeStaticData()
		{
			sConnectorCount--;
		}

		//
		// CloudStorageConnector functions
		// -------------------------------------------------------------------
		public override bool Create() {
			return sManagerClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(galrerel.CloudStorageManager.Instance.GetBackendData(ModuleIdentifier)) });
		}

		public override void Init() {
			sManagerClass.CallStatic("init", ModuleIdentifier);
		}

		public override void Dispose()
		{
			sManagerClass.CallStatic("dispose", ModuleIdentifier);
			DisposeStaticData();
		}

		public override void LoadSnapshots(bool forceReload)
		{
			sManagerClass.CallStatic("loadSnapshots", ModuleIdentifier, forceReload);
		}

		public override void CreateSnapshot(string snapshotIdentifier)
		{
			sManagerClass.CallStatic("openSnapshot", ModuleIdentifier, snapshotIdentifier, true);
		}

		public override void OpenSnapshot(string snapshotIdentifier)
		{
			sManagerClass.CallStatic("openSnapshot", ModuleIdentifier, snapshotIdentifier, false);
		}

		public override void SaveSnapshot(string snapshotIdentifier, byte[] data)
		{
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
			sManagerClass.CallStatic("showSnapshots", ModuleIdentifier, title ?? string.Empty);
		}
	}
}
