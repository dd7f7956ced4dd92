// Stand-in for the engine's UnityEngine.RenderTexture, RenderTextureDescriptor, RenderTextureFormat,
// RenderTextureReadWrite and RenderBuffer: a render target that keeps its size and format and holds no
// picture (nothing is drawn). `active` is a plain static; GetTemporary hands out a fresh target.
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
        internal bool m_Depth;
    }

    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat = RenderTextureFormat.Default, int depthBufferBits = 0) : this()
        {
            this.width = width;
            this.height = height;
            this.colorFormat = colorFormat;
            this.depthBufferBits = depthBufferBits;
            msaaSamples = 1;
        }

        public int width { get; set; }
        public int height { get; set; }
        public RenderTextureFormat colorFormat { get; set; }
        public int depthBufferBits { get; set; }
        public int msaaSamples { get; set; }
        public bool sRGB { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        public bool enableRandomWrite { get; set; }
    }

    public class RenderTexture : Texture
    {
        bool m_Created;

        RenderTexture() : this(256, 256, 0) { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
            sRGB = readWrite == RenderTextureReadWrite.sRGB;
            antiAliasing = 1;
        }

        public RenderTexture(RenderTextureDescriptor desc)
            : this(desc.width, desc.height, desc.depthBufferBits, desc.colorFormat, desc.sRGB ? RenderTextureReadWrite.sRGB : RenderTextureReadWrite.Linear)
        {
            antiAliasing = desc.msaaSamples > 0 ? desc.msaaSamples : 1;
            useMipMap = desc.useMipMap;
            autoGenerateMips = desc.autoGenerateMips;
            enableRandomWrite = desc.enableRandomWrite;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool sRGB { get; private set; }
        public int antiAliasing { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        public bool enableRandomWrite { get; set; }

        public RenderTextureDescriptor descriptor
        {
            get
            {
                return new RenderTextureDescriptor(width, height, format, depth)
                {
                    msaaSamples = antiAliasing, sRGB = sRGB, useMipMap = useMipMap,
                    autoGenerateMips = autoGenerateMips, enableRandomWrite = enableRandomWrite
                };
            }
        }

        public RenderBuffer colorBuffer { get { return new RenderBuffer { m_Texture = this }; } }
        public RenderBuffer depthBuffer { get { return new RenderBuffer { m_Texture = this, m_Depth = true }; } }

        public bool Create() { m_Created = true; return true; }
        public bool IsCreated() { return m_Created; }
        public void Release() { m_Created = false; }
        public void DiscardContents() { }

        /// <summary>The render target that ReadPixels and GL calls would use.</summary>
        public static RenderTexture active { get; set; }

        static RenderTexture()
        {
            EngineHost.AddResetAction(() => active = null);
        }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) { return GetTemporary(width, height, depthBuffer, format, readWrite, 1); }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing };
            rt.name = "TempBuffer";
            return rt;
        }

        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            RenderTexture rt = new RenderTexture(desc);
            rt.name = "TempBuffer";
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null) temp.Release();
        }
    }
}
