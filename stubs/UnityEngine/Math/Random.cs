// Stand-in for UnityEngine.Random (static random numbers, backed by System.Random).
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Seeded sequences here differ from Unity's own generator for the same seed.
        /// </summary>
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return rng.Next(minInclusive, maxExclusive);
        }
    }
}
