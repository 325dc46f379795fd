// Stand-in of the Unity engine: UnityEngine.MissingComponentException and MissingReferenceException
// (the exceptions the engine throws for a missing component or a destroyed object; the scripts throw
// them too).
using System;

namespace UnityEngine
{
    public class MissingComponentException : SystemException
    {
        public MissingComponentException(string message) : base(message) { }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
