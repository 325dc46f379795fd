// Stand-in of the Unity engine: UnityEngine.Resources and TextAsset. Data the project ships is read
// from files under Assets/Resources/ (TextAsset); missing art (sprites, materials, fonts, sounds,
// prefabs) is a blank placeholder named after its path. A prefab placeholder is an inactive empty
// GameObject. The host or a test may put a composed asset at a path with StandIn.AddAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Serves Resources.Load from an asset cache that StandIn fills from AddAsset, from files under
    /// Assets/Resources read as TextAssets, or from placeholders; TextAsset only holds the bytes
    /// and decodes them as UTF-8.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] mBytes;

        public TextAsset() : this("") { }

        public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text); }

        internal TextAsset(byte[] bytes) { mBytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(mBytes); } }

        public byte[] bytes { get { return mBytes; } }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return StandIn.LoadAsset(path, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return StandIn.LoadAllAssets(path, systemTypeInstance);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            // The operation is already complete when returned, whereas in Unity it finishes in a
            // later frame.
            op.Complete();
            return op;
        }

        /// <summary>
        /// Does nothing in this stub; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static partial class StandIn
    {
        private static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
        private static string sAssetsRoot;

        /// <summary>The folder Assets/ of the project: found upward from the program's folder and the working folder.</summary>
        public static string AssetsRoot
        {
            get
            {
                if (sAssetsRoot != null) return sAssetsRoot;
                foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                {
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        string candidate = Path.Combine(d.FullName, "Assets");
                        if (Directory.Exists(Path.Combine(candidate, "Resources"))) return sAssetsRoot = candidate;
                    }
                }
                return sAssetsRoot = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
            set { sAssetsRoot = value; }
        }

        /// <summary>Puts a composed asset (a prefab GameObject, a sprite ...) at a Resources path.</summary>
        public static void AddAsset(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null) MakeAsset(go);
            sAssets[path] = asset;
        }

        /// <summary>Turns a GameObject tree into an asset: out of the scene, no messages.</summary>
        internal static void MakeAsset(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants())
            {
                g.IsAsset = true;
                sObjects.Remove(g);
            }
        }

        /// <summary>Creates a GameObject as an asset (a prefab), out of the scene and without messages.</summary>
        public static GameObject CreatePrefab(string name)
        {
            CreatingAsset = true;
            try { return new GameObject(name); }
            finally { CreatingAsset = false; }
        }

        internal static Object LoadAsset(string path, Type type)
        {
            Object found;
            if (sAssets.TryGetValue(path, out found) && found)
            {
                if (type.IsInstanceOfType(found)) return found;
                GameObject go = found as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return null;
            }
            string file = FindResourceFile(path);
            if (file != null && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                found = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                sAssets[path] = found;
                return found;
            }
            // Unity gives null for a path with no asset; here a placeholder is made and cached
            // instead, though a request for a Component type still gets null.
            found = Placeholder(path, type);
            if (found != null) sAssets[path] = found;
            if (found is GameObject && typeof(Component).IsAssignableFrom(type)) return null;
            return found;
        }

        internal static Object[] LoadAllAssets(string path, Type type)
        {
            string prefix = path.TrimEnd('/') + "/";
            List<Object> result = sAssets.Where(p => (p.Key == path || p.Key.StartsWith(prefix)) && type.IsInstanceOfType(p.Value)).Select(p => p.Value).ToList();
            string dir = Path.Combine(AssetsRoot, "Resources", path);
            if (Directory.Exists(dir) && (type == typeof(Object) || type == typeof(TextAsset)))
                foreach (string f in Directory.GetFiles(dir).OrderBy(f => f))
                {
                    string key = prefix + Path.GetFileNameWithoutExtension(f);
                    if (!sAssets.ContainsKey(key)) result.Add(LoadAsset(key, type));
                }
            return result.ToArray();
        }

        private static string FindResourceFile(string path)
        {
            string dir = Path.Combine(AssetsRoot, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(path);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f).FirstOrDefault();
        }

        private static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = CreatePrefab(name);
                go.SetActive(false);
                return go;
            }
            if (type.IsAbstract || type == typeof(TextAsset)) return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        private static void ResetAssets() { sAssets.Clear(); }
    }
}
