/*
 * Gesture detector that is given settings, set up from finger metrics, driven through touch start,
 * change and end, and checked by Invariant.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ITouchDetector
{
    void SetSettings(GestureSettings settings);
    GestureResult Setup(List<FingerMetrics> metrics);

    bool Invariant();

    void OnTouchStart();
    void OnTouchChange();
    void OnTouchEnd();
}
