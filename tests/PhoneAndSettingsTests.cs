// Vibration and shakes, phone status, file log, app settings and frame rate,
// on the stand-in phone: the roles' scenes from the example's builder, single components as it builds them.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Frames;

/// <summary>
/// Each test begins with Host.Reset, and each Build passes its own n and a fresh temp data folder,
/// so scene objects, ports and files of one test do not reach another.
/// </summary>
public class PhoneAndSettingsTests
{
    // Ports 18050-18099 and 48050-48099: n picks a pair.
    static string Data() { return Path.Combine(Path.GetTempPath(), "phone-tests", Guid.NewGuid().ToString("N")); }

    static void Build(string role, int n, params string[] more)
    {
        Host.Reset();
        // Both ports are offset by n: n = 1 gives 18051 and 48051; the extra arguments follow the
        // fixed ones.
        var args = new[] { role, "--port", (18050 + n).ToString(), "--discovery-port", (48050 + n).ToString(), "--data", Data() };
        Scenes.Build(Settings.Parse(args.Concat(more).ToArray()));
    }

    static T Find<T>(string name) where T : Component { return Scenes.Find(name).GetComponent<T>(); }

    static T Make<T>() where T : Component
    {
        // A RoleManager with the CLIENT role is created before the component, giving it a client
        // role without building a scene.
        new GameObject("RoleManager").AddComponent<RoleManager>().role = GameRole.CLIENT;
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    static void Run(float seconds, float dt = 0.02f)
    {
        // The margin stops float drift from adding a frame: with dt 0.02, Run(0.06f) stops once t
        // nears 0.06, giving three frames, not four.
        for (float t = 0; t < seconds - 1e-4f; t += dt) Host.Frame(dt);
    }

    [Fact]
    public void EffectsVibrateThePhoneAfterADelayAndShakeEveryShaker()
    {
        Build("client", 0);
        var shaken = Find<Shaker>("ScannerManager").transform;
        // One frame lets the components start before the log is cleared, so only the effects below
        // are counted.
        Host.Frame(0.02f);
        StandInPhone.VibratorLog.Clear();

        Scenes.Execute("EffectsManager VibrateStrong");
        // Nothing by 0.06 s and the 100 ms vibration by 0.12 s, so its delay falls between the
        // two.
        Run(0.06f);
        Assert.Empty(StandInPhone.VibratorLog);
        Run(0.06f);
        Assert.Equal(new[] { "vibrate(100)" }, StandInPhone.VibratorLog);

        Scenes.Execute("EffectsManager ShakeAllUp");
        Host.Frame(0.03f);
        Assert.True(shaken.localPosition.y > 0.05f);
        // ShakeAllUp moves the shaker along y only.
        Assert.Equal(0f, shaken.localPosition.x);
        Run(0.5f);
        // Unity's Vector3 equality allows a tiny tolerance, so this holds once the shake has
        // settled.
        Assert.True(shaken.localPosition == Vector3.zero);
    }

    [Fact]
    public void ADelayedVibrationWaitsItsDelay()
    {
        Host.Reset();
        new GameObject("VibrationManager").AddComponent<VibrationManager>();
        Host.Frame(0.02f);
        VibrationManager.DelayedVibrate(0.5f, 200);
        // Both calls share one delay and the log keeps their call order.
        VibrationManager.DelayedVibrate(0.5f, new long[] { 0, 100 });
        Run(0.4f);
        Assert.Empty(StandInPhone.VibratorLog);
        Run(0.2f);
        Assert.Equal(new[] { "vibrate(200)", "vibrate([0, 100], -1)" }, StandInPhone.VibratorLog); // -1: the pattern plays once
    }

    // The phone's status bar, with a server process that runs, then stops.
    [Fact]
    public void PhoneStatusShowsWifiConnectionAndBatteryAndSetsTheVolume()
    {
        Build("client", 1, "--battery-level", "0.5", "--battery-status", "Charging", "--wifi-level", "2", "--max-volume", "15");
        var wifi = Find<Image>("NetworkStatusIndicator");
        var battery = Find<Battery>("Battery");
        // The server process uses the same ports as Build("client", 1), so the client can find it;
        // disposing it ends the process.
        using (var server = new ExampleProcess("server", new Dictionary<string, string> {
            { "ESCAPE_PORT", "18051" }, { "ESCAPE_DISCOVERY_PORT", "48051" }, { "ESCAPE_DATA", Data() } }))
        {
            Until(() => wifi.color == Color.green, 20);
            Assert.Equal("wifi-2", wifi.sprite.name);
            // A battery level of 0.5 gives an indicator height of 50.
            Assert.Equal(50f, battery.indicator.sizeDelta.y);
            Assert.Equal("battery-charging", battery.status.sprite.name);
            Scenes.Execute("AndroidPhoneManager TrySetMaxVolume");
            Assert.Equal(15, StandInPhone.Volume);
        }
        // With the server gone, the indicator turns red within 10 seconds.
        Until(() => wifi.color == Color.red, 10);

        StandInPhone.WifiConnected = false;
        StandInPhone.BatteryStatus = BatteryStatus.Full;
        // The sprites follow the changed readings within 2.1 seconds of frames.
        Run(2.1f);
        Assert.Equal("wifi-none", wifi.sprite.name);
        Assert.Equal("battery-full", battery.status.sprite.name);
        StandInPhone.BatteryStatus = BatteryStatus.Discharging;
        Run(2.1f);
        Assert.Equal("battery-discharging", battery.status.sprite.name);
    }

    [Fact]
    public void HalfVolumeOfAnOddMaximumRoundsDown()
    {
        Host.Reset();
        var phone = Make<AndroidPhoneManager>();
        StandInPhone.MaxVolume = 9;
        phone.TrySetHalfVolume();
        // Half of 9 is 4.5, set as 4.
        Assert.Equal(4, StandInPhone.Volume);
    }

    [Fact]
    public void WifiReadingIsCachedForMaxNetworkStatusCacheAge()
    {
        Host.Reset();
        var phone = Make<AndroidPhoneManager>();
        Host.Frame(0.1f);
        Assert.True(phone.IsWifiConnected());
        Assert.Equal(3, phone.GetWifiLevel());
        StandInPhone.WifiConnected = false;
        StandInPhone.WifiLevel = 1;
        // Readings are first taken at 0.1 s; by 0.9 s the old values still show, by 1.2 s the new
        // ones do, so the cache age lies between 0.8 and 1.1 seconds.
        Run(0.8f, 0.1f);
        Assert.True(phone.IsWifiConnected());
        Assert.Equal(3, phone.GetWifiLevel());
        Run(0.3f, 0.1f);
        Assert.False(phone.IsWifiConnected());
        Assert.Equal(1, phone.GetWifiLevel());
    }

    static string WaitForFile(string path, string text)
    {
        // Up to 50 checks 100 ms apart, about five seconds; the sleep runs only after a failed
        // check, and a missing file reads as empty.
        for (int i = 0; i < 50; i++, Thread.Sleep(100))
        {
            var content = File.Exists(path) ? File.ReadAllText(path) : "";
            if (content.Contains(text)) return content;
        }
        throw new TimeoutException(text + " not in " + path);
    }

    [Fact]
    public void LogManagerWritesEveryLineToTheRolesFile()
    {
        Build("server", 2);
        var log = Find<LogManager>("LogManager");
        // Persistent data folder, then log, then a folder named for the current day, then a file
        // prefix holding the role in capitals.
        var folder = Path.Combine(Host.PersistentDataPath, "log", DateTime.Now.ToString("yyyy-MM-dd"), "dorteza-ar-escape-SERVER-");
        Assert.Matches("^" + Regex.Escape(folder) + @"\d{4}-\d\d-\d\d_\d{6}\.log$", log.fullLogFileName);

        Debug.Log("a line");
        Debug.LogWarning("a warning");
        // Waits for the warning, which is logged after the info line, and so holds the whole
        // content.
        var content = WaitForFile(log.fullLogFileName, "a warning");
        Assert.Contains("[INFO] a line(PhoneAndSettingsTests:LogManagerWritesEveryLineToTheRolesFile())\r\n", content);
        // Header lines end with \r\n while the warning's stack trace that follows uses \n.
        Assert.Contains("[WARN] a warning(UnityEngine.Debug:LogWarning(Object))\r\nUnityEngine.Debug:LogWarning(Object)\nPhoneAndSettingsTests:", content);
    }

    [Fact]
    public void QuittingEndsTheLogWriterAfterItsLastLine()
    {
        var data = Data();
        using (var client = new ExampleProcess("client", new Dictionary<string, string> {
            { "ESCAPE_PORT", "18054" }, { "ESCAPE_DISCOVERY_PORT", "48054" }, { "ESCAPE_DATA", data } }))
        {
            client.WaitFor("Determined full log file path", 20);
            // The client must end by itself within 10 seconds.
            Assert.True(client.EndsWithin(10));
        }
        var lines = File.ReadAllLines(Directory.GetFiles(Path.Combine(data, "log"), "*.log", SearchOption.AllDirectories).Single());
        // The last info line of the only log file must be the engine's quit message.
        Assert.Contains("EasyAR engine: quit", lines.Last(l => l.Contains("[INFO]"))); // logged as the player quits
    }

    [Fact]
    public void LogKeepsLinesThatFailedToWrite()
    {
        Host.Reset();
        var data = Host.PersistentDataPath = Data();
        var go = new GameObject("LogManager");
        // The object stays inactive until the file name format and the role are set, so the
        // LogManager starts with both.
        go.SetActive(false);
        var log = go.AddComponent<LogManager>();
        // Quoted text in a date format is literal, so the file name holds the word fixed in place
        // of a timestamp.
        log.logFileNameDateTimeFormat = "'fixed'";
        var blocked = Path.Combine(data, "log", DateTime.Now.ToString("yyyy-MM-dd"), "dorteza-ar-escape-CLIENT-fixed.log");
        Directory.CreateDirectory(blocked); // a folder where the file should be: every write fails
        new GameObject("RoleManager").AddComponent<RoleManager>().role = GameRole.CLIENT;
        go.SetActive(true);

        Debug.Log("kept line");
        // Writes to the folder fail while it exists; once it is deleted, the kept line and the
        // write-error warning must still reach the file.
        Thread.Sleep(400);
        Directory.Delete(blocked);
        var content = WaitForFile(blocked, "kept line");
        Assert.Contains("[WARN] Error while writing log file", content);
    }

    [Fact]
    public void GeneralSettingsAndFrameRateApplyPerRole()
    {
        Build("client", 3);
        // Set before the first frame, so the settings apply with the cursor hidden.
        Find<GeneralSettings>("GeneralSettings").showCursor = false;
        Host.Frame(0.02f);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.False(Cursor.visible);
        Assert.True(Application.runInBackground);
        Assert.Equal(30, Application.targetFrameRate);

        Scenes.Execute("FPSManager OverrideFPS 60");
        Assert.Equal(60, Application.targetFrameRate);
        Scenes.Execute("FPSManager RemoveOverrideFPS");
        Assert.Equal(30, Application.targetFrameRate);
        RoleManager.instance.role = GameRole.SERVER;
        Scenes.Execute("FPSManager OverrideFPS 45");
        Scenes.Execute("FPSManager RemoveOverrideFPS");
        // On the client, removing the override restores 30; on the server, 45 stays.
        Assert.Equal(45, Application.targetFrameRate); // the server's stays as it is

        // PageUp and End set the time scale to 1.25 and 10, PageDown and Home back to 1.
        foreach (var (key, scale) in new[] { ("PageUp", 1.25f), ("PageDown", 1f), ("End", 10f), ("Home", 1f) })
        {
            Scenes.Execute("key " + key);
            Host.Frame(0.02f);
            Assert.Equal(scale, Time.timeScale);
        }
        Host.IsDebugBuild = false;
        // Without a debug build, End leaves the time scale at 1; finally restores the flag even if
        // the command throws.
        try { Scenes.Execute("key End"); Host.Frame(0.02f); }
        finally { Host.IsDebugBuild = true; }
        Assert.Equal(1f, Time.timeScale);

        Assert.False(Host.QuitRequested);
        Scenes.Execute("key Escape");
        Host.Frame(0.02f);
        Assert.True(Host.QuitRequested);
    }
}
