// Stand-in for the post-processing package's PostProcessingProfile and its settings models: the effects
// that the game switches on and off (depth of field, dithering), kept as plain values.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField] bool m_Enabled;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel { }

    [Serializable]
    public class DitheringModel : PostProcessingModel { }

    public class PostProcessingProfile : ScriptableObject
    {
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public DitheringModel dithering = new DitheringModel();
    }
}
