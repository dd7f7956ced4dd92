// Stand-in for the Unity UI Extensions package's SoftMaskScript: a mask with soft edges whose
// cut-off hides part of a graphic. Nothing is drawn here; the values set on it are kept.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        /// <summary>How much of the graphic the mask cuts away, 0..1.</summary>
        [Range(0f, 1f)] public float CutOff;
    }
}
