// Stand-in for the EasyAR SDK's camera (no camera here): CameraDeviceBaseBehaviour with its torch,
// ARCameraBaseBehaviour raising FrameUpdate each frame while a camera device captures, Frame, Image
// and Vector2I. The frame's pixels are static settings a host or test sets.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EasyAR
{
    public struct Vector2I : IEquatable<Vector2I>
    {
        public int x, y;

        public Vector2I(int x, int y) { this.x = x; this.y = y; }

        public bool Equals(Vector2I other) { return x == other.x && y == other.y; }
        public override bool Equals(object obj) { return obj is Vector2I && Equals((Vector2I)obj); }
        public override int GetHashCode() { return x * 31 + y; }
        public static bool operator ==(Vector2I a, Vector2I b) { return a.Equals(b); }
        public static bool operator !=(Vector2I a, Vector2I b) { return !a.Equals(b); }
    }

    public class Image
    {
        public enum PixelFormat { Gray, RGB888, BGR888, RGBA8888, NV21, NV12 }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public PixelFormat Format { get; private set; }
        public byte[] Pixels { get; private set; }

        public Image(int width, int height, PixelFormat format, byte[] pixels)
        {
            Width = width;
            Height = height;
            Format = format;
            Pixels = pixels;
        }
    }

    public class Frame
    {
        public List<Image> Images = new List<Image>();
    }

    public class CameraDeviceBaseBehaviour : MonoBehaviour
    {
        // The sizes the phone's camera supports.
        public static Vector2I[] StandInSupportedSizes;
        // Whether the torch is lit.
        public static bool TorchOn { get; private set; }

        static CameraDeviceBaseBehaviour()
        {
            Reset();
            Host.Resetting += Reset;
        }

        static void Reset()
        {
            StandInSupportedSizes = new[] { new Vector2I(640, 480), new Vector2I(1280, 720), new Vector2I(1920, 1080) };
            TorchOn = false;
        }

        public Vector2 CameraSize = new Vector2(640, 480);
        public Vector2I[] SupportedSize { get { return StandInSupportedSizes; } }
        public bool Capturing { get; private set; }

        protected virtual void Awake() { ARBuilder.Instance.CameraDeviceBehaviours.Add(this); }
        protected virtual void OnDestroy() { ARBuilder.Instance.CameraDeviceBehaviours.Remove(this); }

        /// <summary>
        /// The SDK's open, close, start and stop drive the phone's camera; in this stub they only
        /// set Capturing and log.
        /// </summary>
        public void OpenAndStart() { SetCapturing(true, "open at " + CameraSize.x + "x" + CameraSize.y + " and start"); }
        public void Close() { SetCapturing(false, "close"); }
        public void StartCapture() { SetCapturing(true, "start capture"); }
        public void StopCapture() { SetCapturing(false, "stop capture"); }

        void SetCapturing(bool capturing, string what)
        {
            Capturing = capturing;
            Debug.Log("Camera device " + gameObject.name + ": " + what);
        }

        /// <summary>
        /// The SDK switches the phone's torch; in this stub only the static TorchOn flag changes,
        /// and every device shares it.
        /// </summary>
        public void SetFlashTorchMode(bool on)
        {
            TorchOn = on;
            Debug.Log("Camera device " + gameObject.name + ": torch " + (on ? "on" : "off"));
        }
    }

    public class ARCameraBaseBehaviour : MonoBehaviour
    {
        // The picture the camera sees: a host or test sets it. Width or height 0 takes the capturing
        // device's CameraSize; null pixels give a blank (zeroed) picture of that size.
        public static int FrameWidth, FrameHeight;
        public static Image.PixelFormat FrameFormat;
        public static byte[] FramePixels;

        static ARCameraBaseBehaviour()
        {
            Reset();
            Host.Resetting += Reset;
        }

        static void Reset()
        {
            FrameWidth = FrameHeight = 0;
            FrameFormat = Image.PixelFormat.RGB888;
            FramePixels = null;
        }

        public event Action<ARCameraBaseBehaviour, Frame> FrameUpdate;

        protected virtual void Update()
        {
            var device = ARBuilder.Instance.CameraDeviceBehaviours.FirstOrDefault(d => d.Capturing);
            if (device == null || FrameUpdate == null)
                return;
            int width = FrameWidth > 0 ? FrameWidth : (int)device.CameraSize.x;
            int height = FrameHeight > 0 ? FrameHeight : (int)device.CameraSize.y;
            var frame = new Frame();
            frame.Images.Add(new Image(width, height, FrameFormat, FramePixels ?? new byte[BlankSize(width, height)]));
            FrameUpdate(this, frame);
        }

        static int BlankSize(int width, int height)
        {
            switch (FrameFormat)
            {
                case Image.PixelFormat.Gray: return width * height;
                case Image.PixelFormat.RGBA8888: return width * height * 4;
                case Image.PixelFormat.NV12:
                case Image.PixelFormat.NV21: return width * height * 3 / 2;
                default: return width * height * 3;
            }
        }
    }
}
