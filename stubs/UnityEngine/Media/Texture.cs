// Stand-in for the Unity engine's textures, headless: Texture, Texture2D (a real Color32 pixel buffer,
// PNG/JPG through StbImageSharp and StbImageWriteSharp), RenderTexture (a pixel buffer the renderer
// stand-in fills), RenderTextureDescriptor, Graphics.CopyTexture, AsyncGPUReadback and NativeArray.
// As in Unity, pixel rows run bottom-up: index 0 is the lower left pixel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public class Texture : Object
    {
        private Color32[] _pixels = new Color32[0];
        private int _owner;

        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }

        /// <summary>The pixels, bottom row first. A copy made by Instantiate shares the array until it first
        /// touches it, then takes its own.</summary>
        internal Color32[] Pixels
        {
            get
            {
                if (_owner != GetInstanceID())
                {
                    _pixels = (Color32[])_pixels.Clone();
                    _owner = GetInstanceID();
                }
                return _pixels;
            }
            set
            {
                _pixels = value;
                _owner = GetInstanceID();
            }
        }

        internal void Allocate(int w, int h)
        {
            width = Math.Max(0, w);
            height = Math.Max(0, h);
            Pixels = new Color32[width * height];
        }
    }

    public class Texture2D : Texture
    {
        [SerializeField] private TextureFormat m_Format = TextureFormat.RGBA32;

        private Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored: the stub keeps only one level of pixels, while Unity
        /// also creates mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Format = textureFormat;
            Allocate(width, height);
        }

        public TextureFormat format => m_Format;

        private bool Opaque => m_Format == TextureFormat.RGB24;

        private Color32 Stored(Color32 c)
        {
            if (Opaque) c.a = 255;
            return c;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = Stored(color);
        }

        public Color[] GetPixels() => Array.ConvertAll(Pixels, c => (Color)c);

        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixels(Color[] colors) => SetPixels32(Array.ConvertAll(colors, c => (Color32)c));

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < width * height)
                throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data available in the source array.");
            var copy = new Color32[width * height];
            for (int i = 0; i < copy.Length; i++) copy[i] = Stored(colors[i]);
            Pixels = copy;
        }

        /// <summary>
        /// Apply does nothing here; Unity uploads the pixels to the GPU, but in this stub readers
        /// use the pixel buffer directly, so changes show without it.
        /// </summary>
        public void Apply() { }

        /// <summary>Changes the size; the pixels become blank, as Unity leaves them undefined.</summary>
        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        /// <summary>Reads PNG or JPG data; size and format follow the image. False for data that is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image?.Data == null || image.Width <= 0 || image.Height <= 0) return false;
            m_Format = image.SourceComp == StbImageSharp.ColorComponents.RedGreenBlue || image.SourceComp == StbImageSharp.ColorComponents.Grey
                ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            width = image.Width;
            height = image.Height;
            var pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++, src += 4)
                {
                    pixels[y * width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            Pixels = pixels;
            return true;
        }

        /// <summary>RGBA bytes, top row first, as the encoders take them.</summary>
        private byte[] TopDownBytes(int components)
        {
            var bytes = new byte[width * height * components];
            var pixels = Pixels;
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    bytes[i++] = c.r;
                    bytes[i++] = c.g;
                    bytes[i++] = c.b;
                    if (components == 4) bytes[i++] = c.a;
                }
            }
            return bytes;
        }

        public byte[] EncodeToPNG()
        {
            int components = Opaque ? 3 : 4;
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(TopDownBytes(components), width, height,
                Opaque ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownBytes(3), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream,
                Mathf.Clamp(quality, 1, 100));
            return stream.ToArray();
        }

        /// <summary>Copies a rectangle of RenderTexture.active (bottom-left origin) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var active = RenderTexture.active;
            if (active == null)
            {
                Debug.LogError("ReadPixels was called without an active RenderTexture.");
                return;
            }
            var from = active.Pixels;
            var to = Pixels;
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int fx = sx + x, fy = sy + y, tx = destX + x, ty = destY + y;
                    if (fx < 0 || fy < 0 || fx >= active.width || fy >= active.height) continue;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    to[ty * width + tx] = Stored(from[fy * active.width + fx]);
                }
            }
        }
    }

    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat = RenderTextureFormat.Default, int depthBufferBits = 0) : this()
        {
            this.width = width;
            this.height = height;
            this.colorFormat = colorFormat;
            this.depthBufferBits = depthBufferBits;
            volumeDepth = 1;
            msaaSamples = 1;
            dimension = Rendering.TextureDimension.Tex2D;
        }

        public int width { get; set; }
        public int height { get; set; }
        public int volumeDepth { get; set; }
        public int msaaSamples { get; set; }
        public int depthBufferBits { get; set; }
        public bool autoGenerateMips { get; set; }
        public bool useMipMap { get; set; }
        public RenderTextureFormat colorFormat { get; set; }
        public Rendering.TextureDimension dimension { get; set; }
        public Rendering.ShadowSamplingMode shadowSamplingMode { get; set; }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> Pool = new List<RenderTexture>();
        private RenderTextureDescriptor _descriptor;
        private bool _created;

        private RenderTexture() { }

        public RenderTexture(RenderTextureDescriptor desc)
        {
            if (desc.width <= 0 || desc.height <= 0)
                throw new ArgumentException($"RenderTexture: width and height must be larger than 0 ({desc.width}x{desc.height}).");
            _descriptor = desc;
            Allocate(desc.width, desc.height);
        }

        public RenderTexture(int width, int height, int depth)
            : this(new RenderTextureDescriptor(width, height, RenderTextureFormat.Default, depth)) { }

        public static RenderTexture active { get; set; }

        public RenderTextureDescriptor descriptor => _descriptor;

        public int volumeDepth => _descriptor.volumeDepth;

        public int depth => _descriptor.depthBufferBits;

        /// <summary>
        /// Create only sets a flag: the pixels already exist from the constructor. Unity allocates
        /// the GPU resource here.
        /// </summary>
        public bool Create() => _created = true;

        public bool IsCreated() => _created;

        /// <summary>
        /// Release only clears the flag and keeps the pixels, while Unity frees the GPU resource.
        /// </summary>
        public void Release() => _created = false;

        /// <summary>A render texture of the descriptor's size, reused from those released before.</summary>
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            lock (Pool)
            {
                // Only width and height are matched, so a pooled texture of another format or
                // depth can be returned; Unity matches the whole descriptor. Pooled textures stay
                // in the list for good, while Unity frees those that stay unused for a few frames.
                var found = Pool.Find(rt => rt.width == desc.width && rt.height == desc.height);
                if (found != null)
                {
                    Pool.Remove(found);
                    found._descriptor = desc;
                    return found;
                }
            }
            return new RenderTexture(desc);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            lock (Pool)
            {
                if (!Pool.Contains(temp)) Pool.Add(temp);
            }
        }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src == null || dst == null)
            {
                Debug.LogError("Graphics.CopyTexture called with a null texture.");
                return;
            }
            if (src.width != dst.width || src.height != dst.height)
            {
                Debug.LogError($"Graphics.CopyTexture called with mismatching texture sizes ({src.width}x{src.height} and {dst.width}x{dst.height}).");
                return;
            }
            dst.Pixels = (Color32[])src.Pixels.Clone();
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum TextureDimension
    {
        Unknown = -1,
        None = 0,
        Tex2D = 2
    }

    public enum ShadowSamplingMode
    {
        CompareDepths,
        RawDepth,
        None
    }

    public struct AsyncGPUReadbackRequest
    {
        internal Color32[] Data;
        internal bool Error;
        internal bool Done;

        public bool hasError => Error;

        public bool done => Done;

        /// <summary>
        /// The layer argument is ignored, since the request holds only one layer.
        /// </summary>
        public Unity.Collections.NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            if (!Done || Error) throw new InvalidOperationException("Cannot access the data as it is not available.");
            return new Unity.Collections.NativeArray<T>(MemoryMarshal.Cast<Color32, T>(Data).ToArray());
        }
    }

    /// <summary>The readback takes the pixels at once and calls back on the main thread in the next frame.</summary>
    public static class AsyncGPUReadback
    {
        /// <summary>
        /// The mipIndex, and in the overloads the destination format, are ignored: the data is
        /// always the Color32 pixels of the whole texture, while Unity converts them to the
        /// requested format and level.
        /// </summary>
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, Action<AsyncGPUReadbackRequest> callback)
        {
            var request = new AsyncGPUReadbackRequest
            {
                Data = src == null ? null : (Color32[])src.Pixels.Clone(),
                Error = src == null,
                Done = true
            };
            if (callback != null) Engine.Post(() => callback(request));
            return request;
        }

        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, TextureFormat dstFormat, Action<AsyncGPUReadbackRequest> callback) =>
            Request(src, mipIndex, callback);

        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, Experimental.Rendering.GraphicsFormat dstFormat,
            Action<AsyncGPUReadbackRequest> callback) => Request(src, mipIndex, callback);
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R8G8B8A8_UNorm = 8,
        R8G8B8A8_SRGB = 12
    }
}

namespace Unity.Collections
{
    /// <summary>Stand-in for Unity's native buffer: a managed array.</summary>
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] _items;

        public NativeArray(T[] array) { _items = array; }

        public int Length => _items?.Length ?? 0;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public T[] ToArray() => (T[])_items.Clone();

        public void Dispose() => _items = null;
    }
}
