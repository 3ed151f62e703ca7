// Stand-in for Unity's UnityEngine.Mathf and UnityEngine.Random (System.Random underneath).
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;
        public const float Infinity = float.PositiveInfinity;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static int Min(int a, int b) => a < b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Floor(float f) => MathF.Floor(f);
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Log(float f, float p) => MathF.Log(f, p);
        public static float Tan(float f) => MathF.Tan(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        /// <summary>
        /// Unlike Unity's Random, which keeps its own seedable state, this stub draws from an
        /// unseeded System.Random, so sequences differ from Unity's.
        /// </summary>
        static System.Random rng = new System.Random();

        // float range includes max, int range excludes it
        public static float Range(float min, float max) => min + (max - min) * (rng.Next(16777217) / 16777216f);
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min > max ? min - rng.Next(min - max) : min;
    }

    // Number formatting as old Unity's Mono printed floats: 7 significant digits, no "-0".
    internal static class Fmt
    {
        internal static string Num(float v, string format)
        {
            if (float.IsFinite(v) && Math.Abs(v) < 1e27f && !string.IsNullOrEmpty(format) && (format[0] == 'F' || format[0] == 'f'))
                return ((decimal)v).ToString(format, CultureInfo.InvariantCulture);
            return v.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
