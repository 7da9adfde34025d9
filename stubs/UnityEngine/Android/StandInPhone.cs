// The stand-in phone (no device here): plain state that a host or a test sets, read by SystemInfo's
// battery members and by the Java side of the app (UnityPlayer's currentActivity and its vibrator).
// Everything returns to its defaults on Host.Resetting.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class StandInPhone
    {
        public static float BatteryLevel;            // 0..1, -1 when unknown (as on a desktop)
        public static BatteryStatus BatteryStatus;
        public static bool WifiConnected;
        public static int WifiLevel;
        public static int Volume;
        public static int MaxVolume;
        // What the vibrator was told, in order: "vibrate()", "vibrate(200)", "vibrate([0, 100], 1)", "cancel()".
        public static readonly List<string> VibratorLog = new List<string>();

        static StandInPhone()
        {
            Reset();
            Host.Resetting += Reset;
        }

        static void Reset()
        {
            BatteryLevel = -1f;
            BatteryStatus = BatteryStatus.Unknown;
            WifiConnected = true;
            WifiLevel = 3;
            MaxVolume = 15;
            Volume = 7;
            VibratorLog.Clear();
        }

        // The Java classes the phone has.
        internal static Func<string, object[], object> JavaClass(string className)
        {
            if (className != "com.unity3d.player.UnityPlayer")
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return (name, args) =>
            {
                if (name == "currentActivity")
                    return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", Activity);
                throw AndroidJavaObject.Missing(className, name);
            };
        }

        static object Activity(string name, object[] args)
        {
            switch (name)
            {
                case "isWifiConnected": return WifiConnected;
                case "getWifiLevel": return WifiLevel;
                case "getMaxVolume": return MaxVolume;
                case "trySetVolume":
                    Volume = Math.Max(0, Math.Min(MaxVolume, Convert.ToInt32(args[0])));
                    return null;
                case "getSystemService":
                    return (string)args[0] == "vibrator" ? new AndroidJavaObject("android.os.Vibrator", Vibrator) : null;
            }
            throw AndroidJavaObject.Missing("com.unity3d.player.UnityPlayerActivity", name);
        }

        static object Vibrator(string name, object[] args)
        {
            if (name != "vibrate" && name != "cancel")
                throw AndroidJavaObject.Missing("android.os.Vibrator", name);
            VibratorLog.Add(name + "(" + AndroidJavaObject.Describe(args) + ")");
            return null;
        }
    }
}
