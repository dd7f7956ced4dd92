// Stand-in for the engine's UnityEngine.Camera: keeps its settings and projects points between the
// world, the screen and the viewport with a plain perspective or orthographic projection taken from
// the camera's transform; Render draws nothing. Camera.main is the first enabled camera tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees (perspective projection).</summary>
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public int targetDisplay { get; set; }

        /// <summary>The normalized viewport rectangle (0..1 of the target).</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The target is the target texture, else the screen.
        int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        Rect PixelRect
        {
            get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, TargetWidth * rect.width, TargetHeight * rect.height); }
        }

        float Aspect
        {
            get
            {
                Rect p = PixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
        }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return Object.LiveOfType(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>Draws nothing.</summary>
        public void Render() { }

        /// <summary>The buffers that Render would draw into (kept; nothing is drawn).</summary>
        internal RenderBuffer[] m_ColorTargets;
        internal RenderBuffer m_DepthTarget;

        public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { SetTargetBuffers(new[] { colorBuffer }, depthBuffer); }

        public void SetTargetBuffers(RenderBuffer[] colorBuffer, RenderBuffer depthBuffer)
        {
            m_ColorTargets = colorBuffer;
            m_DepthTarget = depthBuffer;
        }

        // ---- projections ----

        /// <summary>Half extents of the view at a distance (perspective) or in world units (orthographic).</summary>
        Vector2 HalfExtents(float distance)
        {
            if (orthographic) return new Vector2(orthographicSize * Aspect, orthographicSize);
            float h = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(h * Aspect, h);
        }

        /// <summary>World point to viewport (0..1 over the camera's rect); z is the distance along the view direction.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            float x = half.x != 0f ? local.x / half.x : 0f;
            float y = half.y != 0f ? local.y / half.y : 0f;
            if (!orthographic && local.z < 0f) { x = -x; y = -y; }
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
        }

        /// <summary>World point to screen pixels; z is the distance along the view direction.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = PixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        /// <summary>The ray from the camera through a screen pixel, starting on the near plane.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect p = PixelRect;
            float vx = p.width != 0f ? (position.x - p.x) / p.width : 0f;
            float vy = p.height != 0f ? (position.y - p.y) / p.height : 0f;
            Vector2 half = HalfExtents(nearClipPlane);
            Vector3 local = new Vector3((vx * 2f - 1f) * half.x, (vy * 2f - 1f) * half.y, nearClipPlane);
            Vector3 origin = transform.position + transform.rotation * local;
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
