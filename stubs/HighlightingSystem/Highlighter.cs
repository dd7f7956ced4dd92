// Stand-in for the Highlighting System package's HighlightingSystem.Highlighter: the outline effect
// on an object's renderers. Nothing is drawn here; the component keeps its colours and its enabled
// state, and the refresh calls have nothing to rebuild.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        /// <summary>Outline colour where the object is seen.</summary>
        public Color FrontColor = Color.white;

        /// <summary>Outline colour where the object is hidden behind others.</summary>
        public Color BackColor = Color.white;

        /// <summary>Applies changed colours to the outline (nothing to apply here).</summary>
        public void UpdateColors() { }

        /// <summary>Collects the object's renderers again (nothing to collect here).</summary>
        public void UpdateObjectRenderers() { }

        /// <summary>Collects the object's renderers again (nothing to collect here).</summary>
        public void UpdateRenderers(bool force = true) { }

        /// <summary>Rebuilds the outline materials (nothing to rebuild here).</summary>
        public void RefreshMaterials() { }
    }
}
