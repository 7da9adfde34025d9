/*
 * Math helpers.
 */
using UnityEngine;

public static class Mathg {
    /// <summary>
    /// Unclamped: t outside 0..1 overshoots, as the bouncy curves need. Takes the shorter way
    /// round and normalises the result.
    /// </summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
        float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
        float x = a.x + (sign * b.x - a.x) * t;
        float y = a.y + (sign * b.y - a.y) * t;
        float z = a.z + (sign * b.z - a.z) * t;
        float w = a.w + (sign * b.w - a.w) * t;
        float length = (float)System.Math.Sqrt(x * x + y * y + z * z + w * w);
        return new Quaternion(x / length, y / length, z / length, w / length);
    }
}
