/*
 * Names the unit of a field's value beside it in the inspector.
 */
using UnityEngine;

public class UnitAttribute : PropertyAttribute {
    public readonly string unit;

    public UnitAttribute(string unit) {
        this.unit = unit;
    }
}
