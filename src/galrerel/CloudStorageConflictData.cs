/*
 * Holds both sides of a cloud save conflict under one conflict identifier: the description,
 * playtime, timestamp and raw data of the local copy and of the remote copy.
 */
using UnityEngine;

namespace galrerel {
	public class CloudStorageConflictData {

		public CloudStorageConflictData (string conflictIdentifier) {
			ConflictIdentifier = conflictIdentifier;
		}

		public string ConflictIdentifier { get; private set; }

		public string LocalDescription { get; private set; }
		public long LocalPlaytime { get; private set; }
		public long LocalTimestamp { get; private set; }
		public byte[] LocalData { get; private set; }

		public string RemoteDescription { get; private set; }
		public long RemotePlaytime { get; private set; }
		public long RemoteTimestamp { get; private set; }
		public byte[] RemoteData { get; private set; }

		/// <summary>
		/// Each property keeps its default value, null or 0, until the matching setter runs; the
		/// byte array is stored as given.
		/// </summary>
		public void setLocalData (string description, long playtime, long timestamp, byte[] data) {
			LocalDescription = description;
			LocalPlaytime = playtime;
			LocalTimestamp = timestamp;
			LocalData = data;
		}

		public void setRemoteData (string description, long playtime, long timestamp, byte[] data) {
			RemoteDescription = description;
			RemotePlaytime = playtime;
			RemoteTimestamp = timestamp;
			RemoteData = data;
		}
	}
}
