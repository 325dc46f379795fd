/*
 * Every backend callback is passed on to whatever CloudStorageManager the scene holds at that
 * moment. The moduleIdentifier argument is dropped, since no manager method here takes it. Each
 * callback checks for a null manager on its own.
 */
using System.Collections.Generic;
using UnityEngine;
using galrerel;

/// <summary>
/// Hands the answers of the cloud storage backend to the game's CloudStorageManager. Answers that
/// arrive while no game scene holds it (e.g. during a reload) are dropped; it asks again itself.
/// </summary>
public class CloudStorageDelegate : galrerel.CloudStorageManager.Delegate {

	/// <summary>
	/// This is read anew on every access. A callback therefore reaches whatever
	/// GlobalGameObjects.CloudStorageManager returns at that moment, and that may be null.
	/// </summary>
	private static global::CloudStorageManager Target {
		get { return GlobalGameObjects.CloudStorageManager; }
	}

	/// <summary>
	/// The list goes on unchanged. With no manager, the list is simply discarded.
	/// </summary>
	public void OnReceivedSnapshots(string moduleIdentifier, List<CloudStorageSnapshot> snapshots) {
		if (Target != null) {
			Target.OnReceivedSnapshots(snapshots);
		}
	}

	public void OnFailedToReceiveSnapshots(string moduleIdentifier) {
		if (Target != null) {
			Target.OnFailedToReceiveSnapshots();
		}
	}

	/// <summary>
	/// Both the snapshot and the isNewSnapshot flag go on as they arrived.
	/// </summary>
	public void OnSnapshotOpened(string moduleIdentifier, CloudStorageSnapshot snapshot, bool isNewSnapshot) {
		if (Target != null) {
			Target.OnSnapshotOpened(snapshot, isNewSnapshot);
		}
	}

	/// <summary>
	/// Failure callbacks carry only the snapshot identifier, not a snapshot object, so the manager
	/// gets just that string.
	/// </summary>
	public void OnFailedToOpenSnapshot(string moduleIdentifier, string snapshotIdentifier) {
		if (Target != null) {
			Target.OnFailedToOpenSnapshot(snapshotIdentifier);
		}
	}

	public void OnSnapshotOpenConflict(string moduleIdentifier, CloudStorageSnapshot snapshot) {
		if (Target != null) {
			Target.OnSnapshotOpenConflict(snapshot);
		}
	}

	public void OnSnapshotSaved(string moduleIdentifier, CloudStorageSnapshot snapshot) {
		if (Target != null) {
			Target.OnSnapshotSaved(snapshot);
		}
	}

	public void OnFailedToSaveSnapshot(string moduleIdentifier, string snapshotIdentifier) {
		if (Target != null) {
			Target.OnFailedToSaveSnapshot(snapshotIdentifier);
		}
	}

	public void OnSnapshotDeleted(string moduleIdentifier, CloudStorageSnapshot snapshot) {
		if (Target != null) {
			Target.OnSnapshotDeleted(snapshot);
		}
	}

	public void OnFailedToDeleteSnapshot(string moduleIdentifier, string snapshotIdentifier) {
		if (Target != null) {
			Target.OnFailedToDeleteSnapshot(snapshotIdentifier);
		}
	}

	public void OnSnapshotSelected(string moduleIdentifier, CloudStorageSnapshot snapshot) {
		if (Target != null) {
			Target.OnSnapshotSelected(snapshot);
		}
	}

	/// <summary>
	/// UI closing is passed on without arguments and, like every other callback here, is lost when
	/// no manager exists.
	/// </summary>
	public void OnUIClosed(string moduleIdentifier) {
		if (Target != null) {
			Target.OnUIClosed();
		}
	}
}
