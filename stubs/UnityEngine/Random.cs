// Stand-in for Unity's UnityEngine.Random: the static API over one System.Random, reseeded by InitState.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = (float)(generator.Next() / (double)(int.MaxValue - 1));
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // min included, max excluded; equal bounds give min; reversed bounds give a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)generator.NextInt64(minInclusive, maxExclusive);
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - generator.NextInt64((long)minInclusive - maxExclusive));
            }
            return minInclusive;
        }
    }
}
