// Stand-in of the Unity engine: UnityEngine.MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates MonoBehaviour by handing coroutines to StandIn.Coroutines and Invoke calls to
    /// StandIn.Invokes, while the m-flags record which of Awake, OnEnable and Start the player loop
    /// has already sent; the yield classes only carry the values Coroutines reads.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;
        internal bool mEnabledSent;
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; }

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy || mDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return StandIn.Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = StandIn.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
        }

        public void StopCoroutine(IEnumerator routine) { StandIn.Coroutines.Stop(this, c => c.Routine == routine); }

        public void StopCoroutine(Coroutine routine) { StandIn.Coroutines.Stop(this, c => c == routine); }

        /// <summary>
        /// MethodName is taken from the routine's type name, so this also stops coroutines started
        /// from an IEnumerator, whereas Unity stops only those started by the string overload.
        /// </summary>
        public void StopCoroutine(string methodName) { StandIn.Coroutines.Stop(this, c => c.MethodName == methodName); }

        public void StopAllCoroutines() { StandIn.Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { StandIn.Invokes.Add(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { StandIn.Invokes.Add(this, methodName, time, repeatRate); }

        public void CancelInvoke() { StandIn.Invokes.Cancel(this, null); }

        public void CancelInvoke(string methodName) { StandIn.Invokes.Cancel(this, methodName); }

        public bool IsInvoking() { return StandIn.Invokes.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return StandIn.Invokes.IsInvoking(this, methodName); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal object Waiting;
        internal float ResumeAt;
        internal int StartedFrame;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float time) { Seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;
        public WaitWhile(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return mPredicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action OnActivate;
        internal int ReadyFrame;
        private bool mDone;

        public bool isDone { get { return mDone; } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (mDone) return;
            if (OnActivate != null) OnActivate();
            progress = 1f;
            mDone = true;
            if (completed != null) completed(this);
        }
    }
}
