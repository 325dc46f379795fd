// Stand-in of the Unity engine: UnityEngine.Time. StandIn.Step advances it; nothing in the game does.
namespace UnityEngine
{
    public static class Time
    {
        private static float sTimeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
        /// <summary>
        /// fixedTime gives time and smoothDeltaTime gives deltaTime unchanged in this stub, whereas
        /// in Unity fixedTime follows the last fixed step and smoothDeltaTime is smoothed over
        /// frames.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; internal set; }
        internal static float LevelLoadTime;

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = LevelLoadTime = 0f;
            frameCount = 0;
            sTimeScale = 1f;
        }
    }
}
