// Stand-in for Unity's UnityEngine.GameObject (the engine is not available here): components,
// activation with its Awake/OnEnable/OnDisable calls, SendMessage and BroadcastMessage, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue;

        public Transform transform { get; private set; }
        /// <summary>
        /// Unity throws when the tag is set to a name not defined in the project. This stub's
        /// setter takes any string.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && !destroyed && (ReferenceEquals(transform.parentT, null) || transform.parentT.gameObject.activeInHierarchy); }
        }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, true, components.Contains(typeof(RectTransform)))
        {
            foreach (var type in components)
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        internal GameObject(string name, bool active, bool rect)
        {
            this.name = name;
            activeSelfValue = active;
            Host.objects.Add(this);
            Attach(transform = rect ? new RectTransform() : new Transform());
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            Host.components.Add(c);
        }

        public void SetActive(bool value)
        {
            // Unity throws MissingReferenceException when a destroyed object is used. Here
            // SetActive on a destroyed object just returns.
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (activeInHierarchy && !was) Host.Activate(this);
            else if (was && !activeInHierarchy) Host.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return transform as RectTransform ?? UseRectTransform();
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            Serializer.Fill(c, 0);
            Attach(c);
            if (activeInHierarchy)
            {
                Host.Wake(c);
                if (c.enabledSelf && activeInHierarchy) Host.Enable(c);
            }
            return c;
        }

        // As Unity does when a UI component arrives: the Transform becomes a RectTransform in place.
        RectTransform UseRectTransform()
        {
            var old = transform;
            var rect = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rect.owner = this;
            rect.parentT = old.parentT;
            if (!ReferenceEquals(old.parentT, null)) old.parentT.children[old.parentT.children.IndexOf(old)] = rect;
            rect.children.AddRange(old.children);
            foreach (var child in rect.children) child.parentT = rect;
            components[0] = rect;
            Host.components[Host.components.IndexOf(old)] = rect;
            old.destroyed = true;
            return (RectTransform)(transform = rect);
        }

        // ---- component queries (destroyed components are gone; includeInactive as in Unity)
        void Collect(Type type, bool down, bool includeInactive, List<Component> found)
        {
            if (includeInactive || activeInHierarchy)
                found.AddRange(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            if (down) foreach (var child in transform.children) child.gameObject.Collect(type, true, includeInactive, found);
            else if (!ReferenceEquals(transform.parentT, null)) transform.parentT.gameObject.Collect(type, false, includeInactive, found);
        }

        T[] Collect<T>(bool down, bool includeInactive, bool self)
        {
            var found = new List<Component>();
            if (self) found.AddRange(components.Where(c => !c.destroyed && c is T));
            else Collect(typeof(T), down, includeInactive, found);
            return found.Select(c => (T)(object)c).ToArray();
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return Collect<T>(false, true, true); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return Collect<T>(true, includeInactive, false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect<T>(true, includeInactive, false); }

        // ---- messages: every MonoBehaviour of an active object, disabled ones included
        bool Send(string methodName, object value, bool down)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= Host.Call(c, methodName, value, value != null);
            if (down)
                foreach (var child in transform.children.ToArray()) received |= child.gameObject.Send(methodName, value, true);
            return received;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Send(methodName, value, false) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Send(methodName, parameter, true) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
    }
}
