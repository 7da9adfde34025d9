/*
 * Holds one gesture's state, starting in DETECTING: its type, the fingers' metrics and numeric
 * outputs, with helpers reading positions, distance and time from the metrics.
 */
using System.Collections.Generic;
using UnityEngine;


public class GestureResult : InteractionResult{

    public List<FingerMetrics> metrics;
    public GestureType type;

    public float magnitude;
    public float rotation;
    public float scaling;

    public Vector2 vector1;
    public Vector2 vector2;

    public GestureResult(GestureType type, FingerMetrics metrics) : base(State.DETECTING){
        this.type = type;
        this.metrics = new List<FingerMetrics>();
        this.metrics.Add(metrics);
    }

    public GestureResult(GestureType type, List<FingerMetrics> metrics) : base(State.DETECTING)
    {
        this.type = type;
        // Keeps the caller's list itself, not a copy.
        this.metrics = metrics;
    }

    public Vector2 GetLastPosition(int index = 0){
        return metrics[index].history.last();
    }

    public Vector2 GetFirstPosition(int index = 0){
        return metrics[index].history[0];
    }

    public float GetDistanceTraveled(){
        float f = 0;
        foreach(FingerMetrics metric in metrics){
            // Sums every finger: 0.2 and 0.3 give 0.5.
            f += metric.distanceTraveled;

        }
        return f;
    }

    public float GetDuration(){
        float d1 = 0;
        float d2 = 0;
        foreach (FingerMetrics metric in metrics)
        {
            // Runs from the latest start to the latest end: starts 1.0 and 1.5 with ends 2.0 and
            // 3.0 give 3.0 - 1.5 = 1.5.
            d1 = Mathf.Max(d1, metric.startTime);
            d2 = Mathf.Max(d2, metric.endTime);
        }
        return d2 - d1;
    }
}
