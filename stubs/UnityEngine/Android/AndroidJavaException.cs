// Stand-in of the Unity engine: UnityEngine.AndroidJavaException, thrown when a call into the Java
// side fails (a class or method that does not exist there, or an exception the Java code throws).
using System;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        private readonly string mJavaStackTrace;

        public AndroidJavaException(string message, string javaStackTrace) : base(message)
        {
            mJavaStackTrace = javaStackTrace;
        }

        internal AndroidJavaException(string message, Exception inner) : base(message, inner)
        {
            mJavaStackTrace = inner.StackTrace;
        }

        public override string StackTrace
        {
            get { return mJavaStackTrace + base.StackTrace; }
        }
    }
}
