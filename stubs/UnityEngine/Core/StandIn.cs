// Stand-in of the Unity engine: the player loop. Only the host and the tests call StandIn; it sends
// the messages (Awake, OnEnable, Start, Update, LateUpdate, ...) in Unity's order, runs coroutines and
// Invoke calls, destroys objects at the end of the frame and loads scenes. An exception thrown out of
// a message or a coroutine is logged and the frame goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class StandIn
    {
        /// <summary>
        /// Holds the whole player in static state: sObjects lists scene GameObjects in creation
        /// order, sDestroyQueue pairs a due Time.time with each object, and sDeferredAwake, while
        /// not null, collects behaviours whose Awake and OnEnable Compose sends later. Messages are
        /// looked up by reflection once per type, name and parameter count and cached, a missing
        /// one included. Step advances the clocks and drives one frame, Coroutines keeps each
        /// routine's last yield and Ready decides in which phase it may move on, and Invokes fires
        /// the entries whose time has come.
        /// </summary>
        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<KeyValuePair<float, Object>> sDestroyQueue = new List<KeyValuePair<float, Object>>();
        private static readonly Dictionary<string, MethodInfo> sMethodCache = new Dictionary<string, MethodInfo>();
        private static List<MonoBehaviour> sDeferredAwake;
        internal static bool CreatingAsset;
        internal static readonly Coroutines Coroutines = new Coroutines();
        internal static readonly Invokes Invokes = new Invokes();

        /// <summary>Length of one frame in seconds when Run steps frames.</summary>
        public const float DefaultFrame = 1f / 30f;

        /// <summary>Makes Debug.isDebugBuild answer true (a development build).</summary>
        public static bool DebugBuild { get; set; }

        // ---- registry ----
        internal static void Register(GameObject go) { sObjects.Add(go); }

        internal static List<GameObject> LiveObjects() { return sObjects.Where(g => !g.mDestroyed).ToList(); }

        /// <summary>The live scene objects, in creation order.</summary>
        public static IList<GameObject> AllGameObjects { get { return LiveObjects(); } }

        /// <summary>
        /// Destroys every object, forgets pending work and resets time, scenes and input: a fresh
        /// player, whose Random gives the same numbers on every reset.
        /// </summary>
        public static void Reset()
        {
            Random.Seed(1);
            foreach (GameObject go in sObjects.ToList()) if (!go.mDestroyed && go.transform.parent == null) DestroyTree(go);
            sObjects.Clear();
            sDestroyQueue.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            sDeferredAwake = null;
            Time.Reset();
            ResetScenes();
            ResetInput();
            Application.ResetQuit();
            ResetAssets();
            TriggerContacts.Reset();
            SceneManagement.SceneManager.ClearHandlers();
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            MethodInfo found;
            if (sMethodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            sMethodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message on a behaviour if it has one; an exception is logged. Returns whether it had one.</summary>
        internal static bool Invoke(MonoBehaviour mb, string message, object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args == null ? 0 : args.Length);
            if (m == null && args != null && args.Length == 1) m = FindMethod(mb.GetType(), message, 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            catch (Exception e) { Debug.LogException(e, mb); }
            return true;
        }

        private static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            if (mb.mDestroyed) return;
            Invoke(mb, message, args.Length == 0 ? null : args);
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !c.gameObject.activeInHierarchy) return;
            Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (sDeferredAwake != null) { if (!sDeferredAwake.Contains(mb)) sDeferredAwake.Add(mb); return; }
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.mEnabledSent && !mb.mDestroyed && mb.gameObject.activeInHierarchy)
            {
                mb.mEnabledSent = true;
                Send(mb, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.mEnabledSent) return;
            mb.mEnabledSent = false;
            Send(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.gameObject.IsAsset || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb); else Disable(mb);
        }

        /// <summary>Called after an object's own active state or parent changed; before = objects that were active.</summary>
        internal static void ActivationChanged(GameObject root, List<GameObject> before)
        {
            if (root.IsAsset) return;
            foreach (GameObject g in root.SelfAndDescendants().ToList())
            {
                bool was = before.Contains(g), now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (MonoBehaviour mb in g.ComponentList.OfType<MonoBehaviour>().ToList())
                {
                    if (now) Wake(mb);
                    else
                    {
                        Disable(mb);
                        Coroutines.Stop(mb, c => true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs build with Awake and OnEnable held back, then sends them in creation order, as Unity does
        /// for the objects of a scene it has just read: the serialized values are in place before Awake.
        /// </summary>
        public static void Compose(Action build)
        {
            if (sDeferredAwake != null) { build(); return; }
            sDeferredAwake = new List<MonoBehaviour>();
            try { build(); }
            finally
            {
                List<MonoBehaviour> pending = sDeferredAwake;
                sDeferredAwake = null;
                foreach (MonoBehaviour mb in pending)
                    if (!mb.mDestroyed && !mb.mAwoken && mb.gameObject.activeInHierarchy) { mb.mAwoken = true; Send(mb, "Awake"); }
                foreach (MonoBehaviour mb in pending)
                    if (!mb.mDestroyed && mb.enabled && !mb.mEnabledSent && mb.gameObject.activeInHierarchy) { mb.mEnabledSent = true; Send(mb, "OnEnable"); }
            }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is GameObject && ((GameObject)obj).IsAsset || delay <= 0f && sDestroyQueue.Any(p => ReferenceEquals(p.Value, obj))) return;
            sDestroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        internal static void DestroyTree(GameObject go)
        {
            List<GameObject> all = go.SelfAndDescendants().ToList();
            foreach (GameObject g in all)
                foreach (MonoBehaviour mb in g.ComponentList.OfType<MonoBehaviour>().ToList()) Disable(mb);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.ComponentList.ToList())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Coroutines.Stop(mb, x => true);
                        Invokes.Cancel(mb, null);
                        if (mb.mAwoken) Send(mb, "OnDestroy");
                    }
                    c.mDestroyed = true;
                }
                g.mDestroyed = true;
            }
            sObjects.RemoveAll(g => g.mDestroyed);
        }

        internal static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                Coroutines.Stop(mb, x => true);
                Invokes.Cancel(mb, null);
                if (mb.mAwoken) Send(mb, "OnDestroy");
            }
            c.mDestroyed = true;
            c.gameObject.ComponentList.Remove(c);
        }

        private static void ProcessDestroyQueue()
        {
            List<KeyValuePair<float, Object>> due = sDestroyQueue.Where(p => p.Key <= Time.time).ToList();
            foreach (KeyValuePair<float, Object> p in due)
            {
                sDestroyQueue.Remove(p);
                if (p.Value) p.Value.DestroyNow();
            }
        }

        // ---- frames ----
        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in sObjects.ToList())
            {
                if (go.mDestroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.ComponentList)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabled && !mb.mDestroyed && mb.mAwoken) result.Add(mb);
                }
            }
            return result;
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
            {
                if (mb.mStarted || !mb.isActiveAndEnabled) continue;
                mb.mStarted = true;
                Send(mb, "Start");
            }
        }

        private static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.mStarted && mb.isActiveAndEnabled) Send(mb, message);
        }

        /// <summary>Advances game time by seconds (scaled by Time.timeScale) and runs one frame.</summary>
        public static void Step(float seconds)
        {
            float dt = Math.Min(seconds, Time.maximumDeltaTime);
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.realtimeSinceStartup += seconds;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            BeginInputFrame();

            RunStarts();
            // FixedUpdate runs exactly once per frame whenever scaled time moves, whereas Unity
            // runs it zero or more times per frame to keep pace with Time.fixedDeltaTime.
            if (Time.deltaTime > 0f)
            {
                RunMessage("FixedUpdate");
                TriggerContacts.Step();
                Coroutines.Resume(typeof(WaitForFixedUpdate));
            }
            RunMessage("Update");
            Invokes.Run();
            Coroutines.Resume(null);
            RunStarts();
            RunMessage("LateUpdate");
            SendRenderMessages();
            Coroutines.Resume(typeof(WaitForEndOfFrame));
            // Due destruction happens only here, after LateUpdate and the end-of-frame coroutines,
            // whereas Unity destroys objects before rendering, so OnWillRenderObject and
            // WaitForEndOfFrame resumes still see objects destroyed this frame.
            ProcessDestroyQueue();
            ProcessSceneLoads();
            EndInputFrame();
        }

        /// <summary>Runs frames of the given length until the seconds of real time are spent; after each frame calls perFrame.</summary>
        public static void Run(float seconds, float frame = DefaultFrame, Action perFrame = null)
        {
            float target = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < target - 1e-5f && !Application.HasQuit)
            {
                Step(Math.Min(frame, target - Time.realtimeSinceStartup));
                if (perFrame != null) perFrame();
            }
        }

        private static void SendRenderMessages()
        {
            // OnWillRenderObject is sent once per frame to each started behaviour whose object has
            // an enabled Renderer, with no camera involved; Unity sends it once for each camera
            // that renders the object.
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.mStarted && mb.GetComponent<Renderer>() != null && mb.GetComponent<Renderer>().enabled) Send(mb, "OnWillRenderObject");
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the player does when the app goes to the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) Send(mb, "OnApplicationPause", paused);
        }

        internal static void SendQuit()
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) Send(mb, "OnApplicationQuit");
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in ActiveBehaviours()) Send(mb, message, args);
        }
    }

    internal sealed class Coroutines
    {
        private readonly List<Coroutine> mAll = new List<Coroutine>();

        internal void Clear() { mAll.Clear(); }

        internal Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { Owner = owner, Routine = routine, StartedFrame = Time.frameCount };
            string typeName = routine.GetType().Name;
            if (typeName.StartsWith("<") && typeName.Contains(">")) c.MethodName = typeName.Substring(1, typeName.IndexOf('>') - 1);
            mAll.Add(c);
            owner.mCoroutines.Add(c);
            Advance(c);
            return c;
        }

        internal void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in owner.mCoroutines.Where(which).ToList()) Finish(c);
        }

        private void Finish(Coroutine c)
        {
            c.Done = true;
            mAll.Remove(c);
            c.Owner.mCoroutines.Remove(c);
        }

        private void Advance(Coroutine c)
        {
            bool more;
            try { more = c.Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e, c.Owner); more = false; }
            if (!more || c.Done) { Finish(c); return; }
            object y = c.Routine.Current;
            c.Waiting = y;
            c.StartedFrame = Time.frameCount;
            if (y is WaitForSeconds) c.ResumeAt = Time.time + ((WaitForSeconds)y).Seconds;
            else if (y is WaitForSecondsRealtime) c.ResumeAt = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).Seconds;
            else if (y is IEnumerator && !(y is CustomYieldInstruction)) c.Waiting = Start(c.Owner, (IEnumerator)y);
        }

        private bool Ready(Coroutine c, Type phase)
        {
            object w = c.Waiting;
            if (w is WaitForEndOfFrame) return phase == typeof(WaitForEndOfFrame);
            if (w is WaitForFixedUpdate) return phase == typeof(WaitForFixedUpdate);
            if (phase != null) return false;
            if (c.StartedFrame == Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= c.ResumeAt;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= c.ResumeAt;
            if (w is Coroutine) return ((Coroutine)w).Done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            return true;
        }

        internal void Resume(Type phase)
        {
            foreach (Coroutine c in mAll.ToList())
            {
                if (c.Done || !mAll.Contains(c)) continue;
                if (!c.Owner || !c.Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }
    }

    internal sealed class Invokes
    {
        private sealed class Entry { public MonoBehaviour Owner; public string Method; public float At; public float Repeat; }

        private readonly List<Entry> mAll = new List<Entry>();

        internal void Clear() { mAll.Clear(); }

        internal void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            mAll.Add(new Entry { Owner = owner, Method = method, At = Time.time + delay, Repeat = repeat });
        }

        internal void Cancel(MonoBehaviour owner, string method)
        {
            mAll.RemoveAll(e => e.Owner == owner && (method == null || e.Method == method));
        }

        internal bool IsInvoking(MonoBehaviour owner, string method)
        {
            return mAll.Any(e => e.Owner == owner && (method == null || e.Method == method));
        }

        internal void Run()
        {
            foreach (Entry e in mAll.Where(x => x.At <= Time.time).ToList())
            {
                if (!mAll.Contains(e)) continue;
                if (!e.Owner) { mAll.Remove(e); continue; }
                if (e.Repeat > 0f) e.At += e.Repeat; else mAll.Remove(e);
                if (!e.Owner.isActiveAndEnabled && e.Repeat > 0f) continue;
                // A method name the owner lacks is skipped silently, since StandIn.Invoke just
                // returns false, whereas Unity logs an error.
                StandIn.Invoke(e.Owner, e.Method, null);
            }
        }
    }
}
