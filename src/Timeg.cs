/*
 * Time helpers. safeDelta turns a speed into the share of a remaining distance to cover this
 * frame, 1 − e^(−speed · Time.deltaTime): in 0..1 and the same over a second at any frame rate.
 * It serves both Timeg.safeDelta(3f) and 3f.safeDelta().
 */
using UnityEngine;

public static class Timeg {
    public static float safeDelta(this float speed) {
        return 1f - (float)System.Math.Exp(-speed * Time.deltaTime);
    }
}
