/*
 * The one-curve sibling of SwitchTransitionSettings: MoveScript eases each of position, rotation and
 * scale from one state to the other along its curve. The presets set the curve through
 * AnimationCurveExtension.
 */
using System;
using UnityEngine;

[Serializable]
public class TransitionSettings
{
    public bool enabled = true;

    [Height(80f)]
    public AnimationCurve curve;

    /// <summary>
    /// The ends return the states exactly, without the curve. Between them, the curve's value mixes
    /// the states unclamped: a value of 1.2 at 0.5 gives state0 + 1.2 × (state1 − state0),
    /// overshooting state1.
    /// </summary>
    public Vector3 Evaluate(Vector3 state0, Vector3 state1, float percent)
    {
        if (percent == 0f)
            return state0;
        if (percent == 1f)
            return state1;

        percent = curve.Evaluate(percent);

        return state0 * (1f - percent) + state1 * percent;
    }

    /// <summary>
    /// Mixes through Mathg.Lerp, which takes the shorter way round and normalises, rather than
    /// mixing components as the Vector3 version does.
    /// </summary>
    public Quaternion Evaluate(Quaternion state0, Quaternion state1, float percent)
    {
        if (percent == 0f)
            return state0;
        if (percent == 1f)
            return state1;

        return Mathg.Lerp(state0, state1, curve.Evaluate(percent));
    }

    /// <summary>
    /// Makes an empty curve on demand, so the presets work on an instance whose curve was never
    /// set; they act on the returned curve object itself.
    /// </summary>
    AnimationCurve Curve()
    {
        if (curve == null) curve = new AnimationCurve();
        return curve;
    }

    public void SetInModerate() { Curve().setEaseInModerate(); }
    public void SetInStrong() { Curve().setEaseInStrong(); }
    public void SetInBouncyStrong() { Curve().setEaseInStrongBouncy(); }

    public void SetOutModerate() { Curve().setEaseOutModerate(); }
    public void SetOutStrong() { Curve().setEaseOutStrong(); }
    public void SetOutBouncyStrong() { Curve().setEaseOutStrongBouncy(); }

    public void SetInOutModerate() { Curve().setEaseInOutModerate(); }
    public void SetInOutStrong() { Curve().setEaseInOutStrong(); }
    public void SetInOutBouncyStrong() { Curve().setEaseInOutStrongBouncy(); }
}
