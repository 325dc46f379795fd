/*
 * Connects the game to native cloud save modules. The public calls pass snapshot identifiers and
 * data to a connector through CallModule. The native side answers through OnNativeMessageReceived,
 * which turns each message into CloudStorageSnapshot objects and calls every registered Delegate.
 * A snapshot list arrives as one message per snapshot, collected in the connector's
 * ReceivedSnapshots, followed by a closing message. A conflict message carries both versions
 * packed into one byte array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	[Plugin]
	public class CloudStorageManager : AbstractManager<CloudStorageManager, CloudStorageConnector, CloudStorageManager.Delegate>, INativeMessageReceiver {

		/// <summary>
		/// All of these callbacks are made from OnNativeMessageReceived and carry the identifier of
		/// the module that answered.
		/// </summary>
		public interface Delegate {
			/**
			 * Called with the snapshots of the player after LoadSnapshots.
			 */
			void OnReceivedSnapshots(string moduleIdentifier, List<CloudStorageSnapshot> snapshots);

			void OnFailedToReceiveSnapshots(string moduleIdentifier);

			/**
			 * Called when a snapshot has been opened (or created); its data is available now.
			 */
			void OnSnapshotOpened(string moduleIdentifier, CloudStorageSnapshot snapshot, bool isNewSnapshot);

			void OnFailedToOpenSnapshot(string moduleIdentifier, string snapshotIdentifier);

			/**
			 * Called when opening found two versions of the snapshot; snapshot.ConflictData holds both,
			 * ResolveSnapshotConflict settles it with the data chosen.
			 */
			void OnSnapshotOpenConflict(string moduleIdentifier, CloudStorageSnapshot snapshot);

			void OnSnapshotSaved(string moduleIdentifier, CloudStorageSnapshot snapshot);

			void OnFailedToSaveSnapshot(string moduleIdentifier, string snapshotIdentifier);

			void OnSnapshotDeleted(string moduleIdentifier, CloudStorageSnapshot snapshot);

			void OnFailedToDeleteSnapshot(string moduleIdentifier, string snapshotIdentifier);

			/**
			 * Called when the player picked a snapshot in the snapshot list of ShowSnapshots.
			 */
			void OnSnapshotSelected(string moduleIdentifier, CloudStorageSnapshot snapshot);

			/**
			 * Called when the snapshot list of ShowSnapshots has been closed.
			 */
			void OnUIClosed(string moduleIdentifier);
		}

		public void LoadSnapshots(bool forceReload, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.LoadSnapshots(forceReload));
		}

		public void CreateSnapshot(string snapshotIdentifier, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.CreateSnapshot(snapshotIdentifier));
		}

		public void OpenSnapshot(CloudStorageSnapshot snapshot, string moduleIdentifier = null) {
			// A null snapshot makes this and the other snapshot calls do nothing. Only the
			// identifier is sent here; the data comes back with OnSnapshotOpened.
			if (snapshot != null) {
				CallModule(moduleIdentifier, module => module.OpenSnapshot(snapshot.SnapshotIdentifier));
			}
		}

		public void SaveSnapshot(CloudStorageSnapshot snapshot, string moduleIdentifier = null) {
			if (snapshot != null) {
				// The bytes currently in snapshot.Data are what get saved.
				CallModule(moduleIdentifier, module => module.SaveSnapshot(snapshot.SnapshotIdentifier, snapshot.Data));
			}
		}

		/**
		 * Settles the conflict of a snapshot opened with OnSnapshotOpenConflict: snapshot.Data becomes
		 * the version kept.
		 */
		public void ResolveSnapshotConflict(CloudStorageSnapshot snapshot, string moduleIdentifier = null) {
			if (snapshot != null) {
				// A snapshot without ConflictData sends a null conflict identifier.
				string conflictIdentifier = snapshot.ConflictData != null ? snapshot.ConflictData.ConflictIdentifier : null;
				CallModule(moduleIdentifier, module => module.ResolveSnapshotConflict(snapshot.SnapshotIdentifier, conflictIdentifier, snapshot.Data));
			}
		}

		public void DeleteSnapshot(CloudStorageSnapshot snapshot, string moduleIdentifier = null) {
			if (snapshot != null) {
				CallModule(moduleIdentifier, module => module.DeleteSnapshot(snapshot.SnapshotIdentifier));
			}
		}

		/**
		 * Shows the backend's own list of the player's snapshots under the given title.
		 */
		public void ShowSnapshots(string title, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.ShowSnapshots(title));
		}

		public static void RegisterPlugin() {
			// Registers this manager's descriptor with the plugin registry.
			PluginDescriptor plugin = new PluginDescriptor("CloudStorageManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		/// <summary>
		/// Unlike SocialGamingManager, this method does not return on an unknown module. Delegates
		/// are still notified, and only the buffering steps are skipped.
		/// </summary>
		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			CloudStorageConnector module = GetModule(moduleIdentifier);
			List<Delegate> delegates = GetDelegates(moduleIdentifier);
			CloudStorageConnector.CallbackMethods methodIdentifier = (CloudStorageConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_SNAPSHOT:
				if (module != null) {
					// Each snapshot of a list arrives in its own message and waits in the module's
					// buffer until the closing message.
					module.ReceivedSnapshots.Add(new CloudStorageSnapshot(messageArguments[0]));
				}
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_SNAPSHOTS_FINISHED: {
					List<CloudStorageSnapshot> snapshots = new List<CloudStorageSnapshot>();
					if (module != null) {
						// The buffer is copied into a new list and then cleared, so delegates can
						// keep the list and the next load starts empty. Without a module,
						// delegates receive an empty list.
						snapshots.AddRange(module.ReceivedSnapshots);
						module.ReceivedSnapshots.Clear();
					}
					delegates.ForEach(d => d.OnReceivedSnapshots(moduleIdentifier, snapshots));
				}
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_SNAPSHOTS:
				if (module != null) {
					// A failed load drops any snapshots buffered so far.
					module.ReceivedSnapshots.Clear();
				}
				delegates.ForEach(d => d.OnFailedToReceiveSnapshots(moduleIdentifier));
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_SNAPSHOT_OPENED: {
					CloudStorageSnapshot snapshot = new CloudStorageSnapshot(messageArguments[0]);
					// A missing payload becomes an empty array, so Data is never null here.
					snapshot.Data = binaryData ?? new byte[0];
					// "0" means an existing snapshot and any other number means a new one.
					bool isNewSnapshot = int.Parse(messageArguments[1]) != 0;
					delegates.ForEach(d => d.OnSnapshotOpened(moduleIdentifier, snapshot, isNewSnapshot));
				}
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_OPEN_SNAPSHOT:
				delegates.ForEach(d => d.OnFailedToOpenSnapshot(moduleIdentifier, messageArguments[0]));
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_SNAPSHOT_OPEN_CONFLICT: {
					CloudStorageSnapshot snapshot = new CloudStorageSnapshot(messageArguments[0]);
					CloudStorageConflictData conflictData = new CloudStorageConflictData(messageArguments[1]);
					byte[] localData = new byte[0];
					byte[] remoteData = new byte[0];
					// The payload layout is a 4-byte Int32 local length in the platform's byte
					// order, then the local bytes, then the remote bytes. For example, 14 bytes
					// with a length of 6 give local bytes 4 to 9 and remote bytes 10 to 13.
					// Shorter payloads leave both versions empty.
					if (binaryData != null && binaryData.Length >= 4) {
						int localLength = BitConverter.ToInt32(binaryData, 0);
						localData = new byte[localLength];
						Buffer.BlockCopy(binaryData, 4, localData, 0, localLength);
						remoteData = new byte[binaryData.Length - 4 - localLength];
						Buffer.BlockCopy(binaryData, 4 + localLength, remoteData, 0, remoteData.Length);
					}
					// Arguments 2 to 4 describe the local version and 5 to 7 describe the remote
					// version, each as one string and two longs.
					conflictData.setLocalData(messageArguments[2], long.Parse(messageArguments[3]), long.Parse(messageArguments[4]), localData);
					conflictData.setRemoteData(messageArguments[5], long.Parse(messageArguments[6]), long.Parse(messageArguments[7]), remoteData);
					snapshot.ConflictData = conflictData;
					// The remote version is the default Data. A delegate that wants the local
					// version replaces Data before calling ResolveSnapshotConflict.
					snapshot.Data = remoteData;
					delegates.ForEach(d => d.OnSnapshotOpenConflict(moduleIdentifier, snapshot));
				}
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_SNAPSHOT_SAVED: {
					CloudStorageSnapshot snapshot = new CloudStorageSnapshot(messageArguments[0]);
					delegates.ForEach(d => d.OnSnapshotSaved(moduleIdentifier, snapshot));
				}
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_SAVE_SNAPSHOT:
				delegates.ForEach(d => d.OnFailedToSaveSnapshot(moduleIdentifier, messageArguments[0]));
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_SNAPSHOT_DELETED: {
					CloudStorageSnapshot snapshot = new CloudStorageSnapshot(messageArguments[0]);
					delegates.ForEach(d => d.OnSnapshotDeleted(moduleIdentifier, snapshot));
				}
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_DELETE_SNAPSHOT:
				delegates.ForEach(d => d.OnFailedToDeleteSnapshot(moduleIdentifier, messageArguments[0]));
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_SNAPSHOT_SELECTED: {
					CloudStorageSnapshot snapshot = new CloudStorageSnapshot(messageArguments[0]);
					delegates.ForEach(d => d.OnSnapshotSelected(moduleIdentifier, snapshot));
				}
				break;

			case CloudStorageConnector.CallbackMethods.CALLBACK_FIRE_ON_UI_CLOSED:
				delegates.ForEach(d => d.OnUIClosed(moduleIdentifier));
				break;
			}
		}
	}
}
