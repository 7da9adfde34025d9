/*
 * Pops local scale with coroutine tweens of one scalar. Pop runs fwStart to fwEnd and Unpop runs
 * rvStart to rvEnd, each after a wait staggered by sibling index, and a new call cancels the
 * running one. The effect vectors choose which axes follow the tween and which stay fixed. Awake
 * and OnEnable can start Pop, and skipFirst swallows the first trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScalePopper2 : MonoBehaviour {
    public AnimationCurve fwScaleCurve;
    public float fwDelay;
    public float fwChildDelay;
    public float fwStart;
    public float fwEnd;
    public float fwDuration;

    public bool onAwake = false;
    public bool onEnable = false;
    public bool skipFirst = false;

    public AnimationCurve rvScaleCurve;
    public float rvDelay;
    public float rvChildDelay;
    public float rvStart;
    public float rvEnd;
    public float rvDuration;
    /// <summary>
    /// When set, the object deactivates after the reverse sequence, and OnDisable then resets scale
    /// to fwStart.
    /// </summary>
    public bool rvDisableOnEnd = false;

    [Header("State")]
    [ReadOnly]
    public float time;

    [Header("Forward Settings")]
    public bool enableForward = true;
    public Vector3 fwEffect = Vector3.one;

    [Header("Reverse Settings")]
    public bool enableReverse = true;
    public Vector3 rvEffect = Vector3.one;

    void OnDisable()
    {
        // Applies a uniform fwStart on every axis, regardless of fwEffect.
        transform.localScale = Vector3.one * fwStart;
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
        // A gated call returns before StopAllCoroutines, so a sequence already running continues.
        if (!enableForward) return;
        StopAllCoroutines();
        StartCoroutine(popSequence());
    }

    public void Unpop()
    {
        if (!enableReverse) return;
        StopAllCoroutines();
        StartCoroutine(unpopSequence());
    }

    IEnumerator popSequence()
    {
        var result = Vector3.one * fwStart;

        // The first term keeps fwEnd on axes whose fwEffect is 0 and adds nothing where it is 1;
        // the tweened value enters through times. The pose is set before the delay, so staggered
        // children wait at their start scale.
        transform.localScale = fwEnd * (Vector3.one - fwEffect) + result.times(fwEffect);

        float delay = fwDelay + transform.GetSiblingIndex() * fwChildDelay;
        yield return new WaitForSeconds(delay);

        time = 0f;

        while (time <= fwDuration)
        {
            time += Time.deltaTime;
            float percent = time / fwDuration;

            result = Vector3.one * PrimitiveExtenstion.lerp(fwStart, fwEnd, fwScaleCurve.Evaluate(percent));
            transform.localScale = fwEnd * (Vector3.one - fwEffect) + result.times(fwEffect);

            yield return null;
        }
    }

    IEnumerator unpopSequence()
    {
        float delay = rvDelay + transform.GetSiblingIndex() * rvChildDelay;
        yield return new WaitForSeconds(delay);

        time = rvDuration;

        while (time >= 0f)
        {
            time -= Time.deltaTime;
            float percent = (rvDuration - time) / rvDuration;

            var result = Vector3.one * PrimitiveExtenstion.lerp(rvStart, rvEnd, rvScaleCurve.Evaluate(percent));

            // Reverse uses rvStart, not fwEnd, as the fixed value for axes outside rvEffect.
            transform.localScale = rvStart * (Vector3.one - rvEffect) + result.times(rvEffect);

            yield return null;
        }

        if (rvDisableOnEnd) gameObject.SetActive(false);
    }
}
