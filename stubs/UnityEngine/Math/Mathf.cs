// Stand-in for Unity's UnityEngine.Mathf and UnityEngine.Random (the engine is not available here).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        /// <summary>
        /// Fixed to float.Epsilon, the smallest denormal float, in this stub; Unity uses the
        /// smallest normal float instead on platforms that flush denormals to zero.
        /// </summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        // 0..1, both ends included
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        // min..max, both ends included
        public static float Range(float min, float max) => min + (max - min) * value;

        // min..max-1 (min when max <= min)
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    }
}
