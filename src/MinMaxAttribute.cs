/*
 * Draws a MinMaxF as a range slider between minLimit and maxLimit in the inspector.
 */
using UnityEngine;

public class MinMaxAttribute : PropertyAttribute {
    public readonly float minLimit;
    public readonly float maxLimit;
    public readonly float precision;

    public MinMaxAttribute(float minLimit, float maxLimit, float precision) {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
        this.precision = precision;
    }
}
