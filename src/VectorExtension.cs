/*
 * Vector and colour helpers: an unclamped lerp, copies with one component set, and the
 * component-wise product.
 */
using UnityEngine;

public static class VectorExtension {
    public static Vector3 lerp(this Vector3 from, Vector3 to, float t) {
        return from + (to - from) * t;
    }

    public static Vector3 setz(this Vector3 v, float z) {
        v.z = z;
        return v;
    }

    public static Vector2 sety(this Vector2 v, float y) {
        v.y = y;
        return v;
    }

    public static Color seta(this Color c, float a) {
        c.a = a;
        return c;
    }

    public static Vector3 times(this Vector3 a, Vector3 b) {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
}
