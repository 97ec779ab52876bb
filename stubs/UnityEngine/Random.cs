// Plain stand-in for Unity's UnityEngine.Random: not the engine.
using System;

namespace UnityEngine
{
    public static class Random
    {
        // Seeded differently on each run, as Unity.
        private static System.Random rng = new System.Random(Environment.TickCount);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // Uniform in 0..1, both ends included.
        private static float Value()
        {
            return rng.Next(0, 0x1000001) / (float)0x1000000;
        }

        // max exclusive; min when equal; a value in (max, min] when max < min, as Unity.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return (int)rng.NextInt64(minInclusive, maxExclusive);
            }
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return (int)rng.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
        }

        // Both bounds inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = Value();
            if (t >= 1f)
            {
                return maxInclusive;
            }
            return minInclusive + (maxInclusive - minInclusive) * t;
        }
    }
}
