// Stand-in for the engine's UnityEngine.Texture2D: a real pixel array (row 0 at the bottom, as in the
// engine) with Get/SetPixel(s), Resize, and PNG encoding and decoding (PngCodec). Apply uploads nothing;
// ReadPixels has no rendered picture to read, so it leaves the pixels as they are.
using System;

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

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        public Color[] GetPixels(int miplevel) { return GetPixels(); }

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

        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least blockWidth*blockHeight");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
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

        /// <summary>Uploads nothing: the pixels stay readable.</summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>Changes the size; the pixels become blank.</summary>
        public bool Resize(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = null;
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            m_MipCount = hasMipMap ? MipCount(width, height) : 1;
            return Resize(width, height);
        }

        /// <summary>Nothing is rendered, so there is nothing to read: the pixels are left as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        /// <summary>A PNG file (8-bit RGBA) of the pixels.</summary>
        public byte[] EncodeToPNG() { return PngCodec.Encode(m_Width, m_Height, Pixels); }

        /// <summary>Reads a PNG (the kind EncodeToPNG writes, and other plain 8-bit ones): the texture takes its
        /// size and pixels. Data it cannot read leaves the texture as it was and returns false.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            Color[] pixels;
            if (!PngCodec.TryDecode(data, out w, out h, out pixels)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            return true;
        }
    }
}
