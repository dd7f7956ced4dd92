// Stand-in for the Highlighting System package's HighlightingSystem.HighlightingCamera: the camera
// part that draws the outlines into the picture. Nothing is drawn here; Blit passes the picture on
// unchanged.
using UnityEngine;

namespace HighlightingSystem
{
    [RequireComponent(typeof(Camera))]
    public class HighlightingCamera : MonoBehaviour
    {
        /// <summary>Copies <paramref name="src"/> to <paramref name="dst"/> (no outlines to add).</summary>
        public void Blit(RenderTexture src, RenderTexture dst)
        {
            Graphics.Blit(src, dst);
        }
    }
}
