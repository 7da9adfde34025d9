// The host's part: builds each role's scene as Unity's player loads it (objects inactive while they
// are wired, then activated in order), with blank placeholder clips and images.
using System.Collections.Generic;
using System.Linq;
using AudioStream;
using EasyAR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public static partial class Scenes
{
    // The camera's test pattern: PatternWidth x PatternHeight, four quadrants, see TestPattern.
    public const int PatternWidth = 1280, PatternHeight = 720;
    /// <summary>
    /// EscapeTime is given to TimeManager.totalEscapeTime and used for the music triggers.
    /// VideoLength gives the video clip and its audio clips the same length.
    /// </summary>
    public const float EscapeTime = 3600f, VideoLength = 20f;

    /// <summary>
    /// Holds the objects that Root has made since the last Activate. Manager searches only this
    /// list, and Activate empties it.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// An inactive holder whose children serve as templates; roles copy them with Instantiate.
    /// </summary>
    static Transform prefabs;

    // Builds the role's whole scene: the bootstrap objects and one frame, then the role's objects, activated.
    public static void Build(Settings s)
    {
        // Clears anything left over from an earlier build before the bootstrap objects are added.
        roots.Clear();
        // Settings go into the static hooks before any component is added, so components see them
        // from their first callbacks.
        Apply(s);
        Root("RoleManager").AddComponent<RoleManager>();
        Root("RoleSetter").AddComponent<RoleSetter>().role = s.Role;
        // The bootstrap objects are activated and one frame is run before any other object exists,
        // so RoleManager and RoleSetter have run when the role's objects wake.
        Activate();
        Host.Frame(1f / 60f);

        var holder = new GameObject("Prefabs"); // inactive, as assets are: Instantiate makes live copies
        holder.SetActive(false);
        prefabs = holder.transform;
        Common(s);
        // Any role that is not server, controller or main screen gets the client's scene.
        if (s.Role == GameRole.SERVER) Server(s);
        else if (s.Role == GameRole.CONTROLLER) Controller();
        else if (s.Role == GameRole.MAIN_SCREEN) MainScreen();
        else Client(s);
        Root("EscapeRoomStateManager").AddComponent<EscapeRoomStateManager>(); // last: it restores the others
        // Activate switches objects on in the order they were created, so the role's objects wake
        // before EscapeRoomStateManager.
        Activate();
    }

    /// <summary>
    /// Copies settings into static hooks; optional ones that are null or unset keep their existing
    /// values.
    /// </summary>
    static void Apply(Settings s)
    {
        Host.PersistentDataPath = s.DataPath;
        if (s.DeviceId != null) Host.DeviceUniqueIdentifier = s.DeviceId;
        NetworkDiscovery.broadcastAddress = s.BroadcastAddress;
        if (s.BatteryLevel.HasValue) StandInPhone.BatteryLevel = s.BatteryLevel.Value;
        if (s.BatteryStatus.HasValue) StandInPhone.BatteryStatus = s.BatteryStatus.Value;
        if (s.WifiConnected.HasValue) StandInPhone.WifiConnected = s.WifiConnected.Value;
        if (s.WifiLevel.HasValue) StandInPhone.WifiLevel = s.WifiLevel.Value;
        if (s.MaxVolume.HasValue) StandInPhone.MaxVolume = s.MaxVolume.Value;
        // ToList stores its own list rather than the settings' sequence.
        if (s.AudioOutputs != null) AudioSourceOutputDevice.StandInOutputs = s.AudioOutputs.ToList();
        ARCameraBaseBehaviour.FrameWidth = PatternWidth;
        ARCameraBaseBehaviour.FrameHeight = PatternHeight;
        ARCameraBaseBehaviour.FrameFormat = s.PixelFormat;
        // The camera frame is generated once, in the chosen pixel format, and is the same for
        // every frame.
        ARCameraBaseBehaviour.FramePixels = TestPattern(s.PixelFormat, PatternWidth, PatternHeight);
    }

    // Rows top first, as the camera delivers them: red top left, green top right, blue bottom left,
    // white bottom right. Gray holds the BT.601 luma (76, 150, 29, 255); NV21 and NV12 hold BT.601
    // video-range Y, then one V,U (NV21) or U,V (NV12) pair per 2x2 block.
    public static byte[] TestPattern(EasyAR.Image.PixelFormat format, int width, int height)
    {
        // The YUV formats hold a full-size Y plane followed by a half-size interleaved chroma
        // plane. At 1280x720 that is 921600 + 460800 = 1382400 bytes.
        bool yuv = format == EasyAR.Image.PixelFormat.NV21 || format == EasyAR.Image.PixelFormat.NV12;
        // One byte per pixel for Gray, four for RGBA8888, and three for every other non-YUV
        // format.
        int size = format == EasyAR.Image.PixelFormat.Gray ? 1 : format == EasyAR.Image.PixelFormat.RGBA8888 ? 4 : 3;
        var data = new byte[yuv ? width * height * 3 / 2 : width * height * size];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                // Quadrants split at half the width and height; with odd sizes, the extra row or
                // column goes to the bottom or right.
                bool top = y < height / 2, left = x < width / 2;
                float r = 0, g = 0, b = 0;
                if (top && left) r = 1; else if (top) g = 1; else if (left) b = 1; else r = g = b = 1;
                // Pixel index in row-major order, with row 0 at the top.
                int i = x + y * width;
                switch (format)
                {
                    // Luma for red: 0.299 × 255 = 76.2, which rounds to 76, as in the comment
                    // above.
                    case EasyAR.Image.PixelFormat.Gray: data[i] = Byte(0.299f * r + 0.587f * g + 0.114f * b); break;
                    case EasyAR.Image.PixelFormat.RGB888: data[i * 3] = Byte(r); data[i * 3 + 1] = Byte(g); data[i * 3 + 2] = Byte(b); break;
                    case EasyAR.Image.PixelFormat.BGR888: data[i * 3] = Byte(b); data[i * 3 + 1] = Byte(g); data[i * 3 + 2] = Byte(r); break;
                    case EasyAR.Image.PixelFormat.RGBA8888: data[i * 4] = Byte(r); data[i * 4 + 1] = Byte(g); data[i * 4 + 2] = Byte(b); data[i * 4 + 3] = 255; break;
                    default:
                        // Video-range Y: white gives 16 + 65.481 + 128.553 + 24.966 = 235, and red
                        // gives 81.48, which rounds to 81.
                        data[i] = (byte)Mathf.RoundToInt(16 + 65.481f * r + 128.553f * g + 24.966f * b);
                        // Chroma is written once per 2x2 block, from its top-left pixel at even x
                        // and even y.
                        if (x % 2 == 1 || y % 2 == 1) break;
                        // The chroma plane starts after width*height bytes. Each of its rows
                        // covers two pixel rows and is width bytes long, holding width/2 pairs,
                        // and even x lands on a pair's first byte. E.g. x=2, y=2 at width 1280
                        // gives 921600 + 1280 + 2.
                        int c = width * height + y / 2 * width + x;
                        // Red gives u = 128 - 37.797 ≈ 90 and v = 128 + 112 = 240; white gives u =
                        // v = 128.
                        byte u = (byte)Mathf.RoundToInt(128 - 37.797f * r - 74.203f * g + 112f * b);
                        byte v = (byte)Mathf.RoundToInt(128 + 112f * r - 93.786f * g - 18.214f * b);
                        // NV21 stores V before U in each pair; NV12 stores U first.
                        data[c] = format == EasyAR.Image.PixelFormat.NV21 ? v : u;
                        data[c + 1] = format == EasyAR.Image.PixelFormat.NV21 ? u : v;
                        break;
                }
            }
        return data;
    }

    /// <summary>
    /// Maps 0..1 to 0..255 with rounding, e.g. 0.587 × 255 = 149.685, which gives 150.
    /// </summary>
    static byte Byte(float f) { return (byte)Mathf.RoundToInt(f * 255); }

    // ---- every role
    static void Common(Settings s)
    {
        // Every role gets these managers, and they stay in `roots` until the final Activate, so
        // the role builders can reach them through Manager.
        var network = Root("CustomNetworkManager").AddComponent<CustomNetworkManager>();
        network.networkPort = s.Port;
        var discovery = Root("CustomNetworkDiscovery").AddComponent<CustomNetworkDiscovery>();
        discovery.broadcastPort = s.DiscoveryPort;
        Root("NetworkMessageManager").AddComponent<NetworkMessageManager>();
        Root("GeneralSettings").AddComponent<GeneralSettings>();
        var fps = Root("FPSManager").AddComponent<FPSManager>();
        fps.controllerFPS = 30; fps.screenFPS = 60; fps.clientFPS = 30;
        Root("LogManager").AddComponent<LogManager>();
        Root("TimeSyncManager").AddComponent<TimeSyncManager>();
        var time = Root("TimeManager").AddComponent<TimeManager>();
        time.totalEscapeTime = EscapeTime;
        Root("EscapeRoomManager").AddComponent<EscapeRoomManager>();
        Root("ChatManager").AddComponent<ChatManager>();
        Root("AudioDeviceManager").AddComponent<AudioDeviceManager>();

        var timer = Root("TimerTextManager").AddComponent<TimerTextManager>();
        timer.timeMinutesObjects.Add(Label(timer.transform, "Minutes", "00"));
        timer.timeSecondsObjects.Add(Label(timer.transform, "Seconds", "00"));
        // Each time change from TimeManager is forwarded to the timer labels, which start at "00".
        time.onTimeChange.AddListener(timer.OnTimeUpdated);

        var stateShower = Root("EscapeRoomStateShower");
        var field = stateShower.AddComponent<Text>();
        var shower = stateShower.AddComponent<EscapeRoomStateShower>();
        shower.field = field;
        shower.playingColor = Color.green; shower.pausedColor = new Color(1, 0.8f, 0); shower.clearedColor = Color.white;
        shower.completedColor = Color.blue; shower.failedColor = Color.red;
        Root("ChatShower").AddComponent<ChatShower>();
    }

    // ---- the roles
    static void Server(Settings s)
    {
        // Manager works here because Common's objects have not yet been activated and are still in
        // `roots`.
        Manager<TimeManager>().onTimeOver.AddListener(Manager<EscapeRoomManager>().SendFailedEscapeRoomMessage); // time up fails the room
        Root("ControlScreenManager").AddComponent<ControlScreenManager>();
        var videoAudio = Root("ServerVideoPlayer").AddComponent<AudioSource>();
        // The server's video audio clip has the same length as the client's video clip.
        videoAudio.clip = Clip("ar-video-audio", VideoLength);
        videoAudio.gameObject.AddComponent<ServerVideoPlayer>().audioPlayer = videoAudio;

        var music = Root("ServerMusicPlayer").AddComponent<ServerMusicPlayer>();
        music.audioPlayer1 = Child(music.transform, "MusicPlayer1").AddComponent<AudioSource>();
        music.audioPlayer2 = Child(music.transform, "MusicPlayer2").AddComponent<AudioSource>();
        music.volumeNormal = 1f; music.volumeLowered = 0.3f; music.fadeDuration = 2f;
        // Three looping 60-second tracks with time triggers of EscapeTime, half of it, and 600.
        float[] triggers = { EscapeTime, EscapeTime / 2, 600f };
        for (int i = 0; i < triggers.Length; i++)
            music.playlist.Add(new ServerMusicPlayer.PlaylistItem { music = Clip("music-" + (i + 1), 60f), loop = true, timeTrigger = triggers[i] });

        Root("ControlledAudioSourceOutputDevice").AddComponent<ControlledAudioSourceOutputDevice>(); // the room's speakers
        AudioDropdown();
        var cameraMode = Root("ServerCameraMode").AddComponent<ServerCameraMode>();
        // The docked view becomes a fading panel that starts transparent.
        Popper(Child(cameraMode.transform, "DockedView"));
        var photos = Photos();
        // Photos are stored under the data folder given in the settings.
        photos.photoStoragePath = System.IO.Path.Combine(s.DataPath, "photos");
        // UnityEvent listeners run in the order they are added, so SavePhoto runs before the
        // preview's OnPhotoDataComplete.
        photos.photoDataComplete.AddListener(photos.SavePhoto);
        var preview = Root("PhotoPreviewController").AddComponent<PhotoPreviewController>();
        preview.image = Child(preview.transform, "Image").AddComponent<Image>();
        // The preview image and the open button start hidden.
        preview.image.gameObject.SetActive(false);
        preview.openPhotoButton = MakeButton(preview.transform, "OpenPhotoButton", "Open", preview.OpenPhotoExternal);
        preview.openPhotoButton.gameObject.SetActive(false);
        preview.loadingBar = Child(preview.transform, "LoadingBar").AddComponent<LoadingBar>();
        preview.loadingBar.foreground = Child(preview.loadingBar.transform, "Foreground").AddComponent<Image>();
        photos.retrievedPhotoPart.AddListener(preview.OnRetrievedPhotoPart);
        photos.photoDataComplete.AddListener(preview.OnPhotoDataComplete);
        // Entering and leaving the photo dock switch the camera mode.
        photos.EnteredPhotoDock.AddListener(cameraMode.OnCameraDocking);
        photos.LeftPhotoDock.AddListener(cameraMode.OnCameraUndocking);
        Chat();
        Hints();

        var tracker = Root("TimeModificationTracker").AddComponent<TimeModificationTracker>();
        tracker.timeModificationsText = Label(tracker.transform, "Text");
        var states = Root("GameStateShower").AddComponent<GameStateShower>();
        // One child object for each game state the shower switches between.
        states.completedState = Child(states.transform, "Completed");
        states.failedState = Child(states.transform, "Failed");
        states.pausedState = Child(states.transform, "Paused");
        states.resetState = Child(states.transform, "Reset");
        states.startState = Child(states.transform, "Start");
    }

    static void Controller()
    {
        Chat();
        Hints();
        var preBuilt = Root("PreBuildHintController").AddComponent<PreBuildHintController>();
        preBuilt.dropdown = Child(preBuilt.transform, "Dropdown");
        preBuilt.dropdownContent = Child(preBuilt.dropdown.transform, "Content");
        // The category and item templates live under the inactive prefabs holder, so only copies
        // made from them become live.
        var category = Child(prefabs, "HintCategory").AddComponent<HintCategoryController>();
        category.categoryText = Label(category.transform, "Text");
        preBuilt.hintCategoryPrefab = category.gameObject;
        var item = Child(prefabs, "HintItem").AddComponent<HintItemController>();
        item.labelText = Label(item.transform, "Label");
        // Each copied hint item is a button that calls OnHintClicked; it can be reached by a path
        // such as the one in Find's comment.
        item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnHintClicked);
        preBuilt.hintItemPrefab = item.gameObject;
        // Two categories of hints fill the dropdown.
        preBuilt.hints.Add(new HintCategory { categoryName = "Room 1", hints = new List<string> { "Look under the carpet.", "Count the stars." } });
        preBuilt.hints.Add(new HintCategory { categoryName = "Room 2", hints = new List<string> { "Turn the fifth wheel to the east." } });
        MakeButton(preBuilt.transform, "DropdownButton", "Hints", preBuilt.ToggleDropdown);

        var preBaked = Root("PreBakedHintsScreen").AddComponent<PreBakedHintsScreen>();
        preBaked.preBakedHints = "The key is in the clock.\nThe doll knows the code.\n\nAsk the father for advice.\n";
        preBaked.prebakedHintsContent = Child(preBaked.transform, "Content").AddComponent<RectTransform>();
        var hint = Child(prefabs, "PreBakedHint").AddComponent<PreBakedHint>();
        hint.hintText = Label(hint.transform, "Text");
        preBaked.preBakedHintPrefab = hint.gameObject;
    }

    static void MainScreen()
    {
        var flash = Root("Flash").AddComponent<Flash>();
        flash.image = flash.gameObject.AddComponent<Image>();
        flash.minAlpha = 0f; flash.maxAlpha = 1f; flash.duration = 0.5f;
        // Alpha runs linearly from 1 at time 0 to 0 at time 1.
        flash.alphaCurve = AnimationCurve.Linear(0, 1, 1, 0);
        var house = Root("HouseScreen").AddComponent<HouseScreen>();
        house.defaultScreenObjects.Add(Label(house.transform, "DefaultScreen", "Dorteza").gameObject);
        var hintScreen = Child(house.transform, "HintScreen");
        house.hintScreenObjects.Add(hintScreen);
        house.hintField = Label(hintScreen.transform, "HintField");
        // Only the default screen shows at first; the hint screen starts hidden.
        hintScreen.SetActive(false);
        // Chat messages reach the house screen through ChatManager's event.
        Manager<ChatManager>().OnChatMessage.AddListener(house.OnChatMessageReceived);
        Root("ControlledAudioSourceOutputDevice").AddComponent<ControlledAudioSourceOutputDevice>();
        AudioDropdown();
    }

    static void Client(Settings s)
    {
        var chatScreen = Root("ChatScreen").AddComponent<ChatScreen>();
        // The chat screen is a fading panel that starts transparent.
        Popper(chatScreen.gameObject);
        chatScreen.content = Child(chatScreen.transform, "Content").transform;
        // Three balloon templates, one for each kind of message, are built under the inactive
        // prefabs holder.
        chatScreen.fatherBalloonPrefab = Balloon("FatherBalloon");
        chatScreen.playerBalloonPrefab = Balloon("PlayerBalloon");
        chatScreen.notificationBalloonPrefab = Balloon("NotificationBalloon");
        Manager<ChatManager>().OnChatMessage.AddListener(chatScreen.OnChatMessageReceived);

        var popup = Root("Popup");
        Popper(popup);
        var p = popup.AddComponent<Popup>();
        p.title = Label(popup.transform, "Title");
        p.description = Label(popup.transform, "Description");
        p.buttonLeft = MakeButton(popup.transform, "ButtonLeft", "", p.ButtonPressLeft);
        // MakeButton puts an Image on the button's own object and a Text on its child, which these
        // lines pick up.
        p.buttonLeftImage = p.buttonLeft.GetComponent<Image>();
        p.buttonLeftText = p.buttonLeft.GetComponentInChildren<Text>(true);
        p.buttonRight = MakeButton(popup.transform, "ButtonRight", "", p.ButtonPressRight);
        p.buttonRightImage = p.buttonRight.GetComponent<Image>();
        p.buttonRightText = p.buttonRight.GetComponentInChildren<Text>(true);
        p.inputContainer = Child(popup.transform, "InputContainer");
        p.inputField = MakeInput(p.inputContainer.transform, "InputField");
        p.buttonRed = Blank("button-red"); p.buttonOrange = Blank("button-orange");
        p.buttonTeal = Blank("button-teal"); p.buttonBlue = Blank("button-blue");

        var scanner = Root("ScannerManager").AddComponent<ScannerManager>();
        scanner.chatScreenObjects.Add(chatScreen.gameObject);
        scanner.popupScreenObjects.Add(popup);
        scanner.gameObject.AddComponent<Shaker>();

        // the phone's action buttons: a touch selects one, BulletManager shoots at it and runs its action
        var camera = Root("MainCamera").AddComponent<Camera>();
        camera.tag = "MainCamera"; camera.orthographic = true; camera.transform.position = new Vector3(0, 0, -10);
        var bullets = Root("BulletManager").AddComponent<BulletManager>();
        // This EventSystem becomes the current one once it is activated, so Commands' click
        // selects buttons through it.
        bullets.eventSystem = Root("EventSystem").AddComponent<EventSystem>();
        bullets.actionDelay = 0.3f;
        var bullet = Child(bullets.transform, "Bullet").AddComponent<ScalePopper2>();
        bullet.fwScaleCurve = bullet.rvScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
        // The bullet scales linearly from 0 to 1 over 0.3 seconds each way and starts hidden.
        bullet.fwEnd = bullet.rvStart = 1f; bullet.fwDuration = bullet.rvDuration = 0.3f;
        bullets.bullet = bullet.transform;
        bullet.gameObject.SetActive(false);
        var actions = Root("ActionButtons").transform;
        // Both action buttons send their clicks to BulletManager.OnButtonHit; the ActionButton
        // component carries which action to run.
        MakeButton(actions, "ChatButton", "Chat", bullets.OnButtonHit).gameObject.AddComponent<ActionButton>().actionOnClick = ButtonAction.ToggleChat;
        MakeButton(actions, "AdviceButton", "Ask advice", bullets.OnButtonHit).gameObject.AddComponent<ActionButton>().actionOnClick = ButtonAction.AskAdvice;

        // the scanner's laser hum, quieter while docked or while the chat or the popup is open
        var laser = Root("LaserVolumeController");
        laser.AddComponent<AudioSource>().clip = Clip("laser-loop", 2f);
        var hum = laser.AddComponent<LaserVolumeController>();
        hum.volumeLooper = laser.AddComponent<VolumeLooper>();
        // modifierSilent is set to 0.25 on the hum controller, which drives the laser AudioSource
        // through its VolumeLooper.
        hum.modifierSilent = 0.25f;

        Root("ARFlashlightManager").AddComponent<ARFlashlightManager>();
        Root("TorchToggler").AddComponent<TorchToggler>();
        var photos = Photos();
        photos.shortBeep = Clip("beep-short", 0.1f);
        photos.mediumBeep = Clip("beep-medium", 0.3f);
        photos.longBeep = Clip("beep-long", 0.8f);
        var stars = Root("StarScannerManager").AddComponent<StarScannerManager>();
        for (int i = 1; i <= 2; i++)
        {
            // Two image targets start inactive, with GameObjectActiveControl turned off.
            var target = Child(stars.transform, "StarScannerTarget" + i).AddComponent<ImageTargetBehaviour>();
            target.GameObjectActiveControl = false;
            target.gameObject.SetActive(false);
            stars.starScannerImageTargets.Add(target);
        }
        Root("EasyARBehaviour").AddComponent<EasyARBehaviour>();

        var cameraMode = Root("ClientCameraMode").AddComponent<ClientCameraMode>();
        Popper(Child(cameraMode.transform, "DockedView"));
        // The client's camera mode follows the same dock events as the server's.
        photos.EnteredPhotoDock.AddListener(cameraMode.OnCameraDocking);
        photos.LeftPhotoDock.AddListener(cameraMode.OnCameraUndocking);

        var video = Root("ClientVideoPlayer");
        var player = video.AddComponent<UnityEngine.Video.VideoPlayer>();
        // The clip is created with a length of VideoLength seconds, matching its audio clip.
        player.clip = UnityEngine.Video.VideoClip.Create("ar-video", VideoLength);
        var videoAudio = video.AddComponent<AudioSource>();
        videoAudio.clip = Clip("ar-video-audio", VideoLength);
        var v = video.AddComponent<ClientVideoPlayer>();
        v.player = player;
        v.audioPlayer = videoAudio;
        v.videoMaterial = new Material(Shader.Find("Video/Transparent"));
        // aloneVolume is 1 and alongServerVolume is 0.
        v.aloneVolume = 1f; v.alongServerVolume = 0f;

        Root("AndroidPhoneManager").AddComponent<AndroidPhoneManager>();
        var status = Root("NetworkStatusIndicator");
        var wifi = status.AddComponent<NetworkStatusIndicator>();
        wifi.connectedObject = status.AddComponent<Image>();
        wifi.noWifiSprite = Blank("wifi-none");
        // Five strength sprites, named wifi-0 to wifi-4, plus a separate sprite for no Wi-Fi.
        for (int i = 0; i <= 4; i++) wifi.wifiStrengthSprites.Add(Blank("wifi-" + i));
        wifi.clientConnectedColor = Color.green; wifi.clientDisconnectedColor = Color.red;
        var battery = Root("Battery");
        var b = battery.AddComponent<Battery>();
        b.status = battery.AddComponent<Image>();
        b.indicator = Child(battery.transform, "Level").AddComponent<RectTransform>();
        b.chargingStatus = Blank("battery-charging"); b.fullStatus = Blank("battery-full"); b.dischargingStatus = Blank("battery-discharging");
        // The battery level indicator's height ranges from 0 to 100.
        b.minHeight = 0f; b.maxHeight = 100f;
        Root("VibrationManager").AddComponent<VibrationManager>();
        Root("EffectsManager").AddComponent<EffectsManager>();
        var nfc = Root("NFCTesterManager").AddComponent<NFCTesterManager>();
        nfc.nfcScannerWorksLabel = Label(nfc.transform, "NFCScannerWorksLabel", "NFC works").gameObject;
        nfc.nfcScannerWorksLabel.SetActive(false);
        var waiting = Root("DisableWhenConnected");
        waiting.AddComponent<Text>().text = "Searching for the server...";
        // The waiting text is given the discovery manager that Common created, found in `roots`
        // before activation.
        waiting.AddComponent<DisableWhenConnected>().customDiscoveryManager = Manager<CustomNetworkDiscovery>();
    }

    // ---- parts that several roles share
    static PhotoManager Photos()
    {
        // One ARCamera object holds both camera behaviours; the server and the client each build
        // their own through this method.
        var camera = Root("ARCamera");
        var photos = Root("PhotoManager").AddComponent<PhotoManager>();
        photos.arCamera = camera.AddComponent<ARCameraBehaviour>();
        photos.arCameraDevice = camera.AddComponent<CameraDeviceBehaviour>();
        photos.takePictureSound = Clip("shutter", 0.5f);
        return photos;
    }

    static void Chat()
    {
        var chat = Root("ChatController").AddComponent<ChatController>();
        chat.chatMessageInputField = MakeInput(chat.transform, "InputField");
    }

    static void Hints()
    {
        Root("HintManager").AddComponent<HintManager>();
        var editor = Root("HintEditorController").AddComponent<HintEditorController>();
        // The hint editor keeps the Text component inside the input field.
        editor.hintEditorText = MakeInput(editor.transform, "InputField").textComponent;
        Root("HintShower").AddComponent<HintShower>().prefix = "Hint: ";
    }

    static void AudioDropdown()
    {
        var dropdown = Root("AudioDeviceDropdown").AddComponent<AudioDeviceDropdown>();
        dropdown.dropdown = dropdown.GetComponent<Dropdown>();
        dropdown.dropdown.captionText = Label(dropdown.transform, "Label");
        var manager = Manager<AudioDeviceManager>();
        // Wiring runs both ways: the manager's events update the dropdown, and a choice in the
        // dropdown calls SetAudioDevice.
        manager.AvailableDevicesUpdated.AddListener(dropdown.OnAvailableDevicesUpdated);
        manager.SelectedAudioDeviceChanged.AddListener(dropdown.OnSelectedAudioDeviceChanged);
        dropdown.dropdown.onValueChanged.AddListener(manager.SetAudioDevice);
    }

    static ChatMessageBalloon Balloon(string name)
    {
        // A balloon template under prefabs with a message label and a cost label set to "-1:00".
        var balloon = Child(prefabs, name).AddComponent<ChatMessageBalloon>();
        balloon.messageField = Label(balloon.transform, "Message");
        balloon.costField = Label(balloon.transform, "Cost", "-1:00");
        balloon.messageSound = Clip("message", 0.5f);
        return balloon;
    }

    // A panel that Pop and Unpop fade in and out; hidden at first.
    static void Popper(GameObject go)
    {
        // A transparent white Image gives the panel a graphic whose alpha starts at 0.
        go.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        var popper = go.AddComponent<AlphaPopper2>();
        popper.fwCurve = AnimationCurve.Linear(0, 0, 1, 1);
        popper.rvCurve = AnimationCurve.Linear(0, 0, 1, 1);
        // Forward fades from 0 to 1 and reverse from 1 to 0, each linearly over 0.25 seconds.
        popper.fwStart = 0f; popper.fwEnd = 1f; popper.fwDuration = 0.25f;
        popper.rvStart = 1f; popper.rvEnd = 0f; popper.rvDuration = 0.25f;
    }

    // ---- building blocks
    static GameObject Root(string name)
    {
        // Root objects start inactive and are recorded in `roots`, so no component wakes until
        // Activate.
        var go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the child's local position, rotation and scale as they
        // were made. Children stay active themselves and follow their root's state.
        go.transform.SetParent(parent, false);
        return go;
    }

    static void Activate()
    {
        // Objects are activated in creation order, and children wake with their root.
        foreach (var go in roots) go.SetActive(true);
        roots.Clear();
    }

    // A component of an object built for this scene, found before activation.
    static T Manager<T>() where T : Component
    {
        // First throws if no object in `roots` has the component, so this works only between Root
        // calls and the next Activate.
        return roots.Select(go => go.GetComponent<T>()).First(c => c != null);
    }

    static Text Label(Transform parent, string name, string text = "")
    {
        var label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button MakeButton(Transform parent, string name, string text, UnityAction onClick)
    {
        var go = Child(parent, name);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // The click handler is attached before the label child is added; the label defaults to the
        // given text.
        button.onClick.AddListener(onClick);
        Label(go.transform, "Text", text);
        return button;
    }

    static InputField MakeInput(Transform parent, string name)
    {
        var field = Child(parent, name).AddComponent<InputField>();
        field.textComponent = Label(field.transform, "Text");
        return field;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // A mono clip at 44100 samples per second, not streamed; 0.5 seconds gives 22050 samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static Sprite Blank(string name)
    {
        // A 4x4 texture with its pivot at the centre; the sprite's name lets Show print it.
        var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    // An object by name (the first found, roots first), or by a path from it whose parts are child
    // names or child indices ("PreBuildHintController/Dropdown/Content/0/1").
    public static GameObject Find(string path)
    {
        var parts = path.Split('/');
        // A breadth-first list: children are appended while the loop runs, so every root comes
        // before any child, and each level comes before deeper ones.
        var all = new List<Transform>(SceneManager.GetActiveScene().GetRootGameObjects().Select(g => g.transform));
        for (int i = 0; i < all.Count; i++)
            foreach (Transform child in all[i]) all.Add(child);
        // The first name match in breadth-first order wins, even if it is deep in another root.
        var found = all.FirstOrDefault(t => t.name == parts[0]);
        for (int i = 1; i < parts.Length && found != null; i++)
        {
            int index;
            // A child name is tried first; a number is used as an index only when no child has
            // that name. So "0" picks a child named "0" if there is one, otherwise the first
            // child.
            var next = found.Find(parts[i]);
            // An index out of range, or a part that is neither a name nor a number, gives null,
            // which ends the loop.
            found = next != null ? next : int.TryParse(parts[i], out index) && index >= 0 && index < found.childCount ? found.GetChild(index) : null;
        }
        return found == null ? null : found.gameObject;
    }
}
