/*
 * Holds the two easing curves a two-state switch uses, one per direction, and blends vector or
 * rotation endpoints with them. Evaluate reads the forward curve when heading to state 1 and the
 * backward curve otherwise, after passing progress through the matching active range. Presets
 * create any missing curve, then shape both through AnimationCurve extension methods. Inspector
 * buttons call the presets by name, and the print methods log keyframes.
 */
using System;
using UnityEngine;

[Serializable]
public class SwitchTransitionSettings
{
    /// <summary>
    /// When false, the owner skips this channel and leaves that transform value alone.
    /// </summary>
    public bool enabled = true;

    [Height(80f)]
    public AnimationCurve backward;
    [Height(80f)]
    public AnimationCurve forward;

    [Header("Presets")]
    [Buttons("In/out", "SetInOut", "Out/out", "SetOutOut", "Switch", "SetSwitch")]
    public Nothing normal;
    [Buttons("In/out", "SetInOutModerate", "Out/out", "SetOutOutModerate", "Switch", "SetSwitchModerate")]
    public Nothing moderate;
    [Buttons("In/out", "SetInOutStrong", "Out/out", "SetOutOutStrong", "Switch", "SetSwitchStrong")]
    public Nothing strong;
    [Buttons("In/out", "SetInOutBouncy", "Out/out", "SetOutOutBouncy", "Switch", "SetSwitchBouncy")]
    public Nothing bouncy;
    [Buttons("In/out", "SetInOutBouncyStrong", "Out/out", "SetOutOutBouncyStrong", "Switch", "SetSwitchBouncyStrong")]
    public Nothing bouncyStrong;
    [Buttons("backward", "PrintBackward", "forward", "PrintForward")]
    public Nothing print;

    /// <summary>
    /// These ranges are passed to ClampedPercentage before each curve lookup, one per direction.
    /// </summary>
    [MinMax(0f, 1f, 1f)]
    public MinMaxF backwardActive = new MinMaxF(0f, 1f);
    [MinMax(0f, 1f, 1f)]
    public MinMaxF forwardActive = new MinMaxF(0f, 1f);

    public Vector3 Evaluate(Vector3 state0, Vector3 state1, float percent, bool forward)
    {
        // Exact ends skip the curves, so a switch at rest sits exactly on a dummy's pose whatever
        // the curves return there.
        if (percent == 0f)
            return state0;
        if (percent == 1f)
            return state1;

        // The backward curve is read in a mirrored frame. Progress 0.75 on the way down becomes
        // input 0.25, and a curve value of 0.4 becomes a weight of 0.6 toward state1. For each
        // curve, input 0 is therefore the start of its own move.
        if (forward)
            percent = this.forward.Evaluate(forwardActive.ClampedPercentage(percent));
        else
            percent = 1f - backward.Evaluate(backwardActive.ClampedPercentage(1f - percent));

        // This is a linear blend with an unclamped weight. A bouncy curve value of 1.1 gives
        // state1 plus a tenth of (state1 - state0), overshooting the end.
        return state0 * (1f - percent) + state1 * percent;
    }

    public Quaternion Evaluate(Quaternion state0, Quaternion state1, float percent, bool forward)
    {
        if (percent == 0f)
            return state0;
        if (percent == 1f)
            return state1;

        if (forward)
            percent = this.forward.Evaluate(forwardActive.ClampedPercentage(percent));
        else
            percent = 1f - backward.Evaluate(backwardActive.ClampedPercentage(1f - percent));

        // Uses the same curve handling as the vector overload; the blend itself is Mathg.Lerp.
        return Mathg.Lerp(state0, state1, percent);
    }

    /// <summary>
    /// Logs the index, time, value and both tangents of each key, one line per keyframe.
    /// </summary>
    public void PrintForward()
    {
        int i = 0;
        foreach (Keyframe k in forward.keys)
        {
            Debug.Log("kf(" + i + "); t = " + k.time + "; v = " + k.value + "; it =" + k.inTangent + "; ot = " + k.outTangent);
            i++;
        }
    }

    public void PrintBackward()
    {
        int i = 0;
        foreach (Keyframe k in backward.keys)
        {
            Debug.Log("kf(" + i + "); t = " + k.time + "; v = " + k.value + "; it =" + k.inTangent + "; ot = " + k.outTangent);
            i++;
        }
    }

    /// <summary>
    /// Out/out applies the same method to both curves. With backward's mirrored frame, each move
    /// follows the same timing from its own start.
    /// </summary>
    public void SetOutOut()
    {
        // Missing curves are created so the shaping calls always have an instance to work on.
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOut();
        backward.setEaseOut();
    }

    public void SetOutOutModerate()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutModerate();
        backward.setEaseOutModerate();
    }

    public void SetOutOutStrong()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutStrong();
        backward.setEaseOutStrong();
    }

    public void SetOutOutBouncy()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutBouncy();
        backward.setEaseOutBouncy();
    }

    public void SetOutOutBouncyStrong()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutStrongBouncy();
        backward.setEaseOutStrongBouncy();
    }


    /// <summary>
    /// In/out differs per direction: forward gets setEaseOut and backward gets setEaseIn, read in
    /// backward's mirrored frame.
    /// </summary>
    public void SetInOut()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOut();
        backward.setEaseIn();
    }

    public void SetInOutModerate()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutModerate();
        backward.setEaseInModerate();
    }

    public void SetInOutStrong()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutStrong();
        backward.setEaseInStrong();
    }

    public void SetInOutBouncy()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutBouncy();
        backward.setEaseInBouncy();
    }

    public void SetInOutBouncyStrong()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseOutStrongBouncy();
        backward.setEaseInStrongBouncy();
    }

    /// <summary>
    /// Switch presets shape both curves with the same in-out method.
    /// </summary>
    public void SetSwitch()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseInOut();
        backward.setEaseInOut();
    }

    public void SetSwitchModerate()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseInOutModerate();
        backward.setEaseInOutModerate();
    }

    public void SetSwitchStrong()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseInOutStrong();
        backward.setEaseInOutStrong();
    }

    public void SetSwitchBouncy()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseInOutBouncy();
        backward.setEaseInOutBouncy();
    }

    public void SetSwitchBouncyStrong()
    {
        if (backward == null) backward = new AnimationCurve();
        if (forward == null) forward = new AnimationCurve();

        forward.setEaseInOutStrongBouncy();
        backward.setEaseInOutStrongBouncy();
    }
}
