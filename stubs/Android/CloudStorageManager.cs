// Stand-in of the Java side: the cloud saves of the framework, a small working replacement of the
// saved-games service. Snapshots are files in the folder "AndroidSide/cloud" under
// Application.persistentDataPath: "<name>.snapshot" holds the data, "<name>.meta" the version, the
// time of the last commit and the snapshot's name. A snapshot must be opened before it is saved.
// When another device has committed the snapshot since it was opened here, the save is kept as a
// conflicting version ("<name>.conflict" and "<name>.conflictmeta") and the next open reports the
// conflict with both versions until it is resolved. StoreFromOtherDevice plays the other device.
using System;
using System.Collections.Generic;
using System.IO;

namespace AndroidSide
{
    public static class CloudStorageManager
    {
        // message ids as the framework's CloudStorageConnector.CallbackMethods
        private const int CALLBACK_FIRE_ON_RECEIVED_SNAPSHOT = 0;
        private const int CALLBACK_FIRE_ON_RECEIVED_SNAPSHOTS_FINISHED = 1;
        private const int CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_SNAPSHOTS = 2;
        private const int CALLBACK_FIRE_ON_SNAPSHOT_OPENED = 3;
        private const int CALLBACK_FIRE_ON_FAILED_TO_OPEN_SNAPSHOT = 4;
        private const int CALLBACK_FIRE_ON_SNAPSHOT_OPEN_CONFLICT = 5;
        private const int CALLBACK_FIRE_ON_SNAPSHOT_SAVED = 6;
        private const int CALLBACK_FIRE_ON_FAILED_TO_SAVE_SNAPSHOT = 7;
        private const int CALLBACK_FIRE_ON_SNAPSHOT_DELETED = 8;
        private const int CALLBACK_FIRE_ON_FAILED_TO_DELETE_SNAPSHOT = 9;
        private const int CALLBACK_FIRE_ON_UI_CLOSED = 11;

        private static int sReceiverId;

        // version of each snapshot as it was when this device opened it
        private static readonly Dictionary<string, long> sOpenedVersions = new Dictionary<string, long>();

        private class Meta
        {
            public long version;
            public long modified;
            public string name;
        }

        public static void configure(int receiverId)
        {
            sReceiverId = receiverId;
        }

        public static bool create(string moduleIdentifier, string moduleClass, HashMap data)
        {
            return true;
        }

        public static void init(string moduleIdentifier) { }

        public static void dispose(string moduleIdentifier) { }

        public static void loadSnapshots(string moduleIdentifier, bool forceReload)
        {
            string[] metaFiles;
            try { metaFiles = Directory.GetFiles(Folder, "*.meta"); }
            catch (IOException)
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_SNAPSHOTS, moduleIdentifier);
                return;
            }
            Array.Sort(metaFiles, StringComparer.Ordinal);
            foreach (string metaFile in metaFiles)
            {
                Meta meta = ReadMeta(metaFile);
                if (meta != null)
                    NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RECEIVED_SNAPSHOT, moduleIdentifier, new string[] { meta.name });
            }
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RECEIVED_SNAPSHOTS_FINISHED, moduleIdentifier);
        }

        public static void openSnapshot(string moduleIdentifier, string name, bool createIfMissing)
        {
            Meta meta = ReadMeta(MetaPath(name));
            bool isNew = false;
            if (meta == null)
            {
                if (!createIfMissing)
                {
                    NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_OPEN_SNAPSHOT, moduleIdentifier, new string[] { name });
                    return;
                }
                meta = Commit(name, new byte[0]);
                isNew = true;
            }
            sOpenedVersions[name] = meta.version;

            string conflictPath = ConflictPath(name);
            if (System.IO.File.Exists(conflictPath))
            {
                string[] conflictMeta = System.IO.File.ReadAllLines(ConflictMetaPath(name));
                byte[] local = System.IO.File.ReadAllBytes(conflictPath);
                byte[] remote = System.IO.File.ReadAllBytes(DataPath(name));
                byte[] both = new byte[4 + local.Length + remote.Length];
                BitConverter.GetBytes(local.Length).CopyTo(both, 0);
                local.CopyTo(both, 4);
                remote.CopyTo(both, 4 + local.Length);
                // The connector's message description gives each version a description, playtime
                // and timestamp; this stub always sends an empty description and "0" playtime for
                // both versions. The local timestamp is the ticks saved when the conflicting
                // version was written, and the remote timestamp is the committed snapshot's. The
                // data is the 4-byte local length in BitConverter's byte order, then the local
                // bytes, then the remote bytes.
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_SNAPSHOT_OPEN_CONFLICT, moduleIdentifier, new string[] {
                    name, conflictMeta[0],
                    string.Empty, "0", conflictMeta[1],
                    string.Empty, "0", meta.modified.ToString() }, both);
                return;
            }

            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_SNAPSHOT_OPENED, moduleIdentifier, new string[] { name, isNew ? "1" : "0" }, System.IO.File.ReadAllBytes(DataPath(name)));
        }

        public static void saveSnapshot(string moduleIdentifier, string name, byte[] data)
        {
            long openedVersion;
            Meta meta = ReadMeta(MetaPath(name));
            if (meta == null || !sOpenedVersions.TryGetValue(name, out openedVersion))
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_SAVE_SNAPSHOT, moduleIdentifier, new string[] { name });
                return;
            }
            sOpenedVersions.Remove(name);

            if (meta.version != openedVersion)
            {
                // another device committed in between: this version waits as a conflict
                System.IO.File.WriteAllBytes(ConflictPath(name), data);
                System.IO.File.WriteAllLines(ConflictMetaPath(name), new string[] { Guid.NewGuid().ToString("N"), DateTime.Now.Ticks.ToString() });
                NativeCallbacks.Log("CloudStorage", name + ": saved as a conflicting version");
            }
            else
            {
                Commit(name, data);
            }
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_SNAPSHOT_SAVED, moduleIdentifier, new string[] { name });
        }

        public static void resolveSnapshotConflict(string moduleIdentifier, string name, string conflictIdentifier, byte[] data)
        {
            string conflictMetaPath = ConflictMetaPath(name);
            if (!System.IO.File.Exists(conflictMetaPath) || (conflictIdentifier != null && System.IO.File.ReadAllLines(conflictMetaPath)[0] != conflictIdentifier))
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_OPEN_SNAPSHOT, moduleIdentifier, new string[] { name });
                return;
            }
            Meta meta = Commit(name, data);
            System.IO.File.Delete(ConflictPath(name));
            System.IO.File.Delete(conflictMetaPath);
            sOpenedVersions[name] = meta.version;
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_SNAPSHOT_OPENED, moduleIdentifier, new string[] { name, "0" }, data);
        }

        public static void deleteSnapshot(string moduleIdentifier, string name)
        {
            if (!System.IO.File.Exists(MetaPath(name)))
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_DELETE_SNAPSHOT, moduleIdentifier, new string[] { name });
                return;
            }
            foreach (string path in new string[] { MetaPath(name), DataPath(name), ConflictPath(name), ConflictMetaPath(name) })
                System.IO.File.Delete(path);
            sOpenedVersions.Remove(name);
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_SNAPSHOT_DELETED, moduleIdentifier, new string[] { name });
        }

        public static void showSnapshots(string moduleIdentifier, string title)
        {
            // the list needs a player to pick from it; here it closes without a choice
            NativeCallbacks.Log("CloudStorage", "snapshot list \"" + title + "\" closed");
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_UI_CLOSED, moduleIdentifier);
        }

        /// <summary>Stand-in only: another device of the player commits the snapshot.</summary>
        public static void StoreFromOtherDevice(string name, byte[] data)
        {
            Commit(name, data);
        }

        // ---- files ----
        private static string Folder { get { return NativeCallbacks.DataFolder("cloud"); } }

        private static string DataPath(string name) { return Path.Combine(Folder, NativeCallbacks.SafeFileName(name) + ".snapshot"); }

        private static string MetaPath(string name) { return Path.Combine(Folder, NativeCallbacks.SafeFileName(name) + ".meta"); }

        private static string ConflictPath(string name) { return Path.Combine(Folder, NativeCallbacks.SafeFileName(name) + ".conflict"); }

        private static string ConflictMetaPath(string name) { return Path.Combine(Folder, NativeCallbacks.SafeFileName(name) + ".conflictmeta"); }

        private static Meta ReadMeta(string path)
        {
            if (!System.IO.File.Exists(path)) return null;
            string[] lines = System.IO.File.ReadAllLines(path);
            if (lines.Length < 3) return null;
            return new Meta { version = long.Parse(lines[0]), modified = long.Parse(lines[1]), name = lines[2] };
        }

        // writes the data as the snapshot's next version
        private static Meta Commit(string name, byte[] data)
        {
            Meta previous = ReadMeta(MetaPath(name));
            Meta meta = new Meta { version = previous == null ? 1 : previous.version + 1, modified = DateTime.Now.Ticks, name = name };
            System.IO.File.WriteAllBytes(DataPath(name), data ?? new byte[0]);
            System.IO.File.WriteAllLines(MetaPath(name), new string[] { meta.version.ToString(), meta.modified.ToString(), meta.name });
            return meta;
        }
    }
}
