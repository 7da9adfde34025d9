// The host's settings: the role, then `--name value` (or `--name=value`) arguments, each falling back
// on the environment variable ESCAPE_<NAME> (upper case, '-' as '_'), then on the default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Settings
{
    public GameRole Role = GameRole.SERVER;
    public int Port = 7777;                          // port, the game's TCP port
    public int DiscoveryPort = 47777;                // discovery-port, the UDP port of the server's broadcasts
    public string BroadcastAddress = "127.255.255.255"; // broadcast: where the server's broadcasts go (loopback)
    public string DataFolder;                        // data: default ./data/<role>
    public string DeviceId;                          // device-id: SystemInfo.deviceUniqueIdentifier, else the stand-in's
    // The stand-in phone's starting state; null keeps the stand-in's own default.
    public float? BatteryLevel;                      // battery-level, 0..1
    public BatteryStatus? BatteryStatus;             // battery-status: Charging, Discharging, NotCharging, Full, Unknown
    public bool? WifiConnected;                      // wifi-connected
    public int? WifiLevel;                           // wifi-level, 0..4
    public int? MaxVolume;                           // max-volume
    public string[] AudioOutputs;                    // audio-outputs: the AudioStream output names, comma-separated
    public EasyAR.Image.PixelFormat PixelFormat = EasyAR.Image.PixelFormat.RGB888; // pixel-format of the camera's test pattern

    public string DataPath { get { return Path.GetFullPath(DataFolder ?? Path.Combine("data", Role.ToString().ToLowerInvariant())); } }

    public static Settings Parse(string[] args)
    {
        if (args.Length == 0) throw new ArgumentException("no role given");
        var given = new Dictionary<string, string>();
        for (int i = 1; i < args.Length; i++)
        {
            if (!args[i].StartsWith("--")) throw new ArgumentException("unexpected argument " + args[i]);
            string name = args[i].Substring(2);
            int eq = name.IndexOf('=');
            if (eq >= 0) given[name.Substring(0, eq)] = name.Substring(eq + 1);
            else if (i + 1 < args.Length) given[name] = args[++i];
            else throw new ArgumentException("no value for " + args[i]);
        }
        Func<string, string> get = name =>
        {
            string value;
            return given.TryGetValue(name, out value) ? value : Environment.GetEnvironmentVariable("ESCAPE_" + name.ToUpperInvariant().Replace('-', '_'));
        };
        var s = new Settings { Role = (GameRole)Enum.Parse(typeof(GameRole), args[0], true) };
        var c = CultureInfo.InvariantCulture;
        string v;
        if ((v = get("port")) != null) s.Port = int.Parse(v, c);
        if ((v = get("discovery-port")) != null) s.DiscoveryPort = int.Parse(v, c);
        if ((v = get("broadcast")) != null) s.BroadcastAddress = v;
        if ((v = get("data")) != null) s.DataFolder = v;
        if ((v = get("device-id")) != null) s.DeviceId = v;
        if ((v = get("battery-level")) != null) s.BatteryLevel = float.Parse(v, c);
        if ((v = get("battery-status")) != null) s.BatteryStatus = (BatteryStatus)Enum.Parse(typeof(BatteryStatus), v, true);
        if ((v = get("wifi-connected")) != null) s.WifiConnected = bool.Parse(v);
        if ((v = get("wifi-level")) != null) s.WifiLevel = int.Parse(v, c);
        if ((v = get("max-volume")) != null) s.MaxVolume = int.Parse(v, c);
        if ((v = get("audio-outputs")) != null) s.AudioOutputs = v.Split(',');
        if ((v = get("pixel-format")) != null) s.PixelFormat = (EasyAR.Image.PixelFormat)Enum.Parse(typeof(EasyAR.Image.PixelFormat), v, true);
        return s;
    }
}
