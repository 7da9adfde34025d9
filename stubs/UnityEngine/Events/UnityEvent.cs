// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction); the engine is not available here.
// Only runtime listeners exist: the host wires what a scene would wire with AddListener.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // The listeners also stand in for a scene's persistent calls: Instantiate copies them (a by-value
        // class), pointing a call on an object of the prefab at the clone's one.
        [Serializable]
        class Call { public Object target; public Delegate method; }

        readonly List<Call> calls = new List<Call>();

        static Delegate Bound(Call c)
        {
            if (!ReferenceEquals(c.target, null) && !ReferenceEquals(c.target, c.method.Target))
                c.method = Delegate.CreateDelegate(c.method.GetType(), c.target, c.method.Method);
            return c.method;
        }

        protected void AddCall(Delegate call) { if (call != null) calls.Add(new Call { target = call.Target as Object, method = call }); }
        // A snapshot, so listeners added or removed during Invoke take effect from the next one;
        // as in Unity, a call on a destroyed object is skipped.
        protected Delegate[] Calls() { return calls.Where(c => ReferenceEquals(c.target, null) || c.target != null).Select(Bound).ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke() { foreach (UnityAction call in Calls()) call(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Calls()) call(arg0, arg1); }
    }
}
