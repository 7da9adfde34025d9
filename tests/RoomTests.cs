// Room state, escape timer, clock sync, saved state and state displays through the example's scenes
// (the server is a host), bare clients and a client process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class RoomTests
{
    // Ports 18100-18149 and 48100-48149: n picks a pair.
    static string Data() { return Path.Combine(Path.GetTempPath(), "room-tests", Guid.NewGuid().ToString("N")); }

    static void Build(string role, int n, string data = null)
    {
        Host.Reset();
        Scenes.Build(Settings.Parse(new[] { role, "--port", (18100 + n).ToString(), "--discovery-port", (48100 + n).ToString(), "--data", data ?? Data() }));
        Host.Frame(0.05f); // starts the host
    }

    static void Do(string line) { Assert.Equal("", Scenes.Execute(line)); }

    static void Run(float seconds, float dt = 0.05f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += dt) { Host.Frame(dt); Thread.Sleep(2); }
    }

    // Real-time frames for the seconds, or until the condition holds (failing after them).
    static void RealTime(double seconds, Func<bool> until = null)
    {
        var clock = Stopwatch.StartNew();
        for (double last = 0, now; until == null ? clock.Elapsed.TotalSeconds < seconds : !until(); last = now)
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Thread.Sleep(10);
            Host.Frame((float)((now = clock.Elapsed.TotalSeconds) - last));
        }
    }

    static string Timer() { return Text("TimerTextManager/Minutes") + ":" + Text("TimerTextManager/Seconds"); }
    static int Seconds(string mmss) { return int.Parse(mmss.Split(':')[0]) * 60 + int.Parse(mmss.Split(':')[1]); }
    static string Text(string path) { return Scenes.Find(path).GetComponent<Text>().text; }

    // A bare client keeping every message of a type; returns once one came.
    static List<T> Bare<T>(int n, short type, out NetworkClient client) where T : MessageBase, new()
    {
        var got = new List<T>();
        client = new NetworkClient();
        client.RegisterHandler(type, m => got.Add(m.ReadMessage<T>()));
        client.Connect("127.0.0.1", 18100 + n);
        RealTime(10, () => got.Count > 0);
        return got;
    }

    // Commands reach the core objects and every client; a new connection gets the state; a
    // client's state message sets it; message 59 completes the room.
    [Fact]
    public void RoomStateReachesTheCoreObjectsAndEveryClient()
    {
        Build("server", 0);
        int completed = 0;
        EscapeRoomManager.Get().onEscapeRoomCompleted.AddListener(() => completed++);
        Do("EscapeRoomManager SendStartEscapeRoomMessage");
        RealTime(0.3); // the host's client handles its timer broadcast a frame later: one change a frame
        NetworkClient client;
        var states = Bare<EscapeRoomStateMessage>(0, EscapeRoomStateMessage.MESSAGE_ID, out client);
        Assert.Equal(EscapeRoomState.PLAYING, states[0].escapeRoomState);
        foreach (var command in new[] { "Stop", "Start", "Failed", "Reset" })
        {
            Do("EscapeRoomManager Send" + command + "EscapeRoomMessage");
            RealTime(0.3);
            var state = EscapeRoomManager.Get().state;
            Assert.Equal(state, states.Last().escapeRoomState);
            Assert.Equal(state != EscapeRoomState.PLAYING, TimeManager.Get().IsPaused());
        }
        client.Send(EscapeRoomStateMessage.MESSAGE_ID, new EscapeRoomStateMessage { escapeRoomState = EscapeRoomState.PLAYING });
        RealTime(5, () => EscapeRoomManager.Get().state == EscapeRoomState.PLAYING);
        Do("EscapeRoomManager SendCompleteEscapeRoom"); // message 59, from the host's own client
        RealTime(5, () => states.Last().escapeRoomState == EscapeRoomState.COMPLETED);
        Assert.Equal(1, completed);
    }

    [Fact]
    public void AStateMessageWithTheCurrentStateChangesNothing()
    {
        Build("server", 1);
        Do("TimeManager ModifyTime -60");
        Do("TimeModificationTracker AddModification -1");
        NetworkClient client;
        var states = Bare<EscapeRoomStateMessage>(1, EscapeRoomStateMessage.MESSAGE_ID, out client);
        client.Send(EscapeRoomStateMessage.MESSAGE_ID, new EscapeRoomStateMessage { escapeRoomState = EscapeRoomState.CLEARED });
        RealTime(0.5);
        Assert.Equal(-60f, TimeManager.Get().timeModifier);
        Assert.Equal(new[] { -1 }, Object.FindObjectOfType<TimeModificationTracker>().modifications);
        Assert.Single(states);
    }

    // Start, stop, ModifyTime, reset; the timer goes to clients on connection and change.
    [Fact]
    public void EscapeTimerCountsDownHoldsShiftsAndReachesClients()
    {
        Build("server", 2);
        NetworkClient client;
        var updates = Bare<EscapeTimerUpdateMessage>(2, CustomMsgTypes.EscapeTimerUpdate, out client);
        Do("EscapeRoomManager SendStartEscapeRoomMessage");
        Run(2.5f);
        Assert.Equal("59:58", Timer());
        Do("EscapeRoomManager SendStopEscapeRoomMessage");
        Run(2f);
        Assert.Equal("59:58", Timer());
        Do("TimeManager ModifyTime -60");
        Assert.Equal("60:58", Timer());
        RealTime(5, () => updates.Last().timeModifier == -60f && updates.Last().syncedPausedSince == TimeManager.Get().syncedPausedSince);
        Do("TimeModificationTracker AddModification -1");
        Do("TimeModificationTracker AddModification 3");
        Assert.Equal("  <color=#531e14>-1</color>  <color=#295314>3</color> = <color=#295314>2</color>", Text("TimeModificationTracker/Text"));
        Do("EscapeRoomManager SendResetEscapeRoomMessage");
        Run(1f);
        Assert.Equal("60:00", Timer());
    }

    // On a role whose time-over does not fail the room: once per running out.
    [Fact]
    public void OnTimeOverFiresOnce()
    {
        Build("controller", 3);
        int over = 0;
        TimeManager.Get().onTimeOver.AddListener(() => over++);
        Do("TimeManager ModifyTime 3599");
        Do("EscapeRoomManager SendStartEscapeRoomMessage");
        Run(3f);
        Assert.Equal(1, over);
        Assert.Equal("00:00", Timer());
        Do("TimeManager ModifyTime -4"); // two seconds given back, then over again
        Run(3f);
        Assert.Equal(2, over);
    }

    // A client process counts down on the server's clock, a minute ahead of its own; its
    // DisableWhenConnected goes inactive. The older version's pair sends the host's clock on
    // connection and every syncTimeout seconds; its Timer counts down on the server.
    [Fact]
    public void ClientsCountDownOnTheServersClock()
    {
        Build("server", 4);
        Run(60f, 0.5f);
        using (var client = new ExampleProcess("client", new Dictionary<string, string> {
            { "ESCAPE_PORT", "18104" }, { "ESCAPE_DISCOVERY_PORT", "48104" }, { "ESCAPE_DATA", Data() } }))
        {
            RealTime(30, () => client.Output.Contains("Registering Time Manager"));
            Do("EscapeRoomManager SendStartEscapeRoomMessage");
            RealTime(1.5);
            Assert.Contains("DisableWhenConnected (inactive)", client.Command("show DisableWhenConnected", "DisableWhenConnected"));
            var shown = Regex.Matches(client.Command("show TimerTextManager", "Seconds"), "Text=\"(\\d+)\"");
            RealTime(0.05);
            Assert.InRange(Seconds(Timer()) - Seconds(shown[0].Groups[1] + ":" + shown[1].Groups[1]), -1, 1);
        }

        Host.Reset();
        new GameObject("RoleManager").AddComponent<RoleManager>().role = GameRole.SERVER;
        new GameObject("CustomNetworkManager").AddComponent<CustomNetworkManager>().networkPort = 18108;
        var sync = new GameObject("TimeSynchronizationManager");
        var syncTime = sync.AddComponent<SyncTimeManager>();
        sync.AddComponent<TimeSynchronizationManager>();
        var timer = sync.AddComponent<Timer>(); // the older version's countdown, on the server
        timer.countdownSeconds = 60f;
        Run(1f);
        NetworkClient bare;
        var times = Bare<TimeMessage>(8, TimeMessage.MESSAGE_ID, out bare);
        Run(4.5f);
        Assert.Equal(3, times.Count);
        Assert.InRange(times[2].time - times[1].time, 1.9f, 2.1f);
        Assert.InRange(syncTime.time - Time.time, -0.1f, 0.1f);
        Assert.InRange(timer.Timeleft, 60f - Time.time - 0.1f, 60f - Time.time + 0.1f);
    }

    // Saved state; the main screen on the server's data folder (PlayerPrefs are the machine's).
    [Fact]
    public void ARestartRestoresTheRoomWithTheTimerShiftedByTheDowntime()
    {
        string data = Data();
        Build("server", 5, data);
        Do("EscapeRoomManager SendStartEscapeRoomMessage");
        Do("TimeManager ModifyTime 30");
        ChatManager.Get().SendChatMessage("Before the restart", ChatMessage.SenderType.FATHER, false);
        AudioDeviceManager.Get().SetAudioDevice(1);
        Run(0.95f); // its last frame saves
        float left = TimeManager.Get().GetModifiedTimeLeft();
        var down = Stopwatch.StartNew();
        Host.Reset();
        Thread.Sleep(2000);
        Build("server", 5, data);
        double downtime = down.Elapsed.TotalSeconds + 0.05; // and the frame that Build runs
        Assert.Equal(EscapeRoomState.PLAYING, EscapeRoomManager.Get().state);
        Assert.InRange(TimeManager.Get().GetModifiedTimeLeft(), left - downtime - 0.1, left - downtime + 0.1);
        Assert.Equal(new[] { "Before the restart" }, ChatManager.Get().ChatHistory.Select(m => m.Message));
        Assert.Equal(1, AudioDeviceManager.Get().selectedOutputDeviceIdx);

        Build("main_screen", 5, data);
        Run(0.2f);
        Assert.Equal(1, Object.FindObjectOfType<ControlledAudioSourceOutputDevice>().outputDriverID);
        Assert.Equal(1, Object.FindObjectOfType<AudioDeviceDropdown>().dropdown.value);
    }

    [Fact]
    public void RestoreSkipsAPartialSetOfTimerKeys()
    {
        Host.Reset();
        Host.PersistentDataPath = Data();
        foreach (var key in new[] { "SyncedTime", "SyncedStartTime", "TotalPaused", "SyncedPausedSince", "Modifier" })
            PlayerPrefs.SetFloat("EscapeTimer" + key, -500f); // no EscapeTimerRealStoreTime
        PlayerPrefs.SetString("EscapeRoomState", "PAUSED");
        PlayerPrefs.Save();
        Build("server", 6, Host.PersistentDataPath);
        Assert.Equal("60:00", Timer());
        Assert.Equal(EscapeRoomState.PAUSED, EscapeRoomManager.Get().state);
    }

    // State displays, with a GameObjectStatusLogger on a state object.
    [Fact]
    public void StateDisplaysFollowTheRoom()
    {
        Build("server", 7);
        Scenes.Find("GameStateShower/Completed").AddComponent<GameObjectStatusLogger>();
        var logged = new List<string>();
        Application.LogCallback log = (text, trace, type) => { if (text.StartsWith("Completed")) lock (logged) logged.Add(text); };
        Application.logMessageReceivedThreaded += log;
        try
        {
            var shower = Object.FindObjectOfType<EscapeRoomStateShower>();
            foreach (var step in new[] { "Start Start", "Stop Paused", "Complete Completed", "Failed Failed", "Reset Reset" })
            {
                Do("EscapeRoomManager Send" + step.Split(' ')[0] + "EscapeRoomMessage");
                Host.Frame(0.05f);
                string state = EscapeRoomManager.Get().state.ToString();
                Assert.Equal(state, shower.field.text);
                Assert.Equal(typeof(EscapeRoomStateShower).GetField(state.ToLower() + "Color").GetValue(shower), shower.field.color);
                Assert.Equal(new[] { step.Split(' ')[1] }, Scenes.Find("GameStateShower").transform.Cast<Transform>()
                    .Where(t => t.gameObject.activeSelf).Select(t => t.name));
            }
        }
        finally { Application.logMessageReceivedThreaded -= log; }
        Assert.Equal(new[] { "Completed was enabled", "Completed was disabled" }, logged);
    }
}
