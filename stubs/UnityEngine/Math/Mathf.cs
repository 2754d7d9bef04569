// Stand-in for Unity's Mathf: float maths as Unity documents it (clamped and unclamped interpolation,
// MoveTowards, angle differences, rounding to int) and a real 2D Perlin gradient noise in about 0..1.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        /// <summary>
        /// Internal here, so only code in the same assembly can read it, while Unity's
        /// Mathf.Rad2Deg is public.
        /// </summary>
        internal const float Rad2Deg = 180f / PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static float Abs(float f) => Math.Abs(f);

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        // 1 for zero and positive numbers, -1 for negative ones.
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static int FloorToInt(float f) => (int)Math.Floor(f);

        // Halves go to the even integer, as Unity's does.
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
                value = min;
            else if (value > max)
                value = max;
            return value;
        }

        /// <summary>
        /// Internal in this stub, while Unity's Mathf.Clamp01 is public; the clamping itself
        /// matches Unity's.
        /// </summary>
        internal static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;

        // Where value lies between a and b, clamped to 0..1; 0 when a == b.
        public static float InverseLerp(float a, float b, float value)
        {
            if (a != b)
                return Clamp01((value - a) / (b - a));
            return 0f;
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
                return target;
            return current + Sign(target - current) * maxDelta;
        }

        // Like MoveTowards, in degrees, going the short way round.
        public static float MoveTowardsAngle(float current, float target, float maxDelta)
        {
            float delta = DeltaAngle(current, target);
            if (-maxDelta < delta && delta < maxDelta)
                return target;
            return MoveTowards(current, current + delta, maxDelta);
        }

        // Shortest difference from current to target, in degrees, in -180..180.
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
                delta -= 360f;
            return delta;
        }

        /// <summary>
        /// Internal here, unlike Unity's public Mathf.Repeat; the wrapping is the same, e.g.
        /// Repeat(-30, 360) is -30 - (-1 * 360) = 330.
        /// </summary>
        internal static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }

        /// <summary>
        /// Internal here, unlike Unity's public Mathf.PingPong; e.g. PingPong(3, 2): Repeat(3, 4)
        /// gives 3, then 2 - |3 - 2| = 1.
        /// </summary>
        internal static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Math.Abs(t - length);
        }

        // Smallest power of two not below value.
        public static int NextPowerOfTwo(int value)
        {
            value -= 1;
            value |= value >> 1;
            value |= value >> 2;
            value |= value >> 4;
            value |= value >> 8;
            value |= value >> 16;
            return value + 1;
        }

        // Perlin gradient noise over the plane, about 0..1 (0.5 on the integer grid).
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x);
            int yi = (int)Math.Floor(y);
            float xf = x - xi;
            float yf = y - yi;
            float u = Suavizar(xf);
            float v = Suavizar(yf);
            int x0 = xi & 255, y0 = yi & 255;
            int x1 = (x0 + 1) & 255, y1 = (y0 + 1) & 255;
            float n00 = Gradiente(Permutacion[Permutacion[x0] ^ y0], xf, yf);
            float n10 = Gradiente(Permutacion[Permutacion[x1] ^ y0], xf - 1f, yf);
            float n01 = Gradiente(Permutacion[Permutacion[x0] ^ y1], xf, yf - 1f);
            float n11 = Gradiente(Permutacion[Permutacion[x1] ^ y1], xf - 1f, yf - 1f);
            float nx0 = LerpUnclamped(n00, n10, u);
            float nx1 = LerpUnclamped(n01, n11, u);
            return (LerpUnclamped(nx0, nx1, v) + 1f) * 0.5f;
        }

        static float Suavizar(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        // One of eight directions, dotted with the offset from the grid corner.
        static float Gradiente(int hash, float dx, float dy)
        {
            switch (hash & 7)
            {
                case 0: return dx + dy;
                case 1: return -dx + dy;
                case 2: return dx - dy;
                case 3: return -dx - dy;
                case 4: return dx;
                case 5: return -dx;
                case 6: return dy;
                default: return -dy;
            }
        }

        // A fixed shuffle of 0..255 (the same every run, as Unity's noise is).
        static readonly int[] Permutacion = CrearPermutacion();

        static int[] CrearPermutacion()
        {
            var p = new int[256];
            for (int i = 0; i < 256; i++)
                p[i] = i;
            uint estado = 0x9E3779B9u;
            for (int i = 255; i > 0; i--)
            {
                estado = estado * 1664525u + 1013904223u;
                int j = (int)((estado >> 8) % (uint)(i + 1));
                int t = p[i];
                p[i] = p[j];
                p[j] = t;
            }
            return p;
        }
    }
}
