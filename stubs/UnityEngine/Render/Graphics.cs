// Stand-in for the engine's UnityEngine.Graphics and GL: drawing calls, which do nothing here (nothing is
// drawn). Graphics.SetRenderTarget makes the target RenderTexture.active, as the engine does.
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Copies nothing and leaves RenderTexture.active unchanged; the engine's Blit draws source
        /// into dest and leaves dest as the active render target.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }

        public static void CopyTexture(Texture src, Texture dst) { }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex,
            MaterialPropertyBlock properties, bool castShadows, bool receiveShadows) { }

        public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
        {
            RenderTexture.active = colorBuffer.m_Texture;
        }

        public static void SetRenderTarget(RenderBuffer[] colorBuffers, RenderBuffer depthBuffer)
        {
            RenderTexture.active = colorBuffers.Length > 0 ? colorBuffers[0].m_Texture : depthBuffer.m_Texture;
        }
    }

    public static class GL
    {
        public const int QUADS = 7;

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
    }
}
