// Stand-in of the Unity engine: random numbers, repeatable through InitState (no engine runs here).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        public static float Range(float minInclusive, float maxExclusive)
        {
            return minInclusive + (maxExclusive - minInclusive) * (float)s_Random.NextDouble();
        }

        // The maximum is excluded; when max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive >= minInclusive)
            {
                return maxExclusive == minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
            }
            return minInclusive - s_Random.Next(0, minInclusive - maxExclusive);
        }
    }
}
