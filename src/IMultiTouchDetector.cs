/*
 * Multi-touch detection: start takes touch positions and returns a GestureResult, then change and
 * end follow.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IMultiTouchDetector
{
    GestureResult OnTouchStart(List<Vector2> position);
    void OnTouchChange(List<Vector2> position);
    void OnTouchEnd();
}
