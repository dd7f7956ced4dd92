// Stand-in for the engine's UnityEngine.RenderTexture, RenderTextureDescriptor, RenderTextureFormat,
// RenderTextureReadWrite and RenderBuffer: a render target that keeps its size and format and holds no
// picture (nothing is drawn). `active` is a plain static; GetTemporary hands out a fresh target.
using System;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7,
        ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16
    }

    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    /// <summary>A handle to a render target's colour or depth buffer.</summary>
    public struct RenderBuffer
    {
        internal RenderTexture m_Texture;
    }

    /// <summary>What a render target is made of (size, format, depth, colour space, samples).</summary>
    public struct RenderTextureDescriptor
    {
        internal int m_Width, m_Height, m_Depth, m_Samples;
        internal RenderTextureFormat m_Format;
        internal bool m_MipMap;

        public bool sRGB { get; set; }
    }

    public class RenderTexture : Texture
    {
        bool m_Created;

        RenderTexture() : this(256, 256, 0) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
            sRGB = readWrite == RenderTextureReadWrite.sRGB;
            antiAliasing = 1;
        }

        /// <summary>
        /// Private here, whereas the engine offers this constructor publicly; only
        /// GetTemporary(desc) reaches it.
        /// </summary>
        RenderTexture(RenderTextureDescriptor desc)
            : this(desc.m_Width, desc.m_Height, desc.m_Depth, desc.m_Format, desc.sRGB ? RenderTextureReadWrite.sRGB : RenderTextureReadWrite.Linear)
        {
            antiAliasing = desc.m_Samples > 0 ? desc.m_Samples : 1;
            useMipMap = desc.m_MipMap;
        }

        /// <summary>Bits of the depth buffer (0, 16 or 24).</summary>
        public int depth { get; private set; }
        public RenderTextureFormat format { get; private set; }
        bool sRGB { get; set; }
        public int antiAliasing { get; set; }
        public bool useMipMap { get; set; }

        public RenderTextureDescriptor descriptor
        {
            get
            {
                return new RenderTextureDescriptor
                {
                    m_Width = width, m_Height = height, m_Depth = depth, m_Format = format,
                    m_Samples = antiAliasing, m_MipMap = useMipMap, sRGB = sRGB
                };
            }
        }

        public RenderBuffer colorBuffer { get { return new RenderBuffer { m_Texture = this }; } }
        public RenderBuffer depthBuffer { get { return new RenderBuffer { m_Texture = this }; } }

        /// <summary>
        /// Only sets a flag and reports success; the engine allocates the texture here and returns
        /// false if that fails.
        /// </summary>
        public bool Create() { m_Created = true; return true; }
        public bool IsCreated() { return m_Created; }
        public void Release() { m_Created = false; }

        /// <summary>The memory the engine would hold for it: nothing until created, then the colour samples and the depth buffer.</summary>
        internal override long MemorySize
        {
            get
            {
                if (!m_Created) return 0L;
                int colour;
                switch (format)
                {
                    case RenderTextureFormat.Depth: case RenderTextureFormat.Shadowmap: colour = 0; break;
                    case RenderTextureFormat.R8: colour = 1; break;
                    case RenderTextureFormat.RGB565: case RenderTextureFormat.ARGB4444: case RenderTextureFormat.ARGB1555: case RenderTextureFormat.RHalf: colour = 2; break;
                    case RenderTextureFormat.ARGBHalf: case RenderTextureFormat.DefaultHDR: case RenderTextureFormat.RGFloat: colour = 8; break;
                    case RenderTextureFormat.ARGBFloat: colour = 16; break;
                    default: colour = 4; break;
                }
                int depthBytes = depth >= 24 ? 4 : depth > 0 ? 2 : 0;
                return (long)width * height * (colour * Math.Max(1, antiAliasing) + depthBytes);
            }
        }

        /// <summary>The render target that ReadPixels and GL calls would use.</summary>
        public static RenderTexture active { get; set; }

        static RenderTexture()
        {
            EngineHost.AddResetAction(() => active = null);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return GetTemporary(width, height, depthBuffer, format, readWrite, 1);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            // Always a new texture; the engine keeps a pool and may hand back one released earlier
            // with matching settings, so no texture is ever reused here.
            return new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing, name = "TempBuffer" };
        }

        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            return new RenderTexture(desc) { name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            // Only marks the texture released; the engine instead returns it to the pool for a
            // later GetTemporary to reuse.
            if (temp != null) temp.Release();
        }
    }
}
