/*
 * Shakes its own transform: a fading oscillation along a direction, added to its local position
 * and taken off again, so whatever else moves the transform keeps its say. ShakeAll and
 * ShakeAllRandom shake every enabled Shaker.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shaker : MonoBehaviour {
    static List<Shaker> shakers = new List<Shaker>();

    public float amplitude = 0.1f;
    [Unit("Hz")]
    public float frequency = 8f;
    [Unit("Seconds")]
    public float duration = 0.4f;

    Vector3 direction;
    Vector3 offset;
    float time;
    bool shaking;

    public static void ShakeAll(Vector3 direction, float strength = 1f) {
        foreach (var shaker in shakers)
            shaker.Shake(direction, strength);
    }

    public static void ShakeAllRandom(float strength = 1f) {
        foreach (var shaker in shakers)
            shaker.Shake(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f).normalized, strength);
    }

    public void Shake(Vector3 direction, float strength = 1f) {
        this.direction = direction * (strength * amplitude);
        time = 0f;
        shaking = true;
    }

    void OnEnable() {
        shakers.Add(this);
    }

    void OnDisable() {
        shakers.Remove(this);
        transform.localPosition -= offset;
        offset = Vector3.zero;
        shaking = false;
    }

    void Update() {
        if (!shaking) return;

        time += Time.deltaTime;
        float percent = Mathf.Clamp01(time / duration);
        var next = direction * ((float)System.Math.Sin(time * frequency * 2.0 * System.Math.PI) * (1f - percent));
        transform.localPosition += next - offset;
        offset = next;

        if (percent == 1f) shaking = false;
    }
}
