// Stand-in for what Unity's serializer does to live objects (the engine is not available here):
// the fill of a new component's serializable fields, and Instantiate's copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's serialization of live objects in two ways. Fill gives a new
    /// component's null strings, arrays, lists and by-value classes empty values. Clone copies a
    /// GameObject hierarchy: CloneTree first builds the objects and bare components, then each
    /// component's fields go through Copy, so that references into the cloned hierarchy point to
    /// the clone. Field lists are cached per type and per choice of all or serializable fields.
    /// </summary>
    internal static class Serializer
    {
        static readonly Dictionary<(Type, bool), FieldInfo[]> fields = new Dictionary<(Type, bool), FieldInfo[]>();

        // Public and [SerializeField] fields up to the engine's base classes; with all, every field of
        // the engine's own components (the engine copies their whole state).
        static FieldInfo[] Fields(Type type, bool all)
        {
            if (fields.TryGetValue((type, all), out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all && t.Assembly == typeof(Object).Assembly
                        || !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
            return fields[(type, all)] = list.ToArray();
        }

        // A class Unity serializes by value: UnityEvent, AnimationCurve, Gradient and [Serializable] classes of the game.
        static bool ByValue(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
                return false;
            for (var t = type; t != null; t = t.BaseType)
                if (t.FullName == "UnityEngine.Events.UnityEventBase" || t.FullName == "UnityEngine.AnimationCurve" || t.FullName == "UnityEngine.Gradient")
                    return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !(type.Namespace ?? "").StartsWith("System");
        }

        static object New(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        // Null strings, lists, arrays and by-value classes become empty ones, as on a new component.
        internal static void Fill(object target, int depth)
        {
            if (depth > 7) return;
            foreach (var f in Fields(target.GetType(), false))
            {
                if (f.GetValue(target) != null) continue;
                var type = f.FieldType;
                object value = null;
                if (type == typeof(string)) value = "";
                else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                else if (ByValue(type)) Fill(value = New(type), depth + 1);
                if (value != null) f.SetValue(target, value);
            }
        }

        // A field's value in the clone: references into the cloned hierarchy point into the clone,
        // lists, arrays and by-value classes are copied, everything else is shared.
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsValueType || value is string || depth > 10) return value;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                if (!type.GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Copy(item, map, depth + 1));
                return list;
            }
            if (!ByValue(type)) return value;
            var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(clone, Copy(f.GetValue(value), map, depth + 1));
            return clone;
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    foreach (var f in Fields(c.GetType(), true))
                        f.SetValue(pair.Value, Copy(f.GetValue(c), map, 0));
            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (parent != null) t.Link(parent);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation; }
            else if (worldSpace) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            root.SetActive(source.activeSelf);
            return original is GameObject ? root : map[original];
        }

        // The objects, transforms and bare components of the hierarchy, the root left inactive for now.
        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var from = source.transform;
            var go = new GameObject(source.name, parent != null && source.activeSelf, from is RectTransform) { tag = source.tag };
            var to = go.transform;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            if (from is RectTransform rect) ((RectTransform)to).sizeDelta = rect.sizeDelta;
            if (parent != null) to.Link(parent);
            map[source] = go;
            map[from] = to;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)New(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).on = b.on;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in from.children.ToList()) CloneTree(child.gameObject, to, map);
            return go;
        }
    }
}
