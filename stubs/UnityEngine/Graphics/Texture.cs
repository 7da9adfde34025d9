// Stand-in for Unity's textures (the engine and its GPU are not available here): Texture, Texture2D,
// RenderTexture and WebCamTexture; Texture2D and RenderTexture keep their pixels in memory, row 0 at
// the bottom as in Unity.
// Texture2D.EncodeToJPG hands on to the StbImageWriteSharp package, Texture2D.LoadImage to StbImageSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        internal Color[] pixels; // null for textures whose pixels the stand-in does not hold

        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        // Bilinear sample at normalized (u, v), wrapping around the edges (Unity's default Repeat).
        internal Color Sample(double u, double v)
        {
            int w = width, h = height;
            double fx = u * w - 0.5, fy = v * h - 0.5;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = (float)(fx - x0), ty = (float)(fy - y0);
            Color Px(int x, int y) => pixels[Wrap(y, h) * w + Wrap(x, w)];
            return Color.LerpUnclamped(
                Color.LerpUnclamped(Px(x0, y0), Px(x0 + 1, y0), tx),
                Color.LerpUnclamped(Px(x0, y0 + 1), Px(x0 + 1, y0 + 1), tx), ty);
        }

        static int Wrap(int i, int n) => ((i % n) + n) % n;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) =>
            pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color GetPixelBilinear(float u, float v) => Sample(u, v);

        public void Apply() { }

        // Copies a block of the active RenderTexture (bottom-left origin) into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height)
                        SetPixel(destX + x, destY + y, rt.pixels[sy * rt.width + sx]);
                }
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        // JPEG of the image upright: the file's first row is Unity's top row.
        public byte[] EncodeToJPG(int quality)
        {
            var rgb = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 3;
                    rgb[i] = c.r; rgb[i + 1] = c.g; rgb[i + 2] = c.b;
                }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
                return stream.ToArray();
            }
        }

        // Decodes a JPEG or PNG into this texture, which takes the image's size; false if the data is no image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = image.Width;
            height = image.Height;
            format = TextureFormat.RGBA32;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4; // the file's first row is Unity's top row
                    pixels[(height - 1 - y) * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        static RenderTexture() { Host.Resetting += () => active = null; }

        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            pixels = new Color[width * height];
        }
    }

    // A stand-in webcam: it plays a blank picture at the resolution DefaultWidth x DefaultHeight.
    public class WebCamTexture : Texture
    {
        public static int DefaultWidth = 640, DefaultHeight = 480;

        public WebCamTexture() { }
        public WebCamTexture(int requestedWidth, int requestedHeight)
        {
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
        }

        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        // As in Unity, the size is a 16x16 placeholder until the camera's first frame, which comes the frame after Play.
        public override int width { get { return didUpdateThisFrame ? DefaultWidth : 16; } set { } }
        public override int height { get { return didUpdateThisFrame ? DefaultHeight : 16; } set { } }
        public int videoRotationAngle => 0;
        public bool isPlaying { get; private set; }
        public bool didUpdateThisFrame => isPlaying && Time.frameCount > playedAt;
        int playedAt;

        public void Play() { isPlaying = true; playedAt = Time.frameCount; }
        public void Stop() { isPlaying = false; }
    }
}
