/*
 * Sets the height of a field's drawing in the inspector, such as a curve's.
 */
using UnityEngine;

public class HeightAttribute : PropertyAttribute {
    public readonly float height;

    public HeightAttribute(float height) {
        this.height = height;
    }
}
