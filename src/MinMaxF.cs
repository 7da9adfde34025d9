/*
 * A float range. ClampedPercentage tells where a value lies in min..max, clamped to 0..1.
 */
using System;
using UnityEngine;

[Serializable]
public struct MinMaxF
{
    public float min;
    public float max;

    public MinMaxF(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float ClampedPercentage(float percentage)
    {
        return Mathf.InverseLerp(min, max, percentage);
    }
}
