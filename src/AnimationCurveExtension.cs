/*
 * Rewrites an AnimationCurve in place as one of several preset easing shapes running from (0, 0)
 * to (1, 1). Each method empties the curve and adds keys built from time, value, in-tangent and
 * out-tangent. Keys built from only two arguments have zero slope. Ease-out presets mirror the
 * ease-in ones: a key at (t, v) becomes (1 − t, 1 − v) with the same tangents, and the steep slope
 * moves from the end to the start.
 */
using UnityEngine;

public static class AnimationCurveExtension {

    public static void setEaseIn(this AnimationCurve v) {
        // Keys are removed until none are left, because AddKey would otherwise mix the preset with
        // whatever the curve already held.
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f);
        // A flat start and an end slope of 2.5 give the Hermite cubic 0.5t³ + 0.5t² between the
        // keys, which stays within 0..1 and gives 0.1875 at t = 0.5.
        Keyframe key1 = new Keyframe(1f, 1f, 2.5f, 2.5f);

        v.AddKey(key0);
        v.AddKey(key1);
    }

    public static void setEaseInModerate(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f);
        Keyframe key1 = new Keyframe(.6f, .12f, .62f, .62f);
        Keyframe key2 = new Keyframe(1f, 1f, 4f, 4f);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
    }

    public static void setEaseInStrong(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f);
        Keyframe key1 = new Keyframe(.7f, .04f, .17f, .17f);
        Keyframe key2 = new Keyframe(1f, 1f, 9f, 9f);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
    }

    public static void setEaseInBouncy(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f);
        // Same as setEaseIn but with an end slope of 4, so the cubic becomes 2t³ − t², which dips
        // below zero to about −0.037 at t = 1/3 before rising.
        Keyframe key1 = new Keyframe(1f, 1f, 4f, 4f);

        v.AddKey(key0);
        v.AddKey(key1);
    }

    public static void setEaseInStrongBouncy(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f);
        // An explicit key just below zero with a negative slope makes the pull-back dip larger and
        // later, before the slope of 6.5 into the end.
        Keyframe key1 = new Keyframe(.58f, -.025f, -.1f, -.1f);
        Keyframe key2 = new Keyframe(1f, 1f, 6.5f, 6.5f);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
    }

    public static void setEaseOut(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f, 2.5f, 2.5f);
        Keyframe key1 = new Keyframe(1f, 1f);

        v.AddKey(key0);
        v.AddKey(key1);
    }

    public static void setEaseOutModerate(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f, 4f, 4f);
        Keyframe key1 = new Keyframe(.40f, .88f, .62f, .62f);
        Keyframe key2 = new Keyframe(1f, 1f);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
    }

    public static void setEaseOutStrong(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f, 9f, 9f);
        Keyframe key1 = new Keyframe(.3f, .96f, .17f, .17f);
        Keyframe key2 = new Keyframe(1f, 1f);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
    }


    public static void setEaseOutBouncy(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f, 4f, 4f);
        Keyframe key1 = new Keyframe(1f, 1f);

        v.AddKey(key0);
        v.AddKey(key1);
    }

    public static void setEaseOutStrongBouncy(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f, 6.5f, 6.5f);
        // Overshoots to 1.025 at t = 0.42 and then settles back to 1, mirroring the dip in
        // setEaseInStrongBouncy.
        Keyframe key1 = new Keyframe(.42f, 1.025f, -.1f, -.1f);
        Keyframe key2 = new Keyframe(1f, 1f);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
    }

    public static void setEaseInOut(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        // With all tangents flat the curve is the smoothstep 3t² − 2t³, for example 0.15625 at t =
        // 0.25 and 0.5 at t = 0.5.
        Keyframe key0 = new Keyframe(0, 0);
        Keyframe key1 = new Keyframe(1, 1);

        v.AddKey(key0);
        v.AddKey(key1);
    }

    public static void setEaseInOutStrong(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0, 0);
        // Two shallow keys near the ends hold the start and finish almost still, pushing nearly
        // all of the change into the middle 30 percent; the Moderate version spreads it over the
        // middle half.
        Keyframe key1 = new Keyframe(.35f, .02f, .15f, .15f);
        Keyframe key2 = new Keyframe(.65f, .98f, .15f, .15f);
        Keyframe key3 = new Keyframe(1, 1);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
        v.AddKey(key3);
    }

    public static void setEaseInOutModerate(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0, 0);
        Keyframe key1 = new Keyframe(.25f, .015f, .15f, .15f);
        Keyframe key2 = new Keyframe(.75f, .985f, .15f, .15f);
        Keyframe key3 = new Keyframe(1, 1);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
        v.AddKey(key3);
    }

    public static void setEaseInOutBouncy(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0, 0);
        // Flat keys just outside the 0..1 range make the curve dip to −0.05 before rising and
        // overshoot to 1.05 before settling.
        Keyframe key1 = new Keyframe(.2f, -.05f);
        Keyframe key2 = new Keyframe(.8f, 1.05f);
        Keyframe key3 = new Keyframe(1, 1);

        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
        v.AddKey(key3);
    }

    public static void setEaseInOutStrongBouncy(this AnimationCurve v) {
        while (v.keys.Length > 0) {
            v.RemoveKey(0);
        }
        Keyframe key0 = new Keyframe(0f, 0f);
        Keyframe key1 = new Keyframe(.35f, -.02f, -.14f, -.14f);
        Keyframe key2 = new Keyframe(.65f, 1.02f, -.14f, -.14f);
        Keyframe key3 = new Keyframe(1f, 1f);
        v.AddKey(key0);
        v.AddKey(key1);
        v.AddKey(key2);
        v.AddKey(key3);
    }
}
