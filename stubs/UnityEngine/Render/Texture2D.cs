// Stand-in for the engine's UnityEngine.Texture2D: a real pixel array (row 0 at the bottom, as in the
// engine) with GetPixel(s)/SetPixels, raw data, Resize, and PNG encoding and image decoding through SkiaSharp.
// Apply uploads nothing; ReadPixels has no rendered picture to read, so it leaves the pixels as they are.
using System;
using SkiaSharp;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        int m_MipCount = 1;

        // A placeholder for art loaded by name (Resources) is a small blank texture.
        Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            format = textureFormat;
            m_MipCount = mipChain ? MipCount(m_Width, m_Height) : 1;
        }

        static int MipCount(int w, int h)
        {
            int n = 1;
            for (int s = Math.Max(w, h); s > 1; s >>= 1) n++;
            return n;
        }

        public TextureFormat format { get; private set; }

        public override int mipmapCount { get { return m_MipCount; } }

        /// <summary>The engine's size of the texture: its pixels in its format, a third more with a mip chain.</summary>
        internal override long MemorySize
        {
            get
            {
                double bpp;
                switch (format)
                {
                    case TextureFormat.DXT1: bpp = 0.5; break;
                    case TextureFormat.Alpha8: case TextureFormat.R8: case TextureFormat.DXT5: bpp = 1; break;
                    case TextureFormat.ARGB4444: case TextureFormat.RGBA4444: case TextureFormat.RGB565: case TextureFormat.R16:
                    case TextureFormat.RG16: case TextureFormat.RHalf: bpp = 2; break;
                    case TextureFormat.RGB24: bpp = 3; break;
                    case TextureFormat.RGBAHalf: case TextureFormat.RGFloat: bpp = 8; break;
                    case TextureFormat.RGBAFloat: bpp = 16; break;
                    default: bpp = 4; break;
                }
                double bytes = (double)m_Width * m_Height * bpp;
                return (long)(m_MipCount > 1 ? bytes * 4.0 / 3.0 : bytes);
            }
        }

        /// <summary>The pixels, made (transparent black) when first needed so that big unused targets cost nothing.</summary>
        Color[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
                return m_Pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
            x = Wrap(x, m_Width);
            y = Wrap(y, m_Height);
            return Pixels[y * m_Width + x];
        }

        int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Clamp) return Math.Min(Math.Max(v, 0), size - 1);
            v %= size;
            return v < 0 ? v + size : v;
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        /// <summary>The pixels of a mip level: level 0 as stored, smaller levels averaged from it in square blocks.</summary>
        public Color[] GetPixels(int miplevel)
        {
            if (miplevel <= 0) return GetPixels();
            int w = Math.Max(1, m_Width >> miplevel), h = Math.Max(1, m_Height >> miplevel);
            int bw = Math.Max(1, m_Width / w), bh = Math.Max(1, m_Height / h);
            Color[] src = Pixels;
            Color[] result = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    float r = 0f, g = 0f, b = 0f, a = 0f;
                    int n = 0;
                    for (int j = y * bh; j < Math.Min(m_Height, (y + 1) * bh); j++)
                        for (int i = x * bw; i < Math.Min(m_Width, (x + 1) * bw); i++)
                        {
                            Color c = src[j * m_Width + i];
                            r += c.r; g += c.g; b += c.b; a += c.a;
                            n++;
                        }
                    if (n > 0) result[y * w + x] = new Color(r / n, g / n, b / n, a / n);
                }
            return result;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Width * m_Height)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, Pixels, m_Width * m_Height);
        }

        public Color32[] GetPixels32()
        {
            Color[] p = Pixels;
            Color32[] result = new Color32[p.Length];
            for (int i = 0; i < p.Length; i++) result[i] = p[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Width * m_Height)
                throw new ArgumentException("Array size must be at least width*height");
            Color[] p = Pixels;
            for (int i = 0; i < p.Length; i++) p[i] = colors[i];
        }

        /// <summary>Bytes per pixel of the raw data: 8-bit formats as the engine lays them out; other formats are kept as RGBA32.</summary>
        int RawBytesPerPixel
        {
            get
            {
                switch (format)
                {
                    case TextureFormat.Alpha8: case TextureFormat.R8: return 1;
                    case TextureFormat.RGB24: return 3;
                    default: return 4;
                }
            }
        }

        /// <summary>The pixels as raw bytes, bottom row first.</summary>
        public byte[] GetRawTextureData()
        {
            int bpp = RawBytesPerPixel;
            Color[] p = Pixels;
            byte[] data = new byte[p.Length * bpp];
            for (int i = 0; i < p.Length; i++)
            {
                Color32 c = p[i];
                int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.R8: data[o] = c.r; break;
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    default: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
                }
            }
            return data;
        }

        /// <summary>Sets the pixels from raw bytes laid out as GetRawTextureData gives them.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            int bpp = RawBytesPerPixel;
            Color[] p = Pixels;
            if (data == null || data.Length < p.Length * bpp)
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < p.Length; i++)
            {
                int o = i * bpp;
                Color32 c;
                switch (format)
                {
                    case TextureFormat.Alpha8: c = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.R8: c = new Color32(data[o], 0, 0, 255); break;
                    case TextureFormat.RGB24: c = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.ARGB32: c = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: c = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    default: c = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                }
                p[i] = c;
            }
        }

        /// <summary>Uploads nothing: the pixels stay readable.</summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        /// <summary>Changes the size; the pixels become blank.</summary>
        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = null;
            return true;
        }

        /// <summary>Nothing is rendered, so there is nothing to read: the pixels are left as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        /// <summary>A PNG file (8-bit RGBA) of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            Color[] p = Pixels;
            byte[] rgba = new byte[p.Length * 4];
            for (int i = 0; i < p.Length; i++)
            {
                // The picture's top row is the texture's last.
                Color32 c = p[(m_Height - 1 - i / m_Width) * m_Width + i % m_Width];
                rgba[i * 4] = c.r; rgba[i * 4 + 1] = c.g; rgba[i * 4 + 2] = c.b; rgba[i * 4 + 3] = c.a;
            }
            using (SKImage image = SKImage.FromPixelCopy(new SKImageInfo(m_Width, m_Height, SKColorType.Rgba8888, SKAlphaType.Unpremul), rgba))
            using (SKData png = image.Encode(SKEncodedImageFormat.Png, 100))
                return png.ToArray();
        }

        /// <summary>Reads a PNG or JPG: the texture takes its size and pixels. Data it cannot read leaves the texture as it
        /// was and returns false.</summary>
        public bool LoadImage(byte[] data)
        {
            SKImageInfo info = SKBitmap.DecodeBounds(data);
            if (info.Width <= 0 || info.Height <= 0) return false;
            using (SKBitmap bitmap = SKBitmap.Decode(data, new SKImageInfo(info.Width, info.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul)))
            {
                if (bitmap == null) return false;
                byte[] rgba = bitmap.Bytes;
                Color[] pixels = new Color[info.Width * info.Height];
                for (int i = 0; i < pixels.Length; i++)
                    // The picture's top row becomes the texture's last.
                    pixels[(info.Height - 1 - i / info.Width) * info.Width + i % info.Width] = new Color32(rgba[i * 4], rgba[i * 4 + 1], rgba[i * 4 + 2], rgba[i * 4 + 3]);
                m_Width = info.Width;
                m_Height = info.Height;
                m_Pixels = pixels;
                return true;
            }
        }
    }
}
