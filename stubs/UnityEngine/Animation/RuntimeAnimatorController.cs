// Stand-in for the engine's UnityEngine.RuntimeAnimatorController and AnimatorOverrideController: named
// controller assets that an Animator refers to. They hold no states; a controller's layer names may be
// filled in by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        /// <summary>Layer names, base layer first (empty: a single base layer).</summary>
        internal List<string> m_LayerNames = new List<string>();
    }

    public sealed class AnimatorOverrideController : RuntimeAnimatorController { }
}
