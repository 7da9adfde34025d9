// Stand-in for Unity's Java bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass, AndroidJNI, AndroidJNIHelper).
// Java objects answer from the stand-in phone (StandInPhone); a name Java lacks throws as a missing
// class, method or field would. Raw JNI is unavailable off a phone, so every AndroidJNI call throws.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        internal AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string javaClass;
        readonly Func<string, object[], object> answer;

        internal AndroidJavaObject(string javaClass, Func<string, object[], object> answer)
        {
            this.javaClass = javaClass;
            this.answer = answer;
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)Invoke(methodName, args); }
        /// <summary>
        /// Unity's GetStatic reads a static field of the Java class. This stub puts the field name
        /// through the same answer function as Call, with no arguments.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return (T)Invoke(fieldName, new object[0]); }
        /// <summary>
        /// This stub gives Dispose an empty body. Unity's Dispose releases the reference held to
        /// the Java object.
        /// </summary>
        public void Dispose() { }

        public override string ToString() { return javaClass; }

        object Invoke(string name, object[] args)
        {
            var result = answer(name, args);
            Debug.Log("Java " + javaClass + "." + name + "(" + Describe(args) + ")" + (result != null ? " = " + result : ""));
            return result;
        }

        // Comma-separated arguments, arrays as [a, b].
        internal static string Describe(object[] args)
        {
            return string.Join(", ", args.Select(a => a is Array array
                ? "[" + Describe(array.Cast<object>().ToArray()) + "]"
                : Convert.ToString(a, CultureInfo.InvariantCulture)));
        }

        internal static Exception Missing(string javaClass, string name)
        {
            return new AndroidJavaException("java.lang.NoSuchMethodError: no method or field '" + name + "' in " + javaClass);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, StandInPhone.JavaClass(className)) { }
    }

#pragma warning disable CS8981 // Unity's own lower-case name
    public struct jvalue { }
#pragma warning restore CS8981

    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { throw NoJni(); }
        public static IntPtr CallStaticObjectMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { throw NoJni(); }
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { throw NoJni(); }

        internal static Exception NoJni()
        {
            return new AndroidJavaException("JNI is not available: this is not an Android phone");
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature, bool isStatic = false)
        {
            throw AndroidJNI.NoJni();
        }
    }
}
