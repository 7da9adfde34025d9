/*
 * The alpha sibling of ScalePopper2 and RotationPopper2: Pop and Unpop animate the alpha of the
 * Graphic on this object along the forward and reverse curves.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the Graphic's alpha through two coroutines that share the time field: popSequence counts
/// time up from 0 and unpopSequence counts it down from rvDuration, each lerping between its own
/// start and end by its curve. Pop and Unpop stop any running sequence first, so the latest call
/// wins. Awake and OnEnable pop when flagged, and skipFirst cancels the first such automatic pop.
/// </summary>
public class AlphaPopper2 : MonoBehaviour {

    [Header("Forward Settings")]
    public AnimationCurve fwCurve;
    public float fwDelay;
    public float fwChildDelay;
    public float fwStart;
    public float fwEnd;
    public float fwDuration;

    public bool onAwake = false;
    public bool onEnable = false;
    public bool skipFirst = false;

    [Header("Reverse Settings")]
    public AnimationCurve rvCurve;
    public float rvDelay;
    public float rvChildDelay;
    public float rvStart;
    public float rvEnd;
    public float rvDuration;

    [Header("State")]
    [ReadOnly]
    public float time;

    Graphic graphic;

    void SetAlpha(float alpha)
    {
        // Looked up lazily so SetAlpha works from whichever callback runs first.
        if (graphic == null) graphic = GetComponent<Graphic>();
        graphic.color = graphic.color.seta(alpha);
    }

    void OnDisable()
    {
        // The next enable then starts from the forward start alpha.
        SetAlpha(fwStart);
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
        SetAlpha(fwStart);

        // Staggers siblings: with fwDelay 0.1 and fwChildDelay 0.05, the child at index 2 waits
        // 0.2 seconds.
        float delay = fwDelay + transform.GetSiblingIndex() * fwChildDelay;
        yield return new WaitForSeconds(delay);

        time = 0f;

        while (time <= fwDuration)
        {
            time += Time.deltaTime;
            // The loop runs until time passes fwDuration, so the last step can read the curve a
            // little above 1.
            float percent = time / fwDuration;

            SetAlpha(PrimitiveExtenstion.lerp(fwStart, fwEnd, fwCurve.Evaluate(percent)));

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
            // Percent rises from 0 to 1 as time falls, so rvCurve is still read forward.
            float percent = (rvDuration - time) / rvDuration;

            SetAlpha(PrimitiveExtenstion.lerp(rvStart, rvEnd, rvCurve.Evaluate(percent)));

            yield return null;
        }
    }
}
