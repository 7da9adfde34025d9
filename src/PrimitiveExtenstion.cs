/*
 * Helpers on numbers and strings.
 */
using System;
using System.Globalization;

public static class PrimitiveExtenstion {
    /// <summary>Unclamped: t outside 0..1 overshoots.</summary>
    public static float lerp(this float from, float to, float t) {
        return from + (to - from) * t;
    }

    public static float abs(this float v) {
        return Math.Abs(v);
    }

    public static double abs(this double v) {
        return Math.Abs(v);
    }

    public static float clamp(this float v, float min, float max) {
        return v < min ? min : v > max ? max : v;
    }

    /// <summary>Equal within a millionth of the larger magnitude, or within 1e-6 near zero.</summary>
    public static bool isApproximately(this float v, float other) {
        return Math.Abs(v - other) <= 1e-6f * Math.Max(1f, Math.Max(Math.Abs(v), Math.Abs(other)));
    }

    public static string toNumberString(this float v, int decimals) {
        return v.ToString("F" + decimals, CultureInfo.InvariantCulture);
    }

    public static bool IsNullOrEmpty(this string s) {
        return string.IsNullOrEmpty(s);
    }
}
