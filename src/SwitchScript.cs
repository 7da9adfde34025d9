/*
 * Blends this object's transform between the poses of two dummy objects, driven by a progress
 * value that runs toward 0 or 1. A transition call sets the goal, optionally pushes it to active
 * descendant switches, reactivates the object and fires start events. Update then moves progress
 * over duration, applies it to position, rotation and scale through the settings, and fires end
 * events on arrival. Each end can hide the object, and presets set curves and those flags
 * together.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SwitchScript : MonoBehaviour
{
    public bool propagateToChildren = false;
    public bool activeState0 = true;
    public bool activeState1 = true;

    [Header("Dummy 0")]
    public GameObject dummyState0;

    [Header("Dummy 1")]
    public GameObject dummyState1;

    /// <summary>
    /// Current progress: 0 is the dummyState0 pose and 1 is the dummyState1 pose.
    /// </summary>
    [Range(0f, 1f)]
    private float state = 0f;

    /// <summary>
    /// The goal of the progress, 0 or 1. It also tells the settings which curve to read.
    /// </summary>
    [Range(0f, 1f)]
    private int target = 0;

    /// <summary>
    /// Seconds counted toward the goal, reset to 0 on arrival.
    /// </summary>
    private float time;

    [Unit("Seconds")]
    public float duration;

    [Header("Transition")]
    public SwitchTransitionSettings positionTransition;
    public SwitchTransitionSettings rotationTransition;
    public SwitchTransitionSettings scaleTransition;

    [Header("Events")]
    public TransitionEvents events;


    [Buttons("In/Out", "SetRecommendedInOut", "Out/out", "SetRecommendedOutOut", "Switch", "SetRecommendedSwitch")]
    [Header("General Presets")]
    public Nothing recommended;

    [Buttons("In/Out", "SetRecommendedInOutBouncy", "Out/out", "SetRecommendedOutOutBouncy", "Switch", "SetRecommendedSwitchBouncy")]
    public Nothing bouncyRecommended;

    [Header("Testing")]
    [Buttons("Go to 1", "instantForward", "Go to 0", "instantBackward")]
    public Nothing test;


    [Serializable]
    public class TransitionEvents
    {
        [Header("General")]
        public UnityEvent onTransitionStart;
        public UnityEvent onTransitionEnd;
        [Header("Forward")]
        public UnityEvent onTransitionForwardStart;
        public UnityEvent onTransitionForwardEnd;
        [Header("Backward")]
        public UnityEvent onTransitionBackwardStart;
        public UnityEvent onTransitionBackwardEnd;
    }

    private void OnDrawGizmos()
    {
        // Editor fallback: when the position settings have no forward curve yet, all three get the
        // in/out curves.
        if (positionTransition.forward == null)
        {
            positionTransition.SetInOut();
            rotationTransition.SetInOut();
            scaleTransition.SetInOut();
        }
    }

    public void SetRecommendedInOut()
    {
        positionTransition.SetInOutStrong();
        rotationTransition.SetInOutModerate();
        scaleTransition.SetInOutStrong();
        // The object is hidden once it settles at state 0, and shown while moving or at 1.
        activeState0 = false;
        activeState1 = true;
    }

    public void SetRecommendedOutOut()
    {
        positionTransition.SetOutOutStrong();
        rotationTransition.SetOutOutModerate();
        scaleTransition.SetOutOutStrong();
        activeState0 = true;
        activeState1 = true;
    }

    public void SetRecommendedSwitch()
    {
        positionTransition.SetSwitchStrong();
        rotationTransition.SetSwitchModerate();
        scaleTransition.SetSwitchStrong();
        activeState0 = true;
        activeState1 = true;
    }

    public void SetRecommendedInOutBouncy()
    {
        positionTransition.SetInOutBouncyStrong();
        rotationTransition.SetInOutModerate();
        scaleTransition.SetInOutBouncyStrong();
        activeState0 = false;
        activeState1 = true;
    }

    public void SetRecommendedOutOutBouncy()
    {
        positionTransition.SetOutOutBouncyStrong();
        rotationTransition.SetOutOutModerate();
        scaleTransition.SetOutOutBouncyStrong();
        activeState0 = true;
        activeState1 = true;
    }

    public void SetRecommendedSwitchBouncy()
    {
        positionTransition.SetSwitchBouncyStrong();
        rotationTransition.SetSwitchModerate();
        scaleTransition.SetSwitchBouncyStrong();
        activeState0 = true;
        activeState1 = true;
    }

    /// <summary>
    /// These testing helpers set the pose once without changing state, so the next active Update
    /// puts back the pose for the current state.
    /// </summary>
    public void instantForward()
    {
        SetPosition(1f);
        SetRotation(1f);
        SetScale(1f);
    }

    public void instantBackward()
    {
        SetPosition(0f);
        SetRotation(0f);
        SetScale(0f);
    }

    private void transitionForward()
    {
        target = 1;
        time = state * duration; // a reversal mid-way goes on from where it is

        // Reactivates first so that Update runs even if the object was hidden at the other end.
        gameObject.SetActive(true);
        events.onTransitionStart.Invoke();
        events.onTransitionForwardStart.Invoke();

        // With zero duration, Update runs at once. Once time is above zero, time / 0 is infinity
        // and clamps, so the switch ends in this call.
        if (duration == 0f)
        {
            Update();
        }
    }

    private void transitionBackward()
    {
        target = 0;
        // This mirrors the forward case. With duration 2 and state 0.75, time is 0.5, and Update
        // gives 1 - 0.5/2 = 0.75, so the motion continues without a jump.
        time = (1f - state) * duration;

        gameObject.SetActive(true);
        events.onTransitionStart.Invoke();
        events.onTransitionBackwardStart.Invoke();

        if (duration == 0f)
        {
            Update();
        }
    }

    public bool IsForward()
    {
        return target == 1;
    }

    public bool IsBackward()
    {
        return target == 0;
    }

    /// <summary>
    /// Toggles by goal, not by progress, so a call during a forward move turns it back.
    /// </summary>
    public void Switch()
    {
        if (target == 0)
            TransitionForward();
        else
            TransitionBackward();
    }

    public void TransitionForward()
    {
        if (propagateToChildren)
        {
            // The result includes this component and only active objects. Descendants get the
            // non-propagating call, so nested switches do not propagate again.
            SwitchScript[] childs = GetComponentsInChildren<SwitchScript>();
            foreach (SwitchScript s in childs)
            {
                if (s != this) s.transitionForward();
            }
        }

        transitionForward();
    }

    public void TransitionBackward()
    {
        if (propagateToChildren)
        {
            SwitchScript[] childs = GetComponentsInChildren<SwitchScript>();
            foreach (SwitchScript s in childs)
            {
                if (s != this) s.transitionBackward();
            }
        }

        transitionBackward();
    }

    void SetPosition(float percent)
    {
        if (positionTransition.enabled)
            transform.position = positionTransition.Evaluate(dummyState0.transform.position, dummyState1.transform.position, percent, target == 1);
    }

    void SetRotation(float percent)
    {
        if (rotationTransition.enabled)
            transform.rotation = rotationTransition.Evaluate(dummyState0.transform.rotation, dummyState1.transform.rotation, percent, target == 1);
    }

    void SetScale(float percent)
    {
        if (scaleTransition.enabled)
            transform.localScale = scaleTransition.Evaluate(dummyState0.transform.localScale, dummyState1.transform.localScale, percent, target == 1);
    }

    private void Update()
    {
        // Once state equals target this branch is skipped, so end events fire once per arrival. A
        // transition toward the end already reached fires start events but no end events.
        if (state != target)
        {
            time += Time.deltaTime;

            if (target == 0)
                state = 1f - Mathf.Clamp01(time / duration);
            else
                state = Mathf.Clamp01(time / duration);

            // Deactivating here stops further Update calls until a transition reactivates the
            // object.
            if (state == 0f)
            {
                if (!activeState0) gameObject.SetActive(false);
                events.onTransitionEnd.Invoke();
                events.onTransitionBackwardEnd.Invoke();
                time = 0f;
            }

            if (state == 1f)
            {
                if (!activeState1) gameObject.SetActive(false);
                events.onTransitionEnd.Invoke();
                events.onTransitionForwardEnd.Invoke();
                time = 0f;
            }
        }

        // The pose is applied every frame, even at rest, so moving a dummy moves this object. Both
        // dummies are read for any enabled channel.
        SetPosition(state);
        SetRotation(state);
        SetScale(state);
    }
}
