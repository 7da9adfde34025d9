// Jobs 1-4 and 25: room state, escape timer, clock sync, saved state and state displays, through the
// example's scenes (the server role is a host) with a bare network client, and a client process.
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

public class RoomTests
{
    // Ports 18100-18149 and 48100-48149: n picks a pair.
    static string Data() { return Path.Combine(Path.GetTempPath(), "room-tests", Guid.NewGuid().ToString("N")); }

    static void Build(string role, int n, string data = null)
    {
        Host.Reset();
        Scenes.Build(Settings.Parse(new[] { role, "--port", (18100 + n).ToString(), "--discovery-port", (48100 + n).ToString(), "--data", data ?? Data() }));
    }

    static void Do(string line) { Assert.Equal("", Scenes.Execute(line)); }

    static void Run(float seconds, float dt = 0.05f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += dt) { Host.Frame(dt); Thread.Sleep(2); }
    }

    // Frames in real time for the given seconds, or until the condition holds (failing after them).
    static void RealTime(double seconds, Func<bool> until = null)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (until == null ? clock.Elapsed.TotalSeconds < seconds : !until())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Thread.Sleep(10);
            double now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)(now - last));
            last = now;
        }
    }

    static string Timer() { return Text("TimerTextManager/Minutes") + ":" + Text("TimerTextManager/Seconds"); }
    static string Text(string path) { return Scenes.Find(path).GetComponent<Text>().text; }

    // A bare client that keeps every message of a type.
    static List<T> Listen<T>(NetworkClient client, short type) where T : MessageBase, new()
    {
        var got = new List<T>();
        client.RegisterHandler(type, m => got.Add(m.ReadMessage<T>()));
        return got;
    }

    static List<EscapeRoomStateMessage> ConnectForStates(int n, out NetworkClient client)
    {
        client = new NetworkClient();
        var states = Listen<EscapeRoomStateMessage>(client, EscapeRoomStateMessage.MESSAGE_ID);
        client.Connect("127.0.0.1", 18100 + n);
        RealTime(10, () => states.Count == 1); // the state on connection
        return states;
    }

    // Job 1: each command reaches the core objects and every client; a client's state message sets
    // the state; a client's message 59 completes the room and raises onEscapeRoomCompleted.
    [Fact]
    public void RoomStateReachesTheCoreObjectsAndEveryClient()
    {
        Build("server", 0);
        int completed = 0;
        EscapeRoomManager.Get().onEscapeRoomCompleted.AddListener(() => completed++);
        Do("EscapeRoomManager SendStartEscapeRoomMessage");
        NetworkClient client;
        var states = ConnectForStates(0, out client);
        Assert.Equal(EscapeRoomState.PLAYING, states[0].escapeRoomState);
        foreach (var command in new[] { "Stop", "Start", "Failed", "Reset" })
        {
            Do("EscapeRoomManager Send" + command + "EscapeRoomMessage");
            var state = EscapeRoomManager.Get().state;
            RealTime(5, () => states.Last().escapeRoomState == state);
            Assert.Equal(state != EscapeRoomState.PLAYING, TimeManager.Get().IsPaused());
        }
        client.Send(EscapeRoomStateMessage.MESSAGE_ID, new EscapeRoomStateMessage { escapeRoomState = EscapeRoomState.PLAYING });
        RealTime(5, () => EscapeRoomManager.Get().state == EscapeRoomState.PLAYING);
        Assert.False(TimeManager.Get().IsPaused());
        Do("EscapeRoomManager SendCompleteEscapeRoom"); // message 59, sent by the host's own client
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
        var states = ConnectForStates(1, out client);
        client.Send(EscapeRoomStateMessage.MESSAGE_ID, new EscapeRoomStateMessage { escapeRoomState = EscapeRoomState.CLEARED });
        RealTime(0.5);
        Assert.Equal(-60f, TimeManager.Get().timeModifier);
        Assert.Equal(new[] { -1 }, Scenes.Find("TimeModificationTracker").GetComponent<TimeModificationTracker>().modifications);
        Assert.Single(states);
    }

    // Job 2: start counts down, stop holds, ModifyTime shifts it, reset leaves the full time paused;
    // the server sends the timer on connection and on change; the tracker lists changes and total.
    [Fact]
    public void EscapeTimerCountsDownHoldsShiftsAndReachesClients()
    {
        Build("server", 2);
        var client = new NetworkClient();
        var updates = Listen<EscapeTimerUpdateMessage>(client, CustomMsgTypes.EscapeTimerUpdate);
        client.Connect("127.0.0.1", 18102);
        RealTime(10, () => updates.Count > 0);
        Do("EscapeRoomManager SendStartEscapeRoomMessage");
        Run(2.5f);
        Assert.Equal("59:58", Timer());
        Do("EscapeRoomManager SendStopEscapeRoomMessage");
        Run(2f);
        Assert.Equal("59:58", Timer());
        Do("TimeManager ModifyTime -60");
        Assert.Equal("60:58", Timer());
        Run(0.3f);
        var tm = TimeManager.Get();
        var last = updates.Last();
        Assert.Equal(new[] { tm.syncedStartTime, tm.syncedPausedSince, tm.totalPausedTime, -60f },
            new[] { last.syncedStartTime, last.syncedPausedSince, last.totalPausedTime, last.timeModifier });
        Do("TimeModificationTracker AddModification -1");
        Do("TimeModificationTracker AddModification 3");
        Assert.Equal("  <color=#531e14>-1</color>  <color=#295314>3</color> = <color=#295314>2</color>", Text("TimeModificationTracker/Text"));
        Do("EscapeRoomManager SendResetEscapeRoomMessage");
        Run(1f);
        Assert.Equal("60:00", Timer());
    }

    // On a role whose time-over is not wired to fail the room: once per running out, every frame after.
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

    // Job 3: a client process counts down on the server's clock (a minute ahead of its own), and its
    // DisableWhenConnected object goes inactive. Then the older version's pair: TimeSynchronizationManager
    // has SyncTimeManager send the host's clock on connection and every syncTimeout seconds.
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
            var shown = Regex.Match(client.Command("show TimerTextManager", "Seconds"), "Minutes \\(active\\) Text=\"(\\d+)\"[^\\n]*\\n *Seconds \\(active\\) Text=\"(\\d+)\"");
            RealTime(0.05);
            Assert.InRange(TimeSpan.Parse("00:" + Timer()).TotalSeconds - TimeSpan.Parse("00:" + shown.Groups[1] + ":" + shown.Groups[2]).TotalSeconds, -1, 1);
        }

        Host.Reset();
        new GameObject("RoleManager").AddComponent<RoleManager>().role = GameRole.SERVER;
        new GameObject("CustomNetworkManager").AddComponent<CustomNetworkManager>().networkPort = 18105;
        var sync = new GameObject("TimeSynchronizationManager");
        var syncTime = sync.AddComponent<SyncTimeManager>();
        sync.AddComponent<TimeSynchronizationManager>();
        Run(1f);
        var bare = new NetworkClient();
        var times = Listen<TimeMessage>(bare, TimeMessage.MESSAGE_ID);
        bare.Connect("127.0.0.1", 18105);
        RealTime(10, () => times.Count == 1);
        Assert.InRange(times[0].time, 1f, Time.time);
        Run(4.5f);
        Assert.Equal(3, times.Count);
        Assert.InRange(times[2].time - times[1].time, 1.9f, 2.1f);
        Assert.InRange(syncTime.time - Time.time, -0.1f, 0.1f);
    }

    // Job 4: the server saves each second; after a restart it comes back with the room state, chat
    // and audio device, the timer shifted by the downtime. The main screen on the same data folder
    // (PlayerPrefs are the machine's) restores the audio device.
    [Fact]
    public void ARestartRestoresTheRoomWithTheTimerShiftedByTheDowntime()
    {
        string data = Data();
        Build("server", 5, data);
        Do("EscapeRoomManager SendStartEscapeRoomMessage");
        Do("TimeManager ModifyTime 30");
        ChatManager.Get().SendChatMessage("Before the restart", ChatMessage.SenderType.FATHER, false);
        AudioDeviceManager.Get().SetAudioDevice(1);
        Run(1f); // its last frame saves
        float left = TimeManager.Get().GetModifiedTimeLeft();
        var down = Stopwatch.StartNew();
        Host.Reset();
        Thread.Sleep(2000);
        Build("server", 5, data);
        double downtime = down.Elapsed.TotalSeconds;
        Host.Frame(0.01f);
        Assert.Equal(EscapeRoomState.PLAYING, EscapeRoomManager.Get().state);
        Assert.InRange(TimeManager.Get().GetModifiedTimeLeft(), left - downtime - 0.1, left - downtime);
        Assert.Equal(new[] { "Before the restart" }, ChatManager.Get().ChatHistory.Select(m => m.Message));
        Assert.Equal(1, AudioDeviceManager.Get().selectedOutputDeviceIdx);

        Build("main_screen", 5, data);
        Run(0.2f);
        Assert.Equal(1, Scenes.Find("ControlledAudioSourceOutputDevice").GetComponent<ControlledAudioSourceOutputDevice>().outputDriverID);
        Assert.Equal(1, Scenes.Find("AudioDeviceDropdown").GetComponent<Dropdown>().value);
    }

    [Fact]
    public void RestoreSkipsAPartialSetOfTimerKeys()
    {
        string data = Data();
        Host.Reset();
        Host.PersistentDataPath = data;
        foreach (var key in new[] { "SyncedTime", "SyncedStartTime", "TotalPaused", "SyncedPausedSince", "Modifier" })
            PlayerPrefs.SetFloat("EscapeTimer" + key, -500f); // no EscapeTimerRealStoreTime
        PlayerPrefs.SetString("EscapeRoomState", "PAUSED");
        PlayerPrefs.Save();
        Build("server", 6, data);
        Host.Frame(0.05f);
        Assert.Equal("60:00", Timer());
        Assert.Equal(EscapeRoomState.PAUSED, EscapeRoomManager.Get().state);
    }

    // Job 25: GameStateShower keeps one state object active, EscapeRoomStateShower names the state in
    // its colour, a GameObjectStatusLogger on a state object logs its changes.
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
            var shower = Scenes.Find("EscapeRoomStateShower").GetComponent<EscapeRoomStateShower>();
            var objects = Scenes.Find("GameStateShower").transform;
            foreach (var step in new[] { "Start Start", "Stop Paused", "Complete Completed", "Failed Failed", "Reset Reset" })
            {
                var names = step.Split(' ');
                Do("EscapeRoomManager Send" + names[0] + "EscapeRoomMessage");
                Host.Frame(0.05f);
                var state = EscapeRoomManager.Get().state;
                Assert.Equal(state.ToString(), shower.field.text);
                Assert.Equal(typeof(EscapeRoomStateShower).GetField(state.ToString().ToLower() + "Color").GetValue(shower), shower.field.color);
                Assert.Equal(new[] { names[1] }, objects.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            }
        }
        finally { Application.logMessageReceivedThreaded -= log; }
        Assert.Equal(new[] { "Completed was enabled", "Completed was disabled" }, logged);
    }
}
