// Photo booth, star scanner, torch and NFC tester on the phone, through the
// example's client scene (in-process, no server) and, server and client together, its processes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using EasyAR;
using UnityEngine;
using Xunit;
using PF = EasyAR.Image.PixelFormat;
using Image = UnityEngine.UI.Image;

public class PhotoAndScannerTests
{
    static string Data() { return Path.Combine(Path.GetTempPath(), "photo-scanner-" + Guid.NewGuid().ToString("N")); }

    // Ports 17950-17999 and 47950-47999: n picks a pair.
    static void Phone(int n)
    {
        Host.Reset();
        Scenes.Build(Settings.Parse(new[] { "client", "--port", (17950 + n).ToString(), "--discovery-port", (47950 + n).ToString(), "--data", Data() }));
        Run(0.1f);
    }

    static void Run(float seconds, float dt = 0.05f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += dt) Host.Frame(dt);
    }

    static void Do(string command) { Assert.Equal("", Scenes.Execute(command)); }

    static T Find<T>(string name) where T : Component { return Scenes.Find(name).GetComponent<T>(); }

    // The phone docks by NFC, the server sees it and sends take-photo; the phone counts down
    // with beeps and torch, captures the camera's pattern and uploads it; the server plays its shutter
    // and saves the JPEG; the phone leaves the dock; a reset clears the dock.
    [Fact]
    public void PhotoBoothDocksTakesAndSavesThePhoto()
    {
        string data = Data();
        Func<string, ExampleProcess> start = role => new ExampleProcess(role, new Dictionary<string, string> {
            { "ESCAPE_PORT", "17950" }, { "ESCAPE_DISCOVERY_PORT", "47950" }, { "ESCAPE_DATA", Path.Combine(data, role) },
            { "ESCAPE_PIXEL_FORMAT", "NV21" } });
        using (var server = start("server"))
        using (var client = start("client"))
        {
            client.WaitFor("Found server", 30);
            Thread.Sleep(500);
            client.Send("PhotoManager OnNfcDetected SomethingElse");
            string docked = client.Command("PhotoManager OnNfcDetected DortezaPhotoDock", "inPhotoDock = True");
            Assert.DoesNotContain("inPhotoDock = True", client.Output.Replace(docked, ""));
            string guid = Regex.Match(docked, @"Device (\S+) inPhotoDock = True").Groups[1].Value;
            Until(() => server.Command("show PhotoManager", "PhotoManager").Contains("\"" + guid + "\": True"));

            int mark = client.Mark;
            server.Command("PhotoManager SendTakePhotoCommand", "playing shutter", 15);
            var photos = Path.Combine(data, "server", "photos");
            Until(() => Directory.Exists(photos) && Directory.GetFiles(photos).Length == 1, 10);
            Thread.Sleep(300);
            var jpeg = File.ReadAllBytes(Directory.GetFiles(photos)[0]);
            int sof = Enumerable.Range(0, jpeg.Length - 9).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xC0);
            Assert.Equal(Scenes.PatternHeight, jpeg[sof + 5] << 8 | jpeg[sof + 6]);
            Assert.Equal(Scenes.PatternWidth, jpeg[sof + 7] << 8 | jpeg[sof + 8]);

            var countdown = client.Output.Split('\n').Skip(mark)
                .Select(l => Regex.Match(l, @"playing beep-(\w+)|torch (o\w+)")).Where(m => m.Success).Select(m => m.Value).ToList();
            Assert.Equal(new[] { "short", "short", "medium", "medium", "long" },
                countdown.Where(s => s.Contains("beep")).Select(s => s.Split('-')[1]));
            Assert.Equal("torch off", countdown.Last());

            client.Send("PhotoManager OnNfcLost");
            Until(() => server.Command("show PhotoManager", "PhotoManager").Contains("\"" + guid + "\": False"));
            server.Send("EscapeRoomManager SendResetEscapeRoomMessage");
            Until(() => server.Command("show PhotoManager", "PhotoManager").Contains("deviceInPhotoDock={}"));
        }
    }

    static void Until(Func<bool> done, double seconds = 20)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (!done()) { Assert.True(DateTime.UtcNow < deadline, "timed out"); Thread.Sleep(200); }
    }

    // 2x2 camera images: the top row holds the known pixel, the bottom row another colour.
    public static TheoryData<PF, byte[], float, float, float> KnownPixels() => new TheoryData<PF, byte[], float, float, float>
    {
        { PF.Gray, new byte[] { 200, 200, 0, 0 }, .78f, .78f, .78f },
        { PF.RGB888, new byte[] { 250, 128, 10, 250, 128, 10, 0, 0, 0, 0, 0, 0 }, .98f, .5f, .04f },
        { PF.BGR888, new byte[] { 10, 128, 250, 10, 128, 250, 0, 0, 0, 0, 0, 0 }, .98f, .5f, .04f },
        { PF.RGBA8888, new byte[] { 250, 128, 10, 255, 250, 128, 10, 255, 0, 0, 0, 255, 0, 0, 0, 255 }, .98f, .5f, .04f },
        // Y 81 with U 90, V 240 is red; the chroma pair follows the luma plane
        { PF.NV12, new byte[] { 81, 81, 16, 16, 90, 240 }, .99f, 0f, 0f },
        { PF.NV21, new byte[] { 81, 81, 16, 16, 240, 90 }, .99f, 0f, 0f },
    };

    [Theory, MemberData(nameof(KnownPixels))]
    public void EachPixelFormatDecodesAKnownPixelUpright(PF format, byte[] pixels, float r, float g, float b)
    {
        Phone(1);
        var photo = Find<PhotoManager>("PhotoManager");
        ARCameraBaseBehaviour.FrameWidth = ARCameraBaseBehaviour.FrameHeight = 2;
        ARCameraBaseBehaviour.FrameFormat = format;
        ARCameraBaseBehaviour.FramePixels = pixels;
        photo.StartPhotoCapture();
        photo.TakePicture();
        Until(() => { Host.Frame(0.02f); return photo.lastPicture != null; }, 5);

        var top = photo.lastPicture.GetPixel(1, 1); // Unity's rows run bottom-up
        Assert.True(Math.Abs(r - top.r) < .02f && Math.Abs(g - top.g) < .02f && Math.Abs(b - top.b) < .02f, format + " gave " + top);
        Assert.NotEqual(top, photo.lastPicture.GetPixel(1, 0));
    }

    // The server's reassembly: parts in any order complete the photo; a part out of range or too long
    // is ignored; SavePhoto refuses the photo until it is complete, then writes its bytes.
    [Fact]
    public void PhotoPartsReassembleInAnyOrderAndOnlyCompletePhotosAreSaved()
    {
        Phone(2);
        var manager = Find<PhotoManager>("PhotoManager");
        manager.photoStoragePath = Data();
        var bytes = Enumerable.Range(0, 2500).Select(i => (byte) (i * 7)).ToArray();
        var sent = new PhotoData(bytes, 1024);
        var received = new PhotoData(sent.UUID, 1024, bytes.Length);

        var tooLong = sent.GetPart(0); tooLong.data = new byte[1025];
        var pastTheEnd = sent.GetPart(1); pastTheEnd.dataId = 2;  // 1024 bytes where 452 remain
        var outOfRange = sent.GetPart(2); outOfRange.dataId = 3;
        var negative = sent.GetPart(0); negative.dataId = -1;
        foreach (var bad in new[] { tooLong, pastTheEnd, outOfRange, negative }) received.SetPart(bad);
        Assert.Equal(new[] { 0, 1, 2 }, received.MissingParts);
        Assert.All(received.RawData, b => Assert.Equal(0, b));

        received.SetPart(sent.GetPart(2));
        received.SetPart(sent.GetPart(0));
        Assert.Throws<InvalidOperationException>(() => manager.SavePhoto(received));
        Assert.False(Directory.Exists(manager.photoStoragePath) && Directory.GetFiles(manager.photoStoragePath).Any());

        received.SetPart(sent.GetPart(1));
        Assert.True(received.Complete);
        manager.SavePhoto(received);
        Assert.Equal(bytes, File.ReadAllBytes(received.StoragePath));

        var second = new PhotoData(new byte[] { 1, 2, 3 }, 1024); // from another phone, within the same second
        manager.SavePhoto(second);
        Assert.NotEqual(received.StoragePath, second.StoragePath);
        Assert.Equal(bytes, File.ReadAllBytes(received.StoragePath));
    }

    // The star scanner's tag turns its targets and the torch on for starScannerEnabledTime
    // synced seconds, with its events; another tag does nothing; a room reset turns it off at once.
    [Fact]
    public void StarScannerTagLightsTargetsAndTorchForItsTime()
    {
        Phone(3);
        var stars = Find<StarScannerManager>("StarScannerManager");
        int on = 0, off = 0;
        stars.onStarScannerEnabled.AddListener(() => on++);
        stars.onStarScannerDisabled.AddListener(() => off++);
        Func<bool> lit = () => stars.starScannerImageTargets.All(t => t.GameObjectActiveControl) && CameraDeviceBaseBehaviour.TorchOn;

        Do("StarScannerManager OnNfcDetected DortezaPhotoDock");
        Run(0.1f);
        Assert.Equal(0, on);
        Do("StarScannerManager OnNfcDetected DortezaStarScannerToggle");
        Run(stars.starScannerEnabledTime - 0.2f);
        Assert.True(lit() && on == 1 && off == 0);
        Run(0.3f);
        Assert.False(stars.starScannerImageTargets.Any(t => t.GameObjectActiveControl) || CameraDeviceBaseBehaviour.TorchOn);
        Assert.Equal(1, off);

        Do("StarScannerManager OnNfcDetected DortezaStarScannerToggle");
        Run(1f);
        Assert.True(lit());
        Do("EscapeRoomManager SendResetEscapeRoomMessage");
        Assert.False(stars.starScannerActive || CameraDeviceBaseBehaviour.TorchOn);
    }

    // The torch stays on while any request (toggler, flash) holds it; a reset drops every
    // request, the count never going below none; a resume lights it again.
    [Fact]
    public void TorchStaysOnWhileAnyRequestHoldsIt()
    {
        Phone(4);
        Do("TorchToggler ToggleTorch");
        Do("ARFlashlightManager Flash 1");
        Run(1.1f);
        Assert.True(CameraDeviceBaseBehaviour.TorchOn);
        Do("TorchToggler ToggleTorch");
        Assert.False(CameraDeviceBaseBehaviour.TorchOn);

        Do("ARFlashlightManager Flash 1");
        Do("EscapeRoomManager SendResetEscapeRoomMessage");
        Run(1.1f);
        Do("TorchToggler ToggleTorch");
        Assert.True(CameraDeviceBaseBehaviour.TorchOn);

        int lit = 0;
        Application.LogCallback count = (text, trace, type) => { if (text.EndsWith("torch on")) lit++; };
        Application.logMessageReceivedThreaded += count;
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        Application.logMessageReceivedThreaded -= count;
        Assert.Equal(1, lit);
    }

    // The NFC test tag shows the label for nfcScannerWorksLabelShowTime seconds; another tag nothing.
    [Fact]
    public void NfcTesterShowsItsLabelForTheTestTagOnly()
    {
        Phone(5);
        var label = Scenes.Find("NFCScannerWorksLabel");
        Do("NFCTesterManager OnNfcDetected DortezaStarScannerToggle");
        Run(0.1f);
        Assert.False(label.activeSelf);
        Do("NFCTesterManager OnNfcDetected DortezaNFCTestTag");
        Run(Find<NFCTesterManager>("NFCTesterManager").nfcScannerWorksLabelShowTime - 0.1f);
        Assert.True(label.activeSelf);
        Run(0.2f);
        Assert.False(label.activeSelf);
    }

    // On the server the preview's loading bar rises as the photo's parts arrive, then it shows
    // the received JPEG upright and names the file that was saved.
    [Fact]
    public void PhotoPreviewShowsTheUploadThenTheSavedPhoto()
    {
        Host.Reset();
        string data = Data();
        Scenes.Build(Settings.Parse(new[] { "server", "--port", "17960", "--discovery-port", "47960", "--data", data }));
        Run(0.1f);
        int w = Scenes.PatternWidth, h = Scenes.PatternHeight;
        var picture = new Texture2D(w, h);
        picture.SetPixels(Enumerable.Range(0, w * h).Select(i => i < w * h / 2 ? Color.blue : Color.red).ToArray()); // row 0 is the bottom
        var photo = new PhotoData(picture.EncodeToJPG(), 1024);
        var preview = Find<PhotoPreviewController>("PhotoPreviewController");
        float fill = 0;
        for (int i = 0; i < photo.TotalParts; i++)
        {
            CustomNetworkManager.Instance.client.Send(CustomMsgTypes.PhotoDataMessage, photo.GetPart(i));
            Run(0.05f);
            if (i == photo.TotalParts - 1) break;
            Assert.True(preview.loadingBar.foreground.fillAmount > fill);
            fill = preview.loadingBar.foreground.fillAmount;
        }

        var shown = preview.image.sprite;
        Assert.True(preview.image.gameObject.activeSelf && !preview.loadingBar.gameObject.activeSelf);
        Assert.Equal(new Rect(0, 0, w, h), shown.rect);
        Assert.True(shown.texture.GetPixel(0, 0).b > 0.9f && shown.texture.GetPixel(0, h - 1).r > 0.9f);
        Assert.Equal(Directory.GetFiles(Path.Combine(data, "photos")).Single(), preview.storagePath);
    }
}
