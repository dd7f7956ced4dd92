// Stand-in for the post-processing package's UnityEngine.PostProcessing.PostProcessingBehaviour: the camera
// component that holds a PostProcessingProfile. No image effect is applied; the render hooks do nothing.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;

        public PostProcessingProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        public void OnPreCull() { }
        public void OnPreRender() { }
        public void OnRenderImage(RenderTexture source, RenderTexture destination) { }
        public void OnPostRender() { }
    }
}
