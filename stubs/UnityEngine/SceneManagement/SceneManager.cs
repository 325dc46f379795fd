// Stand-in of the Unity engine: UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode).
// Scene contents are not stored anywhere: whoever handles sceneLoaded (the host) builds them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int Handle;

        public string name { get { return StandIn.SceneName(Handle); } }
        public int buildIndex { get { return StandIn.SceneIndex(Handle); } }
        public bool isLoaded { get { return Handle != 0 && StandIn.IsSceneLoaded(Handle); } }
        public bool IsValid() { return Handle != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public GameObject[] GetRootGameObjects()
        {
            int h = Handle;
            return StandIn.AllGameObjects.Where(g => g.transform.parent == null && g.mScene.Handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.Handle == b.Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.Handle != b.Handle; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o).Handle == Handle; }
        public override int GetHashCode() { return Handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return StandIn.LoadedScenes().Count; } }

        public static Scene GetActiveScene() { return StandIn.ActiveScene; }

        public static Scene GetSceneAt(int index) { return StandIn.LoadedScenes()[index]; }

        public static Scene GetSceneByName(string name) { return StandIn.LoadedScenes().FirstOrDefault(s => s.name == name); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = StandIn.ActiveScene;
            StandIn.ActiveScene = scene;
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { StandIn.QueueSceneLoad(sceneName, mode, false); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            StandIn.QueueSceneLoad(StandIn.SceneNameByIndex(sceneBuildIndex), mode, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return StandIn.QueueSceneLoad(sceneName, mode, true); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return StandIn.UnloadScene(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return StandIn.UnloadScene(scene); }

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) { if (sceneLoaded != null) sceneLoaded(s, mode); }

        internal static void RaiseUnloaded(Scene s) { if (sceneUnloaded != null) sceneUnloaded(s); }

        internal static void ClearHandlers() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    public static partial class StandIn
    {
        private sealed class SceneInfo { public string Name; public int Index; public bool Loaded; }

        private static readonly Dictionary<int, SceneInfo> sScenes = new Dictionary<int, SceneInfo>();
        private static readonly List<string> sBuildScenes = new List<string>();
        private static readonly List<KeyValuePair<AsyncOperation, Action>> sPendingLoads = new List<KeyValuePair<AsyncOperation, Action>>();
        private static int sNextHandle = 1;
        private static Scene? sCreationScene;

        internal static Scene ActiveScene;
        internal static Scene DontDestroyScene;

        static StandIn() { ResetScenes(); }

        /// <summary>The scenes of the build, in build-index order; a load of another name fails as in Unity.</summary>
        public static void SetBuildScenes(params string[] names)
        {
            sBuildScenes.Clear();
            sBuildScenes.AddRange(names);
        }

        private static void ResetScenes()
        {
            sScenes.Clear();
            sPendingLoads.Clear();
            sCreationScene = null;
            DontDestroyScene = NewScene("DontDestroyOnLoad", -1);
            ActiveScene = NewScene("Untitled", -1);
            sScenes[ActiveScene.Handle].Loaded = true;
        }

        private static Scene NewScene(string name, int index)
        {
            int h = sNextHandle++;
            sScenes[h] = new SceneInfo { Name = name, Index = index };
            return new Scene { Handle = h };
        }

        internal static Scene CreationScene { get { return sCreationScene ?? ActiveScene; } }

        internal static string SceneName(int h) { SceneInfo i; return sScenes.TryGetValue(h, out i) ? i.Name : null; }
        internal static int SceneIndex(int h) { SceneInfo i; return sScenes.TryGetValue(h, out i) ? i.Index : -1; }
        internal static bool IsSceneLoaded(int h) { SceneInfo i; return sScenes.TryGetValue(h, out i) && i.Loaded; }
        internal static string SceneNameByIndex(int index) { return index >= 0 && index < sBuildScenes.Count ? sBuildScenes[index] : null; }

        internal static List<Scene> LoadedScenes()
        {
            return sScenes.Where(p => p.Value.Loaded && p.Value.Index != -2).Select(p => new Scene { Handle = p.Key }).ToList();
        }

        internal static AsyncOperation QueueSceneLoad(string sceneName, LoadSceneMode mode, bool async)
        {
            int index = sBuildScenes.IndexOf(sceneName);
            // With no build scenes set, this stub loads any name that is not null; Unity fails for
            // a scene that is not in the build settings.
            if (sceneName == null || sBuildScenes.Count > 0 && index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation { ReadyFrame = Time.frameCount + 1 };
            sPendingLoads.Add(new KeyValuePair<AsyncOperation, Action>(op, () => DoLoad(sceneName, index, mode)));
            return op;
        }

        private static void ProcessSceneLoads()
        {
            foreach (KeyValuePair<AsyncOperation, Action> p in sPendingLoads.ToList())
            {
                AsyncOperation op = p.Key;
                if (Time.frameCount < op.ReadyFrame) { op.progress = 0.5f; continue; }
                op.progress = 0.9f;
                if (!op.allowSceneActivation) continue;
                sPendingLoads.Remove(p);
                op.OnActivate = p.Value;
                op.Complete();
            }
        }

        private static void DoLoad(string sceneName, int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene s in LoadedScenes().Where(s => s != DontDestroyScene)) Unload(s);
            }
            Scene scene = NewScene(sceneName, index);
            sScenes[scene.Handle].Loaded = true;
            if (mode == LoadSceneMode.Single)
            {
                ActiveScene = scene;
                Time.LevelLoadTime = Time.time;
            }
            sCreationScene = scene;
            try { Compose(() => SceneManager.RaiseLoaded(scene, mode)); }
            finally { sCreationScene = null; }
            // Like the legacy message, OnLevelWasLoaded follows a Single load only, not an additive one.
            if (mode == LoadSceneMode.Single) SendToAll("OnLevelWasLoaded", index);
        }

        private static void Unload(Scene s)
        {
            foreach (GameObject root in s.GetRootGameObjects()) DestroyTree(root);
            sScenes[s.Handle].Loaded = false;
            SceneManager.RaiseUnloaded(s);
        }

        internal static AsyncOperation UnloadScene(Scene s)
        {
            // This stub unloads at once and returns an operation that is already complete; in
            // Unity the unload finishes over later frames.
            AsyncOperation op = new AsyncOperation();
            if (s.isLoaded) Unload(s);
            op.Complete();
            return op;
        }
    }
}
