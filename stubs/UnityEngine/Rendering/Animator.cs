// Stand-in of the Unity engine: UnityEngine.Animator and AnimatorStateInfo. It animates nothing: it
// keeps the parameters it is given and the state each layer was last told to play. No clips exist
// here, so every state lasts one second.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        internal const float StateLength = 1f;

        private readonly Dictionary<int, string> mStates = new Dictionary<int, string>();
        private readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> mIntegers = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;

        /// <summary>Switches the layer to the named state; an empty name restarts the current one. Layer -1 is the first layer.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer < 0) layer = 0;
            if (string.IsNullOrEmpty(stateName)) return;
            mStates[layer] = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTimeOffset);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string state;
            mStates.TryGetValue(layerIndex, out state);
            return new AnimatorStateInfo(state ?? "", StateLength);
        }

        /// <summary>A trigger stays set, since no transition here ever consumes it.</summary>
        public void SetTrigger(string name) { mBools[name] = true; }

        public void SetBool(string name, bool value) { mBools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return mBools.TryGetValue(name, out value) && value;
        }

        public void SetFloat(string name, float value) { mFloats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return mFloats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value) { mIntegers[name] = value; }

        public int GetInteger(string name)
        {
            int value;
            return mIntegers.TryGetValue(name, out value) ? value : 0;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string mName;

        internal AnimatorStateInfo(string name, float length)
        {
            mName = name;
            this.length = length;
        }

        /// <summary>The state's duration in seconds.</summary>
        public float length { get; }

        public bool IsName(string name) { return name == mName; }
    }
}
