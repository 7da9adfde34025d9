/*
 * An empty field type that holds an inspector drawing, such as a row of [Buttons], and no data.
 */
using System;

[Serializable]
public struct Nothing {
}
