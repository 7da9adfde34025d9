/*
 * Tweens this object's transform toward a target's pose. Move snapshots the current and target
 * poses and starts the clock. Update advances a 0..1 progress over duration, hands it to the three
 * TransitionSettings, and fires the end event once progress reaches 1. With follow on, the goal
 * pose is re-read from the target every frame, during the move and after it, so the object keeps
 * tracking. The presets fill all three settings together, always with a moderate rotation curve.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public class MoveScript : MonoBehaviour
{
    public Transform target;

    [Unit("Seconds")]
    public float duration;

    public bool follow = false;

    [Serializable]
    public struct TransformObject
    {
        [ReadOnly]
        public Vector3 position;
        [ReadOnly]
        public Quaternion rotation;
        [ReadOnly]
        public Vector3 scale;

        /// <summary>
        /// Captures world position and rotation but local scale, matching how SetScale writes
        /// localScale.
        /// </summary>
        public static TransformObject Extract(Transform t)
        {
            return new TransformObject() { position = t.position, rotation = t.rotation, scale = t.localScale };
        }

        public void Update(Transform t)
        {
            position = t.position;
            rotation = t.rotation;
            scale = t.localScale;
        }
    }

    [Header("Transition settings")]
    public TransitionSettings position;
    public TransitionSettings rotation;
    public TransitionSettings scale;

    [Header("Events")]
    public UnityEvent onTransitionStart;
    public UnityEvent onTransitionEnd;

    /// <summary>
    /// The second string of each pair names a method of this class, so the two must stay in sync
    /// when renaming.
    /// </summary>
    [Buttons("In", "SetRecommendedIn", "Out", "SetRecommendedOut", "In & Out", "SetRecommendedInOut")]
    [Header("General Presets")]
    public Nothing recommended;

    [Buttons("In", "SetRecommendedInBouncy", "Out", "SetRecommendedOutBouncy", "In & Out", "SetRecommendedInOutBouncy")]
    public Nothing bouncyRecommended;

    [Buttons("Move to target", "Move")]
    public Nothing moveTo;

    /// <summary>
    /// Seconds since Move. moving stays true until the progress reaches exactly 1.
    /// </summary>
    private float time = 0f;
    private bool moving = false;

    private TransformObject from;
    private TransformObject to;

    public void SetRecommendedIn()
    {
        position.SetInStrong();
        rotation.SetInModerate();
        scale.SetInStrong();
    }

    public void SetRecommendedOut()
    {
        position.SetOutStrong();
        rotation.SetOutModerate();
        scale.SetOutStrong();
    }

    public void SetRecommendedInOut()
    {
        position.SetInOutStrong();
        rotation.SetInOutModerate();
        scale.SetInOutStrong();
    }


    public void SetRecommendedInBouncy()
    {
        position.SetInBouncyStrong();
        rotation.SetInModerate();
        scale.SetInBouncyStrong();
    }

    public void SetRecommendedOutBouncy()
    {
        position.SetOutBouncyStrong();
        rotation.SetOutModerate();
        scale.SetOutBouncyStrong();
    }

    public void SetRecommendedInOutBouncy()
    {
        position.SetInOutBouncyStrong();
        rotation.SetInOutModerate();
        scale.SetInOutBouncyStrong();
    }

    public void Move()
    {
        // Without a target, nothing is captured and no start event fires.
        if (target == null) return;
        from = TransformObject.Extract(transform);
        to = TransformObject.Extract(target);
        time = 0f;
        moving = true;

        onTransitionStart.Invoke();
    }

    public void SetAndMoveToTarget(Transform target)
    {
        this.target = target;
        Move();
    }

    void SetPosition(float percent)
    {
        if (position.enabled)
            transform.position = position.Evaluate(from.position, to.position, percent);
    }

    void SetRotation(float percent)
    {
        if (rotation.enabled)
            transform.rotation = rotation.Evaluate(from.rotation, to.rotation, percent);
    }

    void SetScale(float percent)
    {
        if (scale.enabled)
            transform.localScale = scale.Evaluate(from.scale, to.scale, percent);
    }

    void Update()
    {
        // A null target also freezes a move in progress. It resumes with the old poses if a target
        // is set again.
        if (target == null) return;

        if (moving)
        {
            time += Time.deltaTime;
            // Clamp01 returns exactly 1 once time passes duration, which keeps the equality test
            // below reliable. For example, duration 0.5 and time 0.6 give 1.2, clamped to 1. A
            // duration of 0 gives positive infinity once time is above zero, which also clamps to
            // 1.
            float p = Mathf.Clamp01(time / duration);
            if (follow) to.Update(target);
            SetPosition(p);
            SetRotation(p);
            SetScale(p);

            if (p == 1f)
            {
                moving = false;
                onTransitionEnd.Invoke();
            }
        }
        else if(follow)
        {
            to.Update(target);
            SetPosition(1f);
            SetRotation(1f);
            SetScale(1f);
        }
    }
}
