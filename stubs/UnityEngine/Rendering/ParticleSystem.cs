// Stand-in of the Unity engine: UnityEngine.ParticleSystem. Nothing is drawn or moved, but the
// particles are counted for real: while playing, the system gives birth at its emission rate, Emit
// adds particles at once, and each lives startLifetime seconds of game time. Like Unity's default
// system it plays from the start (play on awake), loops, and emits 10 particles a second.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private enum PlayState { Playing, Paused, Stopped }

        private PlayState mState = PlayState.Playing;
        private float mRate = 10f;
        private bool mEmissionEnabled = true;
        private readonly List<float> mAges = new List<float>();
        private float mBirthDebt;
        private float mLastTime = Time.time;

        public float startLifetime { get; set; } = 5f;

        public float startSpeed { get; set; } = 5f;

        public bool isPlaying { get { Advance(); return mState == PlayState.Playing; } }

        /// <summary>Stopped and without living particles.</summary>
        public bool isStopped { get { Advance(); return mState == PlayState.Stopped && mAges.Count == 0; } }

        public int particleCount { get { Advance(); return mAges.Count; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play()
        {
            Advance();
            mState = PlayState.Playing;
        }

        /// <summary>Stops giving birth; the living particles die out over their lifetime.</summary>
        public void Stop()
        {
            Advance();
            mState = PlayState.Stopped;
        }

        public void Clear()
        {
            Advance();
            mAges.Clear();
        }

        public void Emit(int count)
        {
            Advance();
            for (int i = 0; i < count; i++) mAges.Add(0f);
        }

        /// <summary>Restarts the system, runs it for t seconds at once and leaves it paused, as Unity does.</summary>
        public void Simulate(float t)
        {
            mAges.Clear();
            mBirthDebt = 0f;
            mLastTime = Time.time;
            mState = PlayState.Playing;
            Run(t);
            mState = PlayState.Paused;
        }

        /// <summary>Brings the particles up to the current game time.</summary>
        private void Advance()
        {
            float now = Time.time;
            float dt = now - mLastTime;
            mLastTime = now;
            if (dt > 0f && mState != PlayState.Paused) Run(dt);
        }

        private void Run(float dt)
        {
            for (int i = 0; i < mAges.Count; i++) mAges[i] += dt;
            mAges.RemoveAll(age => age >= startLifetime);
            if (mState != PlayState.Playing || !mEmissionEnabled) return;
            mBirthDebt += mRate * dt;
            while (mBirthDebt >= 1f)
            {
                mBirthDebt -= 1f;
                float age = mBirthDebt / mRate;  // born part way through the step
                if (age < startLifetime) mAges.Add(age);
            }
        }

        /// <summary>A view of the system's emission settings: changes go to the system, as in Unity.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem mSystem;

            internal EmissionModule(ParticleSystem system) { mSystem = system; }

            public bool enabled
            {
                get { return mSystem.mEmissionEnabled; }
                set { mSystem.Advance(); mSystem.mEmissionEnabled = value; }
            }

            /// <summary>Births per second.</summary>
            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(mSystem.mRate); }
                set { mSystem.Advance(); mSystem.mRate = value.constantMax; }
            }

            public MinMaxCurve rate
            {
                get { return rateOverTime; }
                set { rateOverTime = value; }
            }
        }

        /// <summary>A value given as a constant (the only form used here).</summary>
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { constantMax = constant; }

            public float constantMax { get; set; }

            public float constant { get { return constantMax; } set { constantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
