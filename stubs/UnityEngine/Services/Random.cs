// Stand-in for Unity's Random: a real pseudo-random generator (System.Random) that InitState reseeds.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random gen = new System.Random();

        /// <summary>
        /// A seed gives another sequence than in Unity, which does not use System.Random.
        /// </summary>
        public static void InitState(int seed) { gen = new System.Random(seed); }

        // In [0, 1].
        public static float value { get { return (float)(gen.Next(0, 16777217) / 16777216.0); } }

        // Min inclusive, max inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // Min inclusive, max exclusive; reversed bounds give (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return gen.Next(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive) return minInclusive;
            return gen.Next(maxExclusive + 1, minInclusive + 1);
        }

        // A point spread evenly inside the circle of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double ang = gen.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(gen.NextDouble());
                return new Vector2((float)(r * Math.Cos(ang)), (float)(r * Math.Sin(ang)));
            }
        }
    }
}
