// The player's input, one line at a time: `<object> <method> [argument]`, `type <object> <text>`,
// `click <object>`, `select <object> <index>`, `key <KeyCode>[+<KeyCode>...]`, `show <object>`.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    // Runs one command line on the main thread, between frames; returns what it prints.
    public static string Execute(string line)
    {
        // Splits at the first space only, so the verb is the first word and `rest` keeps every
        // later space; e.g. "type ChatController hello there" gives verb "type" and rest
        // "ChatController hello there". Only the space character separates words, not tabs.
        var words = line.Trim().Split(new[] { ' ' }, 2);
        string verb = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
        // An empty or all-space line prints nothing and runs nothing.
        if (verb == "") return "";
        try
        {
            if (verb == "key")
            {
                // Each '+'-separated name is parsed case-insensitively as a KeyCode, so "key
                // leftshift+a" gives [LeftShift, A], passed together in one call. An unknown name
                // makes Enum.Parse throw, which the catch below prints as an Error line.
                Host.PressKeys(rest.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToArray());
                return "";
            }
            if (verb == "type" || verb == "click" || verb == "select" || verb == "show")
            {
                // The object name is the first word and the value keeps all the rest, so `type`
                // can enter text with spaces.
                var args = rest.Split(new[] { ' ' }, 2);
                var target = Find(args[0]);
                // A missing object is reported as a line of output rather than thrown.
                if (target == null) return "No object " + args[0];
                string value = args.Length > 1 ? args[1] : "";
                if (verb == "show") return Show(target);
                if (verb == "type") { Ui<InputField>(target).text = value; return ""; }
                // The index is parsed with the invariant culture; text that is not a whole number
                // throws and comes back as an Error line.
                if (verb == "select") { Ui<Dropdown>(target).value = int.Parse(value, CultureInfo.InvariantCulture); return ""; }
                var button = Ui<Button>(target);
                // Refuses a press that a player could not make: a button hidden by itself or an
                // ancestor, or one that is not interactable, is not invoked.
                if (!button.gameObject.activeInHierarchy || !button.interactable) return button.name + " cannot be pressed now";
                // The button is selected before its click handlers run, as a pointer press would
                // select it. This is guarded because a scene may have no current EventSystem.
                if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(button.gameObject);
                button.onClick.Invoke();
                return "";
            }
            // Any other verb is taken as an object name, followed by a method name and at most one
            // argument.
            var go = Find(verb);
            if (go == null) return "No object " + verb;
            var parts = rest.Split(new[] { ' ' }, 2);
            if (parts[0] == "") return "No method given";
            // With no argument, the method is sent by name with no parameter.
            if (parts.Length == 1) { go.SendMessage(parts[0]); return ""; }
            // SendMessage takes its argument as an object, so the text must first be converted to
            // the parameter type found by reflection.
            var type = ParameterType(go, parts[0]);
            if (type == null) return go.name + " has no method " + parts[0] + " with one parameter";
            // If several components have a method of this name, the argument's type comes from the
            // first one that ParameterType finds.
            go.SendMessage(parts[0], Convert(parts[1], type));
            return "";
        }
        catch (Exception e)
        {
            // Any exception raised while parsing or dispatching becomes one printed line, so a bad
            // command does not end the caller's input loop.
            return "Error: " + e.Message;
        }
    }

    // The UI control on the object, else on its first child that has one.
    static T Ui<T>(GameObject go) where T : Component
    {
        // GetComponentsInChildren lists the object's own component first, then those of its
        // descendants; passing true includes inactive ones, so a hidden control is still found.
        var found = go.GetComponentsInChildren<T>(true).FirstOrDefault();
        // Execute catches this, and it prints as, e.g., "Error: Popup has no InputField".
        if (found == null) throw new InvalidOperationException(go.name + " has no " + typeof(T).Name);
        return found;
    }

    /// <summary>
    /// Walks each MonoBehaviour's class and then its base classes, with DeclaredOnly at each level,
    /// so private methods inherited from a base class are seen too. The first method with this name
    /// and exactly one parameter wins; overloads with other parameter counts are ignored, and null
    /// means none was found.
    /// </summary>
    static Type ParameterType(GameObject go, string method)
    {
        foreach (var c in go.GetComponents<MonoBehaviour>())
            for (var t = c.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == method && m.GetParameters().Length == 1) return m.GetParameters()[0].ParameterType;
        return null;
    }

    /// <summary>
    /// Strings pass unchanged, enums parse by name case-insensitively, and everything else goes
    /// through ChangeType with the invariant culture, so "0.5" becomes the float 0.5 on any machine
    /// locale. Types that ChangeType cannot produce throw.
    /// </summary>
    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // The object's active state, its components' public fields, and what its UI and its children's UI show.
    static string Show(GameObject go)
    {
        // The header line is the name followed by its active state, e.g. "Popup (inactive)".
        var text = new StringBuilder(go.name + State(go) + "\n");
        foreach (var c in go.GetComponents<Component>())
        {
            text.Append("  ").Append(c.GetType().Name);
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // Only public instance fields are listed; event fields and values of type Nothing
                // are left out.
                var value = f.GetValue(c);
                if (!(value is UnityEventBase) && !(value is Nothing)) text.Append(' ').Append(f.Name).Append('=').Append(Format(value, 0));
            }
            // the engine's own components show their settings, as the inspector does
            if (c is Transform)
                text.Append(" position=").Append(((Transform)c).position).Append(" rotation=").Append(((Transform)c).eulerAngles).Append(" scale=").Append(((Transform)c).localScale);
            else if (c.GetType().Assembly == typeof(Component).Assembly)
                foreach (var p in c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object) && p.GetIndexParameters().Length == 0
                        && (p.PropertyType.IsValueType || p.PropertyType == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(p.PropertyType)))
                        text.Append(' ').Append(p.Name).Append('=').Append(Format(p.GetValue(c), 0));
            // Each component gets exactly one line.
            text.Append('\n');
        }
        // The UI section starts with the object itself, marked as the top of the walk.
        ShowUi(go.transform, "  ", true, text);
        // The last line's newline is trimmed so the printed output has no trailing blank line.
        return text.ToString().TrimEnd('\n');
    }

    /// <summary>
    /// Writes one indented line per transform in the subtree, adding two spaces per level. The top
    /// object gets a "UI:" line only when it has something to show, but every descendant gets a
    /// line with its name and state even if it has no UI components.
    /// </summary>
    static void ShowUi(Transform t, string indent, bool top, StringBuilder text)
    {
        // Details are collected first so the top object's line can be dropped when nothing was
        // found.
        var line = new StringBuilder();
        // A RectTransform always adds its size, so any top object with one gets a UI line.
        if (t is RectTransform) line.Append(" size=").Append(((RectTransform)t).sizeDelta);
        foreach (var c in t.GetComponents<Component>())
        {
            // Each component matches at most one branch of this else-if chain.
            if (c is InputField) line.Append(" InputField=").Append(Format(((InputField)c).text, 0));
            else if (c is Text) line.Append(" Text=").Append(Format(((Text)c).text, 0)).Append(" color=").Append(((Text)c).color);
            else if (c is Image)
            {
                var image = (Image)c;
                line.Append(" Image sprite=").Append(Format(image.sprite, 0));
                // The sprite's pixel size is added only when a sprite is set; otherwise Format has
                // already written "null".
                if (image.sprite != null) line.Append(" (").Append(image.sprite.rect.width).Append('x').Append(image.sprite.rect.height).Append(')');
                line.Append(" color=").Append(image.color).Append(" fillAmount=").Append(Format(image.fillAmount, 0));
            }
            else if (c is Dropdown) line.Append(" Dropdown value=").Append(((Dropdown)c).value).Append(" options=").Append(Format(((Dropdown)c).options.Select(o => o.text), 0));
            else if (c is Button) line.Append(" Button interactable=").Append(((Button)c).interactable);
        }
        // Descendants are always printed; the top object only when `line` has content.
        if (!top || line.Length > 0) text.Append(indent).Append(top ? "UI:" : t.name + State(t.gameObject)).Append(line).Append('\n');
        // Transform enumeration visits every child, inactive ones included, so hidden panels
        // appear with "(inactive)".
        foreach (Transform child in t) ShowUi(child, indent + "  ", false, text);
    }

    static string State(GameObject go)
    {
        // Three cases: active in the hierarchy; active itself but under an inactive ancestor;
        // inactive itself.
        return go.activeInHierarchy ? " (active)" : go.activeSelf ? " (active, parent inactive)" : " (inactive)";
    }

    static string Format(object value, int depth)
    {
        // The cast makes == use UnityEngine.Object's operator, so a destroyed object prints "null"
        // instead of its name. This check comes before the plain null check for that reason.
        if (value is UnityEngine.Object) return (UnityEngine.Object)value == null ? "null" : ((UnityEngine.Object)value).name;
        if (value == null) return "null";
        // Carriage returns and line feeds are escaped so a multi-line string stays on one output
        // line.
        if (value is string) return "\"" + ((string)value).Replace("\r", "\\r").Replace("\n", "\\n") + "\"";
        // Formatting with the invariant culture prints 0.5 as "0.5" on any machine locale.
        if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
        var type = value.GetType();
        // Dictionaries are tested before IEnumerable, which they also implement, so they print as
        // key: value pairs rather than as a plain list.
        if (value is IDictionary)
            return "{" + string.Join(", ", ((IDictionary)value).Keys.Cast<object>().Select(k => Format(k, depth + 1) + ": " + Format(((IDictionary)value)[k], depth + 1))) + "}";
        // Strings were handled above, so they are never split here into characters.
        if (value is IEnumerable) return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(v => Format(v, depth + 1))) + "]";
        // ToString is used for primitives, enums, types that override ToString, and anything
        // nested deeper than depth 2. Depths 0 to 2 expand their public fields, and depth 3 falls
        // back, which stops the recursion.
        if (type.IsPrimitive || type.IsEnum || depth > 2 || type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object) && type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(ValueType))
            return value.ToString();
        var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
        // A type with no public fields prints only its type name.
        if (fields.Length == 0) return type.Name;
        return "{" + string.Join(", ", fields.Select(f => f.Name + "=" + Format(f.GetValue(value), depth + 1))) + "}";
    }
}
