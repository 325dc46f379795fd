// Stand-in of the Unity engine: UnityEngine.Random (math computed for real).
namespace UnityEngine
{
    public static class Random
    {
        // Seeded differently on each start, as in Unity; StandIn.Reset seeds it the same way each
        // time, so that a test's run repeats.
        private static System.Random Source = new System.Random();
        private static readonly object Gate = new object();

        internal static void Seed(int seed)
        {
            lock (Gate)
                Source = new System.Random(seed);
        }

        // A number between 0 and 1, both inclusive.
        public static float value
        {
            get
            {
                lock (Gate)
                    return (float)(Source.Next(0, 16777217) / 16777216.0);
            }
        }

        // Both ends inclusive; min and max may come in either order.
        public static float Range(float min, float max)
        {
            float t = value;
            return min + (max - min) * t;
        }

        // min inclusive, max exclusive; min when they are equal. With max below min the
        // result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            long span = (long)max - min;
            long offset;
            lock (Gate)
                offset = Source.NextInt64(System.Math.Abs(span));
            return (int)(span > 0 ? min + offset : min - offset);
        }
    }
}
