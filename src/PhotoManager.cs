/*
 * Coordinates photo capture and transfer between networked devices around a shared photo dock.
 * Each device records whether it is docked under its own id in deviceInPhotoDock. Update turns
 * changes of "any device docked" into EnteredPhotoDock and LeftPhotoDock events, and those events
 * report the status to the server, which stores each reported device. When the server sends a
 * take-photo command, a docked client runs a beep countdown, switches the AR camera to a large
 * capture size, grabs the next camera frame, converts it off the main thread, and streams it as
 * JPEG parts at a limited rate. The server reassembles parts per photo id and raises
 * photoDataComplete or retrievedPhotoPart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using EasyAR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PhotoManager : SingletonBehaviour<PhotoManager>, IEscapeRoomCore {
    /// <summary>
    /// Upper bound on parts sent per second of elapsed transfer time in SendLastPictureToServer.
    /// </summary>
    public float packetsPerSecond = 250f;

    public string photoStoragePath;
    /// <summary>
    /// Used by SavePhoto when photoStoragePath is null or empty.
    /// </summary>
    private string defaultPhotoStoragePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Dorteza");
    public string photoStorageFilenameDateFormat = "yyyyMMddHHmmss";

    public string expectedNfcContent = "DortezaPhotoDock"; // temporary, while we only have NFC, not BT proximity

    /// <summary>
    /// Countdown length in seconds; each second plays one beep.
    /// </summary>
    [Unit("s")]
    public int countdownSeconds = 5;

    /// <summary>
    /// Seconds remaining at or below which the countdown plays the medium beep with a longer flash,
    /// unless the long-beep threshold also applies.
    /// </summary>
    [Unit("s")]
    public int useMediumBeepFrom = 3;

    /// <summary>
    /// Seconds remaining at or below which the countdown plays the long beep and switches the torch
    /// on for the shot.
    /// </summary>
    [Unit("s")]
    public int useLongBeepFrom = 1;

    public AudioClip shortBeep;
    public AudioClip mediumBeep;
    public AudioClip longBeep;
    public AudioClip takePictureSound;

    public UnityEngine.UI.Image debugImage;

    public ARCameraBaseBehaviour arCamera;
    public CameraDeviceBaseBehaviour arCameraDevice;

    /// <summary>
    /// Used only when the camera reports no supported sizes at all.
    /// </summary>
    public Vector2I fallbackPhotoCaptureSize = new Vector2I(1920, 1080);
    /// <summary>
    /// Chosen for capture when both preferred dimensions are positive and the camera lists this
    /// exact size; otherwise the largest supported size is used.
    /// </summary>
    public int preferredPhotoCaptureWidth = 1280;
    public int preferredPhotoCaptureHeight = 720;

    public PhotoDataEvent photoDataComplete;
    public PhotoDataEvent retrievedPhotoPart;

    [ReadOnly]
    public Dictionary<string, bool> deviceInPhotoDock = new Dictionary<string, bool>();

    [Buttons("Take Picture", nameof(TakePicture),
        "Countdown Photo Capture", nameof(StartPhotoCaptureWithCountdown),
        "Dock", nameof(DebugDock),
        "Undock", nameof(DebugUndock))]
    public Nothing debug;

    [ReadOnly]
    [Header("Dynamic")]
    public Texture2D lastPicture;

    /// <summary>
    /// Id of the photo whose parts are being sent; it is null or empty when no transfer is running,
    /// which lets a queued send start.
    /// </summary>
    [ReadOnly]
    public string currentlySendingPhotoUuid;

    [ReadOnly]
    public int currentlySendingPhotoTotalParts;

    [ReadOnly]
    public int currentlySendingPhotoLastPartSend;

    [ReadOnly]
    public string lastReceivedPhotoUuid;

    [ReadOnly]
    public string lastReceivedPhotoMissingParts;

    [ReadOnly]
    public int lastReceivedPhotoTotalParts;

    [ReadOnly]
    public int lastReceivedPhotoLastPartReceived;

    /// <summary>
    /// Camera size read at initialization and restored by StopPhotoCapture.
    /// </summary>
    [ReadOnly]
    public Vector2I defaultCaptureSize;

    /// <summary>
    /// Photos being received on the server, looked up by id; cleared on escape-room reset.
    /// </summary>
    private List<PhotoData> transferedPhotos = new List<PhotoData>();

    public UnityEvent EnteredPhotoDock;
    public UnityEvent LeftPhotoDock;

    /// <summary>
    /// AnyInDock from the previous frame, so Update raises the dock events only on a change.
    /// </summary>
    private bool anyInPhotoDockLastFrame;

    public void DebugDock() {
        SelfInDock = true;
    }

    public void DebugUndock() {
        SelfInDock = false;
    }

    public void OnNfcDetected(string tagContent) {
        Debug.Log("Photomanager detected NFC " + tagContent);
        if (tagContent == expectedNfcContent) {
            SelfInDock = true;
        }
    }

    public void OnNfcLost() {
        Debug.Log("inPhotoDock = false;");
        SelfInDock = false;
    }

    /// <summary>
    /// Reads and writes this device's own entry, keyed by the network manager's current id; an
    /// absent entry counts as not docked.
    /// </summary>
    public bool SelfInDock {
        get {
            var currentGuid = CustomNetworkManager.Instance.currentGuid;
            if (deviceInPhotoDock.ContainsKey(currentGuid)) { return deviceInPhotoDock[currentGuid]; }
            return false;
        }
        set {
            var currentGuid = CustomNetworkManager.Instance.currentGuid;
            deviceInPhotoDock[currentGuid] = value;
            Debug.Log("Device " + currentGuid + " inPhotoDock = " + value);
        }
    }

    private bool AnyInDock =>
        deviceInPhotoDock.Any(kv => kv.Value);

    public void DebugTogglePhotoDock() {
        SelfInDock = !SelfInDock;
    }

    // Update is called once per frame
    private void Update() {
        // Edge detection example with two devices: the first docking fires EnteredPhotoDock, a
        // second docking fires nothing, and LeftPhotoDock fires only once both have left.
        var nowInPhotoDock = AnyInDock;
        if (nowInPhotoDock != anyInPhotoDockLastFrame) {
            Debug.Log("Detecting phone " + (nowInPhotoDock ? "entered" : "left") + " the photo dock");
            if (nowInPhotoDock) { EnteredPhotoDock.Invoke(); }
            else { LeftPhotoDock.Invoke(); }
        }

        anyInPhotoDockLastFrame = nowInPhotoDock;
    }

    public void SendTakePhotoCommand() {
        // Only the server broadcasts the command; clients handle it in OnTakePhotoMessage.
        if (!CustomNetworkManager.Instance.IsServer) { return; }
        NetworkServer.SendToAll(CustomMsgTypes.TakePhotoMessage, new TakePhotoMessage());
    }

    public void StartPhotoCaptureWithCountdown() {
        // This check uses this device's own entry, not AnyInDock.
        if (SelfInDock) {
            StartCoroutine(PhotoCaptureWithCountdown());
        }
        else { Debug.LogWarning("StartPhotoCaptureWithCountdown called, but not in photo dock; ignoring"); }
    }

    private IEnumerator PhotoCaptureWithCountdown() {
        // Only clients take photos; on the server the coroutine ends at once without touching the
        // camera.
        if (CustomNetworkManager.Instance.IsServer) { yield break; }
        StartPhotoCapture();

        {
            // With the defaults 5, 3 and 1: seconds 5 and 4 play the short beep with a brief
            // flash, 3 and 2 the medium beep, and 1 the long beep with the torch switched on.
            var countdown = countdownSeconds;
            while (countdown > 0) {
                if (countdown <= useLongBeepFrom) {
                    SFXManager.Play(longBeep);
                    SingletonBehaviour<ARFlashlightManager>.Get().SetTorchEnabled(true);
                }
                else if (countdown <= useMediumBeepFrom) {
                    SFXManager.Play(mediumBeep);
                    SingletonBehaviour<ARFlashlightManager>.Get().Flash(0.9f);
                }
                else {
                    SFXManager.Play(shortBeep);
                    SingletonBehaviour<ARFlashlightManager>.Get().Flash(0.05f);
                }

                yield return new WaitForSeconds(1);
                Debug.Log("Photo countdown: " + countdown);
                // Leaving the dock ends the countdown early. The check after the loop then skips
                // the picture, but capture mode is still stopped below.
                if (!SelfInDock) { break; }
                countdown--;
            }
        }
        if (SelfInDock) {
            yield return StartCoroutine(TakePictureCoroutine());
        }

        StopPhotoCapture();
    }

    private bool inPhotoCaptureMode;

    public void StartPhotoCapture() {
        // Guard so repeated calls do not reopen the camera; StopPhotoCapture undoes only what this
        // call set.
        if (inPhotoCaptureMode) { return; }
        var captureSize = GetMaximumCameraCaptureSize();
        SetCameraCaptureSize(captureSize);
        arCameraDevice.StartCapture();
        inPhotoCaptureMode = true;
    }

    public void StopPhotoCapture() {
        if (!inPhotoCaptureMode) { return; }
        SetCameraCaptureSize(defaultCaptureSize);
        arCameraDevice.StopCapture();
        inPhotoCaptureMode = false;
    }

    private void SetCameraCaptureSize(Vector2I cameraSize) {
        var requested = new Vector2(cameraSize.x, cameraSize.y);
        // The camera is reopened only when the requested size differs from the current one.
        if (arCameraDevice.CameraSize == requested) { return; }

        Debug.Log("Switching AR Camera preview size to " + cameraSize.x + "x" + cameraSize.y);

        // The size is changed only while the device is closed; the camera is then reopened at the
        // new size.
        arCameraDevice.Close();
        arCameraDevice.CameraSize = requested;

        arCameraDevice.OpenAndStart();
    }

    public void TakePicture() {
        StartCoroutine(TakePictureCoroutine());
    }

    private IEnumerator TakePictureCoroutine() {
        // OnFrameUpdate copies the next camera image into lastFrameImage and clears this flag, so
        // the loop waits at least one frame, until a frame arrives.
        captureNextFrame = true;
        while (captureNextFrame) {
            yield return null;
        }

        // Tells the server the countdown ended so it plays the shutter sound, and turns off the
        // torch lit during the last countdown second.
        if (CustomNetworkManager.Instance.client != null) {
            CustomNetworkManager.Instance.client.Send(CustomMsgTypes.PhotoCountdownFinished,
                new PhotoCountdownFinishedMessage());

            SingletonBehaviour<ARFlashlightManager>.Get().SetTorchEnabled(false);

            yield return null;
        }

        // Width and height are read before the worker starts; the conversion runs on a background
        // thread and is polled once per frame below.
        var worker = new ImageConverterBackgroundWorker(lastFrameImage);
        var width = lastFrameImage.width;
        var height = lastFrameImage.height;
        worker.RunWorkerAsync();

        while (worker.Result == null) {
            // Result is read again after IsBusy: the worker sets it before it stops being busy.
            if (!worker.IsBusy && worker.Result == null) { Debug.LogError("Could not convert the camera frame to a photo"); yield break; }
            yield return null;
        }

        // The worker has already flipped the pixels into bottom-up row order, which is the order
        // SetPixels expects.
        var pictureTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        pictureTexture.SetPixels(worker.Result);
        pictureTexture.filterMode = FilterMode.Point;
        pictureTexture.Apply();
        lastPicture = pictureTexture;
        // Reset makes this image transparent; setting it to white makes it visible again.
        if (debugImage != null) {
            debugImage.sprite = Sprite.Create(lastPicture,
                new Rect(0, 0, lastPicture.width, lastPicture.height), new Vector2(0.5f, 0.5f));

            debugImage.color = Color.white; // lol, why do I have to do this?
        }

        // Sending runs as its own coroutine, so a later photo waits there until this one's
        // transfer finishes.
        StartCoroutine(SendLastPictureToServer());
        yield return null;
    }

    /// <summary>
    /// Multiplier that turns a byte value into a color channel.
    /// </summary>
    const float INV_256 = (1.0f / 256.0f);

    private static float ByteToFloat(byte byt) {
        return byt * INV_256;
    }

    /// <summary>
    /// Converts a captured raw frame into a Color array on a BackgroundWorker thread. Result stays
    /// null until the whole image is done, which is what TakePictureCoroutine polls.
    /// </summary>
    private class ImageConverterBackgroundWorker : BackgroundWorker {
        public ImageConverterBackgroundWorker(RawImage toConvert) {
            WorkerReportsProgress = true;
            this.toConvert = toConvert;
            Result = null;
        }

        private RawImage toConvert;

        public Color[] Result { get; private set; }

        protected override void OnDoWork(DoWorkEventArgs e) {
            var width = toConvert.width;
            var height = toConvert.height;
            var rawImageData = toConvert.data;
            var toReturn = new Color[width * height];

            var converter = GetColorConverterForFormat(toConvert.format);

            for (var j = 0; j < height; j++) {
                // Progress is reported as the percentage of rows done.
                ReportProgress(j * 100 / height);
                for (var i = 0; i < width; i++) {
                    // Camera rows run top-down while texture rows run bottom-up, so source row j
                    // lands in row height − j − 1; in a 720-row frame, row 0 becomes row 719.
                    toReturn[i + (height - j - 1) * width] = converter.GetColorForPixel(i, j, width, height, ref rawImageData);
                }
            }
            ReportProgress(100, "Done");

            // Result is assigned only after every pixel is written.
            e.Result = Result = toReturn;
        }
    }

    /// <summary>
    /// Maps a pixel position to a color for one raw pixel layout; implementations index the raw
    /// buffer directly.
    /// </summary>
    private interface ColorConverter {
        Color GetColorForPixel(int x, int y, int width, int height, ref byte[] rawImageData);
    }

    /// <summary>
    /// Three bytes per pixel, stored blue, green, red; pixel (x, y) starts at byte (x + y·width)·3.
    /// </summary>
    private class BGR888ColorConverter : ColorConverter {
        public Color GetColorForPixel(int x, int y, int width, int height, ref byte[] rawImageData) {
            return new Color(
                ByteToFloat(rawImageData[(x + y * width) * 3 + 2]),
                ByteToFloat(rawImageData[(x + y * width) * 3 + 1]),
                ByteToFloat(rawImageData[(x + y * width) * 3])
            );
        }
    }

    private class RGB888ColorConverter : ColorConverter {
        public Color GetColorForPixel(int x, int y, int width, int height, ref byte[] rawImageData) {
            return new Color(
                ByteToFloat(rawImageData[(x + y * width) * 3]),
                ByteToFloat(rawImageData[(x + y * width) * 3 + 1]),
                ByteToFloat(rawImageData[(x + y * width) * 3 + 2])
            );
        }
    }

    /// <summary>
    /// One luminance byte per pixel, copied to all three channels.
    /// </summary>
    private class GrayScaleColorConverter : ColorConverter {
        public Color GetColorForPixel(int x, int y, int width, int height, ref byte[] rawImageData) {
            var lum = ByteToFloat(rawImageData[x + y * width]);
            return new Color(lum, lum, lum);
        }
    }

    /// <summary>
    /// Four bytes per pixel, with the alpha byte kept.
    /// </summary>
    private class RGBA8888ColorConverter : ColorConverter {
        public Color GetColorForPixel(int x, int y, int width, int height, ref byte[] rawImageData) {
            return new Color(
                ByteToFloat(rawImageData[(x + y * width) * 4]),
                ByteToFloat(rawImageData[(x + y * width) * 4 + 1]),
                ByteToFloat(rawImageData[(x + y * width) * 4 + 2]),
                ByteToFloat(rawImageData[(x + y * width) * 4 + 3])
            );
        }
    }

    private abstract class YUVColorConverter : ColorConverter {
        public abstract Color GetColorForPixel(int x, int y, int width, int height, ref byte[] rawImageData);

        /// <summary>
        /// Converts video-range YUV to RGB with fixed coefficients, clamping each channel to 0–255
        /// before scaling; for example, y=16 with u=v=128 gives black.
        /// </summary>
        protected Color YUVToColor(byte y, byte u, byte v) {
            var r = (1.164f * (y - 16) + 1.596f * (v - 128));
            var g = (1.164f * (y - 16) - 0.813f * (v - 128) - 0.391f * (u - 128));
            var b = (1.164f * (y - 16) + 2.018f * (u - 128));

            // Clamp.
            r = (r < 0) ? 0 : (r > 255) ? 255 : r;
            g = (g < 0) ? 0 : (g > 255) ? 255 : g;
            b = (b < 0) ? 0 : (b > 255) ? 255 : b;

            return new Color(r * INV_256, g * INV_256, b * INV_256);
            
        }
    }
    
    // from https://developer.android.com/reference/android/hardware/Camera.Parameters#setPreviewFormat(int)
    private class YUVNV21ColorConverter : YUVColorConverter {
        /// <summary>
        /// NV21 stores a full-resolution Y plane followed by one interleaved V,U row for every two
        /// image rows, each pair shared by two columns. Here i &amp; ~1 picks the even column of
        /// the pair and j &gt;&gt; 1 picks the chroma row.
        /// </summary>
        public override Color GetColorForPixel(int i, int j, int width, int height, ref byte[] rawImageData) {
            var frameSize = height * width;
            var y = rawImageData[i + j * width]; // & 0xff
            var u = rawImageData[frameSize + (j >> 1) * width + (i & ~1) + 1]; // & 0xff
            var v = rawImageData[frameSize + (j >> 1) * width + (i & ~1)]; // & 0xff
            return YUVToColor(y, u, v);
        }
    }

    // from https://developer.android.com/reference/android/hardware/Camera.Parameters#setPreviewFormat(int)
    private class YUVNV12ColorConverter : YUVColorConverter {
        /// <summary>
        /// Same layout as NV21, but with U and V swapped within each pair.
        /// </summary>
        public override Color GetColorForPixel(int i, int j, int width, int height, ref byte[] rawImageData) {
            var frameSize = height * width;
            var y = rawImageData[i + j * width]; // & 0xff
            var u = rawImageData[frameSize + (j >> 1) * width + (i & ~1)]; // & 0xff
            var v = rawImageData[frameSize + (j >> 1) * width + (i & ~1) + 1]; // & 0xff
            return YUVToColor(y, u, v);
        }
    }

    /// <summary>
    /// Picks the converter for the frame's pixel format; unknown formats fall back to BGR888 with a
    /// warning.
    /// </summary>
    private static ColorConverter GetColorConverterForFormat(EasyAR.Image.PixelFormat format) {
        switch (format) {
            case EasyAR.Image.PixelFormat.Gray:
                return new GrayScaleColorConverter();
            case EasyAR.Image.PixelFormat.BGR888:
                return new BGR888ColorConverter();
            case EasyAR.Image.PixelFormat.RGB888:
                return new RGB888ColorConverter();
            case EasyAR.Image.PixelFormat.RGBA8888:
                return new RGBA8888ColorConverter();
            case EasyAR.Image.PixelFormat.NV12:
                return new YUVNV12ColorConverter();
            case EasyAR.Image.PixelFormat.NV21:
                return new YUVNV21ColorConverter();
            default:
                Debug.LogWarning("Could not find a color converter, falling back to BGR888");
                return new BGR888ColorConverter();
        }
    }

    struct RawImage {
        public byte[] data;
        public int width;
        public int height;
        public EasyAR.Image.PixelFormat format;
    }

    private RawImage lastFrameImage;
    private bool captureNextFrame;

    /// <summary>
    /// Subscribed to the AR camera's frame event. When a capture is pending, it keeps the last
    /// image of the frame and clears the flag.
    /// </summary>
    private void OnFrameUpdate(ARCameraBaseBehaviour a, EasyAR.Frame f) {
        if (captureNextFrame && f.Images.Count > 0) {
            var image = f.Images.Last();

            lastFrameImage = new RawImage {
                data = image.Pixels, width = image.Width, height = image.Height, format = image.Format
            };

            captureNextFrame = false;
        }
    }

    private IEnumerator SendLastPictureToServer() {
        var transferStartTime = Time.time;
        var client = CustomNetworkManager.Instance.client;
        // Without a client the coroutine stops with this exception before anything is encoded.
        if (client == null) { throw new NetworkConnectionException("Can't send the photo, no connection"); }

        // Encodes at JPEG quality 95 and splits the bytes into parts of the message data size,
        // which the receiver also uses.
        var rawData = lastPicture.EncodeToJPG(95);
        var photoData = new PhotoData(rawData, PhotoDataMessage.DATA_SIZE);

        // Waits while another photo's parts are still being sent.
        while (!currentlySendingPhotoUuid.IsNullOrEmpty() &&
               currentlySendingPhotoUuid != photoData.UUID) { yield return null; }

        currentlySendingPhotoUuid = photoData.UUID;

        {
            var i = 0;
            while (i < photoData.TotalParts) {
                yield return null;
                var currentTime = Time.time;
                // Parts allowed so far = elapsed seconds × rate. At 250 per second after 0.1 s
                // this is 25, and since i may equal it, parts 0 to 25 go out. The start time is
                // taken before the wait above, so after waiting for another transfer, the first
                // frame can send a large batch.
                var packetsAllowedToSend = (int) ((currentTime - transferStartTime) * packetsPerSecond);
                while (i <= packetsAllowedToSend && (i < photoData.TotalParts))
                {
                    var message = photoData.GetPart(i);
                    CustomNetworkManager.Instance.client.Send(CustomMsgTypes.PhotoDataMessage, message);
                    i++;
                }
                // Shown in the inspector as the count of parts sent so far.
                currentlySendingPhotoLastPartSend = i;
            }
        }
        // Clearing the id lets a waiting send start.
        currentlySendingPhotoUuid = null;
    }

    private void OnPhotoDataMessage(NetworkMessage netMsg) {
        var msg = netMsg.ReadMessage<PhotoDataMessage>();
        Debug.Log("Received photo " + msg.uuid + " part " + msg.dataId);

        // Parts are grouped by photo id; the first part seen for a new id creates an empty buffer
        // of the announced size.
        var matchingData = transferedPhotos.FirstOrDefault(p => msg.uuid == p.UUID);
        if (matchingData == null) {
            if (msg.totalBytes <= 0) {
                Debug.LogWarning("Ignoring photo " + msg.uuid + " with invalid size " + msg.totalBytes);
                return;
            }
            matchingData = new PhotoData(msg.uuid, PhotoDataMessage.DATA_SIZE, msg.totalBytes);
            transferedPhotos.Add(matchingData);
        }
        else if (matchingData.Complete) {
            return;
        }

        matchingData.SetPart(msg);

        if (matchingData.Complete) {
            photoDataComplete.Invoke(matchingData);
        }
        else {
            retrievedPhotoPart.Invoke(matchingData);
        }

        lastReceivedPhotoUuid = matchingData.UUID;
        lastReceivedPhotoLastPartReceived = msg.dataId;
        lastReceivedPhotoTotalParts = matchingData.TotalParts;
        // Inspector summaries; missing part ids are joined as a comma-separated list.
        lastReceivedPhotoMissingParts = string.Join(",", matchingData.MissingParts.Select(s => s.ToString()).ToArray());
    }

    public void OnEscapeRoomReset() {
        transferedPhotos.Clear();
        // Also forgets every device's dock state, so Update reports a leave on the next frame if
        // any device was docked.
        deviceInPhotoDock.Clear();
        lastPicture = null;
        if (debugImage != null) {
            // Alpha 0 hides the preview until a new picture sets it back to white.
            debugImage.color = new Color(1, 1, 1, 0);
        }
    }

    public void OnEscapeRoomStart() {
    }

    public void OnEscapeRoomPause() {
    }

    public void OnEscapeRoomCompleted() {
    }

    public void OnEscapeRoomFailed() {
    }

    protected override void OnDestroying() {
    }

    protected override void OnEnabling() {
        // Frame capture depends on this subscription; without it captureNextFrame is never
        // cleared.
        arCamera.FrameUpdate += OnFrameUpdate;
    }

    protected override void OnInitialize() {
        if (arCameraDevice != null) {
            // Remembers the camera's starting size so StopPhotoCapture can restore it.
            defaultCaptureSize = new Vector2I((int) arCameraDevice.CameraSize.x, (int) arCameraDevice.CameraSize.y);
        }

        // Both dock events send the current status, so the server's table follows each change.
        EnteredPhotoDock.AddListener(SendPhotoDockStatusMessage);
        LeftPhotoDock.AddListener(SendPhotoDockStatusMessage);

        // Server handlers are registered unconditionally. Client handlers need a client object, so
        // they are registered on each connection, and immediately if a connection already exists.
        RegisterServerMessages();
        CustomNetworkManager.Instance.OnClientConnection.AddListener(connectionId => {
            RegisterClientMessages();
            // On each connection the current dock status is sent right away, so the server learns
            // it without waiting for a change.
            SendPhotoDockStatusMessage();
        });
        if (CustomNetworkManager.Instance.IsClient && CustomNetworkManager.Instance.IsClientConnected()) {
            RegisterClientMessages();
        }
    }

    private void SendPhotoDockStatusMessage() {
        Debug.Log("Sending PhotoDockStatusChangedMessage");
        var client = CustomNetworkManager.Instance.client;
        if (client == null) {
            Debug.LogError("Can't send the photo dock status; no connection");
            return;
        }

        client.Send(CustomMsgTypes.PhotoDockStatusChanged,
            new PhotoDockStatusChangedMessage {
                inPhotoDock = SelfInDock,
                guid = CustomNetworkManager.Instance.currentGuid
            });
    }

    private void RegisterServerMessages() {
        NetworkServer.RegisterHandler(CustomMsgTypes.PhotoDataMessage, OnPhotoDataMessage);
        NetworkServer.RegisterHandler(CustomMsgTypes.PhotoDockStatusChanged, OnPhotoDockStatusChangedMessage);
        NetworkServer.RegisterHandler(CustomMsgTypes.PhotoCountdownFinished, OnPhotoCountdownFinishedMessage);
    }

    private void RegisterClientMessages() {
        var client = CustomNetworkManager.Instance.client;
        if (client == null) { return; }

        client.RegisterHandler(CustomMsgTypes.TakePhotoMessage, OnTakePhotoMessage);
    }

    private void OnTakePhotoMessage(NetworkMessage netMsg) {
        StartPhotoCaptureWithCountdown();
    }

    private void OnPhotoCountdownFinishedMessage(NetworkMessage netMsg) {
        SFXManager.Play(takePictureSound);
    }

    private void OnPhotoDockStatusChangedMessage(NetworkMessage netMsg) {
        Debug.Log("Received PhotoDockStatusChangedMessage");
        var msg = netMsg.ReadMessage<PhotoDockStatusChangedMessage>();
        // Stores the reported state under the sender's device id; a repeated id overwrites its
        // earlier entry.
        deviceInPhotoDock[msg.guid] = msg.inPhotoDock;
    }

    private Vector2I GetMaximumCameraCaptureSize() {
        var supportedSize = arCameraDevice.SupportedSize;
        // For example, the preferred 1280×720 is returned only if that exact size is listed.
        if (preferredPhotoCaptureHeight > 0 && preferredPhotoCaptureWidth > 0) {
            var preferred = new Vector2I(preferredPhotoCaptureWidth, preferredPhotoCaptureHeight);
            if (supportedSize.Contains(preferred)) { return preferred; }
        }

        Debug.Log("Supported sizes: " +
                  string.Join(",",
                      supportedSize.Select(s => "(" + s.x + "," + s.y + ")").ToArray()));

        if (supportedSize.Length == 0) { return fallbackPhotoCaptureSize; }

        // Otherwise the widest size wins, and ties go to the taller one: 1920×1440 beats
        // 1920×1080.
        var max = supportedSize[0];
        foreach (var size in supportedSize) {
            if (size.x > max.x ||
                size.x == max.x && size.y > max.y) {
                max = size;
            }
        }

        return max;
    }

    public void SavePhoto(PhotoData photo) {
        if (!photo.Complete) { throw new InvalidOperationException("Cannot write an incomplete photo to a file"); }

        // The name is IMG followed by the current time in the configured date format, with a .jpg
        // extension.
        var filename = "IMG" + DateTime.Now.ToString(photoStorageFilenameDateFormat) + ".jpg";
        var directory = photoStoragePath.IsNullOrEmpty() ? defaultPhotoStoragePath : photoStoragePath;

        if (!Directory.Exists(directory)) { Directory.CreateDirectory(directory); }

        var path = Path.Combine(directory, filename);
        // A second photo within the same second gets a numbered name instead of overwriting the first.
        for (var n = 2; File.Exists(path); n++) { path = Path.Combine(directory, Path.GetFileNameWithoutExtension(filename) + "-" + n + ".jpg"); }
        File.WriteAllBytes(path, photo.RawData);
        // Setting the path raises StoragePathSet, which lets a preview pick up the saved file
        // location.
        photo.StoragePath = path;
    }
}
