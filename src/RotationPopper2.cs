/*
 * Rotates this object's local Euler angles through coroutine tweens. Pop eases from fwStart to
 * fwEnd and Unpop from rvStart to rvEnd, each after a wait staggered by sibling index, and a new
 * call cancels the running one. Awake and OnEnable can start Pop, and the copy, load and mirror
 * buttons fill or preview the stored angles in the inspector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotationPopper2 : MonoBehaviour {

    [Header("Forward Settings")]
    public AnimationCurve fwCurve;
    public float fwDelay;
    public float fwChildDelay;
    public Vector3 fwStart;
    public Vector3 fwEnd;
    public float fwDuration;

    /// <summary>
    /// skipFirst swallows one trigger. Awake clears it only when onAwake is set; otherwise the
    /// first OnEnable clears it, even if onEnable is false. Since Awake runs before the first
    /// OnEnable, setting all three skips the Awake pop but still pops on enable.
    /// </summary>
    public bool onAwake = false;
    public bool onEnable = false;
    public bool skipFirst = false;

    [Buttons("Copy to Start", "FWCopy2Start", "Copy to End", "FWCopy2End")]
    public Nothing fwButtonsCopy;
    [Buttons("Load Start", "FWLoadStart", "Load End", "FWLoadEnd")]
    public Nothing fwButtonsLoad;
    [Buttons("Mirror from Reverse", "MirrorFromReverse")]
    public Nothing fwButtonsMirror;

    [Header("Reverse Settings")]
    public AnimationCurve rvCurve;
    public float rvDelay;
    public float rvChildDelay;
    public Vector3 rvStart;
    public Vector3 rvEnd;
    public float rvDuration;

    [Buttons("Copy to Start", "RVCopy2Start", "Copy to End", "RVCopy2End")]
    public Nothing rvButtonsCopy;
    [Buttons("Load Start", "RVLoadStart", "Load End", "RVLoadEnd")]
    public Nothing rvButtonsLoad;
    [Buttons("Mirror from Forward", "MirrorFromForward")]
    public Nothing rvButtonsMirror;

    [Header("State")]
    [ReadOnly]
    public float time;

    public void FWCopy2Start()
    {
        fwStart = transform.localEulerAngles;
    }

    public void FWCopy2End()
    {
        fwEnd = transform.localEulerAngles;
    }

    public void RVCopy2Start()
    {
        rvStart = transform.localEulerAngles;
    }

    public void RVCopy2End()
    {
        rvEnd = transform.localEulerAngles;
    }

    public void FWLoadStart()
    {
        transform.localEulerAngles = fwStart;
    }

    public void FWLoadEnd()
    {
        transform.localEulerAngles = fwEnd;
    }

    public void RVLoadStart()
    {
        transform.localEulerAngles = rvStart;
    }

    public void RVLoadEnd()
    {
        transform.localEulerAngles = rvEnd;
    }

    public void MirrorFromReverse()
    {
        fwEnd = rvStart;
        fwStart = rvEnd;
    }

    public void MirrorFromForward()
    {
        rvEnd = fwStart;
        rvStart = fwEnd;
    }

    /// <summary>
    /// Resets to fwStart so the next enable begins from the forward start pose.
    /// </summary>
    void OnDisable()
    {
        transform.localEulerAngles = fwStart;
    }

    void Awake()
    {
        if (onAwake && skipFirst)
        {
            skipFirst = false;
            return;
        }

        if (onAwake) Pop();
    }

    void OnEnable()
    {
        if (skipFirst)
        {
            skipFirst = false;
            return;
        }

        if (onEnable) Pop();
    }

    public void Pop()
    {
        // Stopping first keeps a pop and an unpop from both writing the angles.
        StopAllCoroutines();
        StartCoroutine(popSequence());
    }

    public void Unpop()
    {
        StopAllCoroutines();
        StartCoroutine(unpopSequence());
    }

    IEnumerator popSequence()
    {
        var result = fwStart;

        transform.localEulerAngles = fwStart;

        // Staggers siblings. With fwDelay 0.1, fwChildDelay 0.05 and sibling index 3, the wait is
        // 0.25 seconds.
        float delay = fwDelay + transform.GetSiblingIndex() * fwChildDelay;
        yield return new WaitForSeconds(delay);

        time = 0f;

        // The test comes before the increment, so the final pass can evaluate the curve at a
        // percent just past 1.
        while (time <= fwDuration)
        {
            time += Time.deltaTime;
            float percent = time / fwDuration;

            result = VectorExtension.lerp(fwStart, fwEnd, fwCurve.Evaluate(percent));
            transform.localEulerAngles = result;

            yield return null;
        }
    }

    IEnumerator unpopSequence()
    {
        float delay = rvDelay + transform.GetSiblingIndex() * rvChildDelay;
        yield return new WaitForSeconds(delay);

        // Counts down from rvDuration so that percent rises from 0 to 1. For example, rvDuration
        // 0.5 and time 0.2 give 0.6. Unlike popSequence, the start pose is not applied before the
        // delay.
        time = rvDuration;

        while (time >= 0f)
        {
            time -= Time.deltaTime;
            float percent = (rvDuration - time) / rvDuration;

            Vector3 result = VectorExtension.lerp(rvStart, rvEnd, rvCurve.Evaluate(percent));
            transform.localEulerAngles = result;

            yield return null;
        }
    }
}
