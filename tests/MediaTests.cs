// Room videos, AR video sync, music, audio devices, sound effects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static Frames;

/// <summary>
/// Drives the game's media parts: room videos, AR video sync between phones and the server, the
/// music playlist, audio output device selection, and pooled sound effects. Most facts build one
/// role's scene in this process and step frames with Run. Facts that need other roles start the
/// example as a separate process with ExampleProcess and talk to it through its input and output
/// lines. The index n puts each fact on its own port pair, and Build and Start with the same n
/// reach the same server. Listen attaches a bare NetworkClient to the in-process server and records
/// every message of one id. Run and Until sleep between frames, so sockets and other processes keep
/// moving in real time.
/// </summary>
public class MediaTests
{
    // Ports 18000-18049 and 48000-48049: n picks a pair.
    static string Data() { return Path.Combine(Path.GetTempPath(), "media-tests", Guid.NewGuid().ToString("N")); }

    static void Build(string role, int n, string deviceId = "room-pc")
    {
        Host.Reset();
        // Settings are given as command-line arguments. For n = 3, that is port 18003 and
        // discovery port 48003.
        Scenes.Build(Settings.Parse(new[] { role, "--port", (18000 + n).ToString(), "--discovery-port", (48000 + n).ToString(), "--data", Data(), "--device-id", deviceId }));
    }

    static ExampleProcess Start(string role, int n, string deviceId = "room-pc")
    {
        // The same settings as Build, passed as ESCAPE_ environment variables to the separate
        // process.
        return new ExampleProcess(role, new Dictionary<string, string> {
            { "ESCAPE_PORT", (18000 + n).ToString() }, { "ESCAPE_DISCOVERY_PORT", (48000 + n).ToString() },
            { "ESCAPE_DATA", Data() }, { "ESCAPE_DEVICE_ID", deviceId } });
    }

    static void Run(float seconds, float dt = 0.05f)
    {
        // Frames advance by a fixed dt of game time. The 1e-4 tolerance stops float drift from
        // adding a frame, so 1 second at 0.05 is 20 frames, not 21.
        for (float t = 0; t < seconds - 1e-4f; t += dt) { Host.Frame(dt); Thread.Sleep(1); }
    }

    static T Find<T>(string name) where T : Component { return Scenes.Find(name).GetComponent<T>(); }

    /// <summary>
    /// Mono at 1000 samples per second, so 0.2 seconds is 200 samples.
    /// </summary>
    static AudioClip Clip(float seconds) { return AudioClip.Create("clip", (int)(seconds * 1000), 1, 1000, false); }

    // A client of the in-process server that records what arrives with the given id.
    static NetworkClient Listen<T>(int n, short id, List<T> got) where T : MessageBase, new()
    {
        var client = new NetworkClient();
        // The handler is registered before connecting so no message is missed. The 0.2 seconds of
        // frames after connecting let the connection settle before the caller sends.
        client.RegisterHandler(id, m => got.Add(m.ReadMessage<T>()));
        Until(() => NetworkServer.active, 5);
        client.Connect("127.0.0.1", 18000 + n);
        Until(() => client.isConnected, 5);
        Run(0.2f);
        return client;
    }

    // ---- room videos
    [Fact]
    public void RoomVideoCommandsReachClientsAndAClientsStopEndsTheVideo()
    {
        Build("server", 0);
        var screen = ControlScreenManager.Get();
        int starts = 0, ends = 0;
        screen.onVideoStart.AddListener(() => starts++);
        screen.onVideoEnd.AddListener(() => ends++);
        var got = new List<RoomVideoPlayMessage>();
        // got receives the play messages in order, so index 0, 1 and 2 are the intro start, the
        // stop and the outro start.
        var client = Listen(0, CustomMsgTypes.RoomVideoPlay, got);

        screen.SendStartIntroVideoMessage();
        Run(0.2f);
        Assert.Equal(RoomVideos.INTRO, got[0].video);
        Assert.True(got[0].play);
        Assert.Equal(1, starts);
        screen.SendStopVideoMessage();
        Run(0.2f);
        Assert.Equal(RoomVideos.NONE, got[1].video);
        Assert.False(got[1].play);
        Assert.Equal(1, ends);

        screen.SendStartOutroVideoMessage();
        // A stop reported by a client raises onVideoEnd a second time, though the screen itself
        // sent no stop.
        client.Send(CustomMsgTypes.RoomVideoStopped, new RoomVideoStoppedMessage());
        Run(0.2f);
        Assert.Equal(RoomVideos.OUTRO, got[2].video);
        Assert.Equal(2, ends);
    }

    [Fact]
    public void ASecondStartRaisesNoSecondVideoStart()
    {
        Build("server", 1);
        var screen = ControlScreenManager.Get();
        int starts = 0;
        screen.onVideoStart.AddListener(() => starts++);
        screen.SendStartIntroVideoMessage();
        // The outro start comes while the intro is still on, so only one onVideoStart is counted.
        screen.SendStartOutroVideoMessage();
        Assert.Equal(1, starts);
    }

    // ---- AR video sync, one phone in process, one in its own process
    [Fact]
    public void APhonesVideoStateReachesTheServerAndTheOtherPhoneFollows()
    {
        // Server, external phone and in-process client all use n = 2. The server's audio starts
        // when the external phone shows its video. The 2-second sleep lets that shared video run
        // before the in-process phone joins.
        using (var server = Start("server", 2))
        using (var phone = Start("client", 2))
        {
            Build("client", 2);
            Until(() => CustomNetworkManager.Instance.IsClientConnected(), 20);
            phone.WaitFor("RegisterHandler ClientVideoPlayer", 20);
            phone.Send("ClientVideoPlayer OnShow");
            server.WaitFor("AudioSource ServerVideoPlayer: playing ar-video-audio", 10);
            Thread.Sleep(2000);

            var video = Find<ClientVideoPlayer>("ClientVideoPlayer");
            video.OnShow();
            Until(() => video.player.time > 2.5, 1.5); // alone it would be near 0
            Assert.Equal(1f, video.videoMaterial.GetFloat("_Modifier")); // faded in

            // Moving the external phone's video to 18 seconds and waiting 1.5 seconds must bring
            // the server to report endedOnce=True.
            phone.Send("ClientVideoPlayer SetTime 18");
            Thread.Sleep(1500);
            Assert.Contains("endedOnce=True", server.Command("show ServerVideoPlayer", "ServerVideoPlayer"));
        }
    }

    [Fact]
    public void OnFirstTimeEndFiresOnceUntilAReset()
    {
        Build("server", 3);
        var server = ServerVideoPlayer.Get();
        int firsts = 0, ends = 0, starts = 0;
        server.onFirstTimeEnd.AddListener(() => firsts++);
        server.onEnd.AddListener(() => ends++);
        server.onStart.AddListener(() => starts++);
        // a phone's player on the host's own client, as the client scene builds it
        var go = new GameObject("ClientVideoPlayer");
        // The object stays inactive while its fields are filled, so the component's start-up on
        // activation already sees the player, clip, audio and material.
        go.SetActive(false);
        var video = go.AddComponent<ClientVideoPlayer>();
        video.player = go.AddComponent<UnityEngine.Video.VideoPlayer>();
        // A clip of length 4, so the first video end is due after about 4 seconds of frames.
        video.player.clip = UnityEngine.Video.VideoClip.Create("ar-video", 4);
        video.audioPlayer = go.AddComponent<AudioSource>();
        video.videoMaterial = new Material(Shader.Find("Video/Transparent"));
        go.SetActive(true);
        Until(() => CustomNetworkManager.Instance.IsClientConnected(), 5);

        video.OnShow();
        Run(2f);
        Assert.True(server.IsPlaying());
        Assert.Equal(1, starts);
        Run(2f);
        Assert.Equal(1, firsts);
        Run(1f);
        Assert.False(server.IsPlaying()); // the phone's end pauses the audio
        video.OnHide();
        // A second full play raises onEnd again but not onFirstTimeEnd. Only the room reset below
        // lets the next end count as a first again.
        video.OnShow();
        Run(4f);
        Assert.Equal(2, ends);
        Assert.Equal(1, firsts);
        EscapeRoomManager.Get().SendResetEscapeRoomMessage();
        video.OnHide();
        video.OnShow();
        Run(4f);
        Assert.Equal(2, firsts);

        video.OnShow();
        Run(2f);
        video.OnHide(); // paused a second back from where it was
        // The 0.9 to 1.1 range allows for the 0.05 frame step.
        Assert.InRange(video.player.time, 0.9, 1.1);
    }

    // ---- music
    [Fact]
    public void MusicFollowsThePlaylistTriggersAndStopsOnReset()
    {
        Build("server", 4);
        var room = EscapeRoomManager.Get();
        var music = ServerMusicPlayer.Get();
        // Resetting before starting gives a known playlist position, so music-1 comes up on player
        // 1 at full volume.
        room.SendResetEscapeRoomMessage();
        room.SendStartEscapeRoomMessage();
        Run(1f);
        Assert.Equal("music-1", music.audioPlayer1.clip.name);
        Assert.True(music.audioPlayer1.isPlaying);
        Assert.Equal(1f, music.audioPlayer1.volume, 2);

        // Audio from the server video player ducks the music to 0.3 within 3 seconds.
        Find<AudioSource>("ServerVideoPlayer").Play();
        Run(3f);
        Assert.Equal(0.3f, music.audioPlayer1.volume, 2);

        // Jumping half the escape time passes the next trigger. music-2 goes on player 1 while
        // music-1 moves to player 2 and fades to silence.
        TimeManager.Get().ModifyTime(Scenes.EscapeTime / 2);
        Run(0.5f);
        Assert.Equal("music-2", music.audioPlayer1.clip.name);
        Assert.Equal("music-1", music.audioPlayer2.clip.name);
        Assert.True(music.audioPlayer2.volume > 0.01f);
        Run(3f);
        Assert.Equal(0f, music.audioPlayer2.volume, 2);
        TimeManager.Get().ModifyTime(Scenes.EscapeTime / 3);
        Run(0.5f);
        Assert.Equal("music-3", music.audioPlayer1.clip.name); // on the player that still loops music-1
        Assert.True(music.audioPlayer1.time < 1f); // from its start

        room.SendResetEscapeRoomMessage();
        // The reset stops both players at once, with no frames run in between.
        Assert.False(music.audioPlayer1.isPlaying || music.audioPlayer2.isPlaying);
    }

    [Fact]
    public void APlaylistItemPastItsTriggerPlaysOnce()
    {
        Build("server", 5);
        var room = EscapeRoomManager.Get();
        var music = ServerMusicPlayer.Get();
        room.SendResetEscapeRoomMessage();
        room.SendStartEscapeRoomMessage();
        Run(2f);
        // Stopping and starting again keeps music-1 running. After 2 + 1 seconds its time is past
        // 2.5, so an item whose trigger has passed is not played again.
        room.SendStopEscapeRoomMessage();
        room.SendStartEscapeRoomMessage();
        Run(1f);
        Assert.Equal("music-1", music.audioPlayer1.clip.name);
        Assert.True(music.audioPlayer1.time > 2.5f); // never restarted
    }

    // ---- audio devices

    [Fact]
    public void TheMainScreensOutputsFillTheDropdownAndFollowTheServersSelection()
    {
        Build("server", 6);
        using (var screen = Start("main_screen", 6))
        {
            // Commands are sent only after this line appears, so the screen's scene is ready to
            // answer them.
            Until(() => screen.Output.Contains("Registering Time Manager"), 20);
            Assert.Contains("options=[\"Speakers\", \"Headphones\"]", screen.Command("show AudioDeviceDropdown", "Dropdown value="));

            // The mark is taken before selecting, so WaitFor matches only output lines that come
            // after it.
            int mark = screen.Mark;
            Assert.Equal("", Scenes.Execute("select AudioDeviceDropdown 1")); // the server's dropdown
            Assert.Contains("output 1 (Headphones)", screen.WaitFor("ControlledAudioSourceOutputDevice: output", 5, mark));
            Assert.Contains("Dropdown value=1", screen.Command("show AudioDeviceDropdown", "Dropdown value="));

            mark = screen.Mark;
            // A selection made on the screen's side must also reach its output device.
            screen.Send("select AudioDeviceDropdown 0");
            Assert.Contains("output 0 (Speakers)", screen.WaitFor("ControlledAudioSourceOutputDevice: output", 5, mark));
        }
    }

    [Fact]
    public void ReselectingTheCurrentDeviceSendsNothing()
    {
        Build("server", 7);
        var got = new List<AudioDeviceSelectedMessage>();
        var client = Listen(7, AudioDeviceSelectedMessage.MESSAGE_ID, got);
        // The rule checked is that a repeat of 1 sends nothing, so exactly Headphones then
        // Speakers must arrive.
        got.Clear(); // the speakers' registration may have sent the first selection
        var devices = AudioDeviceManager.Get();
        devices.SetAudioDevice(1);
        devices.SetAudioDevice(1);
        devices.SetAudioDevice(0); // a change after the repeat: what arrives before it shows whether the repeat sent
        Until(() => got.Count >= 2, 10);
        Run(0.2f);
        Assert.Equal(new[] { "Headphones", "Speakers" }, got.Select(m => m.audioDeviceName));

        // An unknown device name from a client leaves the selection at 0 and causes no new
        // message.
        client.Send(AudioDeviceSelectedMessage.MESSAGE_ID, new AudioDeviceSelectedMessage("Projector", "room-pc")); // not among the outputs
        Run(0.3f);
        Assert.Equal(0, devices.selectedOutputDeviceIdx);
        Assert.Equal(2, got.Count);
    }

    // ---- sound effects
    class Listener : ISFXListener
    {
        public List<string> calls = new List<string>();
        public void OnSFXStart(AudioSource source) { calls.Add("start"); }
        /// <summary>
        /// Update is recorded only once, so calls shows the order of start, update and end however
        /// many frames ran.
        /// </summary>
        public void OnSFXUpdate(AudioSource source, float time) { if (!calls.Contains("update")) calls.Add("update"); }
        public void OnSFXEnd(AudioSource source) { calls.Add("end"); }
    }

    [Fact]
    public void SoundEffectsPlayThroughPooledSourcesThatReportToTheirListener()
    {
        Host.Reset();
        var listener = new Listener();
        var first = SFXManager.Play(Clip(0.2f), 0.5f, 0f, listener);
        Run(0.5f);
        Assert.Equal(new[] { "start", "update", "end" }, listener.calls);
        // Once its clip ends, the source is deactivated and pooled, so the next Play hands back
        // the same source.
        Assert.False(first.gameObject.activeSelf);
        Assert.Same(first, SFXManager.Play(Clip(0.2f)));

        var steam = new GameObject("Steam").AddComponent<Steam>();
        var particles = steam.gameObject.AddComponent<ParticleSystem>();
        steam.steamSounds.Add(Clip(1f));
        steam.dischargeDelay = 0.5f;
        steam.Discharge();
        // The particles wait for dischargeDelay of 0.5 seconds: not running at 0.4, running at
        // 0.6.
        Run(0.4f);
        Assert.False(particles.isPlaying);
        Run(0.2f);
        Assert.True(particles.isPlaying);
        Assert.Same(steam.steamSounds[0], first.clip); // the pooled source again
        Assert.True(first.isPlaying);
    }

    [Fact]
    public void TheLaserGoesQuietWhileThePhoneIsDockedOrTheChatIsOpen()
    {
        Build("client", 8);
        var go = new GameObject("Laser");
        go.AddComponent<AudioSource>().clip = Clip(1f);
        var looper = go.AddComponent<VolumeLooper>();
        var laser = go.AddComponent<LaserVolumeController>();
        laser.volumeLooper = looper;
        laser.modifierSilent = 0.2f;
        // Client scene on n = 8. The laser starts at full volume before the phone is docked.
        Run(1f);
        Assert.Equal(1f, go.GetComponent<AudioSource>().volume, 2);
        PhotoManager.Get().DebugDock();
        Run(3f);
        Assert.Equal(0.2f, go.GetComponent<AudioSource>().volume, 2);
        PhotoManager.Get().DebugUndock();
        // Undocking while the chat opens keeps the modifier at 0.2. Only hiding the chat brings it
        // back to 1, and the source keeps playing throughout.
        ScannerManager.Get().ShowChat();
        Run(3f);
        Assert.Equal(0.2f, looper.modifier, 2);
        ScannerManager.Get().HideChat();
        Run(3f);
        Assert.True(go.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1f, looper.modifier, 2);
    }
}
