/*
 * Shorthand for the Vector3 constants.
 */
using UnityEngine;

public static class V3 {
    /// <summary>
    /// Readonly, so these can be read but never reassigned; each is built once when the class
    /// initialises.
    /// </summary>
    public static readonly Vector3 up = new Vector3(0f, 1f, 0f);
    public static readonly Vector3 down = new Vector3(0f, -1f, 0f);
    public static readonly Vector3 forward = new Vector3(0f, 0f, 1f);
    public static readonly Vector3 one = new Vector3(1f, 1f, 1f);
}
